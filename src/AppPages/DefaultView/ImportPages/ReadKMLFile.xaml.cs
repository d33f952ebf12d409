/*
 * Loads a picked KML or KMZ file, places a map pin for each Placemark that has a Point in the KML
 * 2.2 namespace, zooms the map over them and shows how many were read. KMZ archives are unzipped
 * into a temporary folder and the first .kml inside is parsed. Unreadable or unsupported files
 * raise an alert and pop the page, while exceptions go to ErrorClass without an alert. Proceed
 * turns every pin into a name, latitude and longitude string and opens SelectedSample with them.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using System.Xml.Linq;
using Microsoft.Maui.Storage;
using System.IO.Compression;
using Microsoft.Maui.Graphics;
using ZentaRa.AppPages.DefaultClass.Develop;
using Color = Microsoft.Maui.Graphics.Color;


namespace ZentaRa.AppPages.DefaultView.ImportPages;

public partial class ReadKMLFile : ContentPage
{
    int nSamples = 0;
    public ReadKMLFile(FileResult result)
    {
       InitializeComponent();
       // The stored map type is cast to MapType; the default 2 gives MapType.Hybrid.
       map.MapType = (Microsoft.Maui.Maps.MapType)Preferences.Get(new AppPages.DefaultClass.ApplicationCurrentProprietiesClass().SettingsMapType, 2);
       // ReadData is async void and not awaited, so the constructor returns before the pins appear
       // and before nSamples is counted.
       ReadData(result);
    }
    
    private async void ReadData(FileResult result)
    {
        try
        {
            AppPages.DefaultClass.MessageBoxClass messageBox = new();
            bool isFileOpenedCorrectly = true;
            string filePathComplete = result.FullPath;
            string extension = System.IO.Path.GetExtension(filePathComplete);
            // GetExtension returns an empty string, not null, for a file without extension, so
            // such files reach the wrong-file branch.
            if (extension != null)
            {
                XDocument kmlDoc = null;
                if (extension.Equals(".kml", StringComparison.OrdinalIgnoreCase))
                {
                    //DIRECTLY LOAD THE .KML FILE
                    kmlDoc = XDocument.Load(result.FullPath);
                }
                else if (extension.Equals(".kmz", StringComparison.OrdinalIgnoreCase))
                {
                    //EXTRACT THE .KMZ FILE
                    string kmlContent = ExtractKMLFromKMZ(filePathComplete);
                    // Load the KML document from the extracted KML content
                    if (kmlContent != null)
                    {
                        kmlDoc = XDocument.Parse(kmlContent);    
                    }                    
                    else
                    {
                        isFileOpenedCorrectly = false;
                        string[] error = messageBox.ErrorDuringProcess();
                        await DisplayAlert(error[0],error[1],error[2]);
                    }
                }
                else
                {
                    isFileOpenedCorrectly = false;
                    string[] tr = messageBox.WrongFile();
                    await DisplayAlert(tr[0],tr[1],tr[2]);
                }
                // A failed KMZ extraction or an unsupported extension also leaves kmlDoc null, so
                // those cases show this second alert after their own.
                if(kmlDoc != null)
                {
                    XNamespace nsp = "http://www.opengis.net/kml/2.2";
                    var Placemarks = kmlDoc.Descendants(nsp + "Placemark");
                    // Both arrays are sized by all Placemarks, including those without a Point, so
                    // with 5 placemarks and 3 points the last two slots stay 0 when passed to
                    // SetMapZoom.
                    double[] coordinatesY = new double[Placemarks.Count()]; 
                    double[] coordinatesX = new double[Placemarks.Count()];

                    AppPages.DefaultClass.SystemGlobalizationClass SGClass = new();
                    nSamples = 0;
                    foreach (var placemark in Placemarks)
                    {
                        string Fieldname = placemark.Element(nsp + "name")?.Value;
                        var pointElement = placemark.Descendants(nsp + "Point").FirstOrDefault();
                        if (pointElement != null)
                        {
                            string coordinates = pointElement.Element(nsp + "coordinates")?.Value;
                            // KML writes longitude,latitude[,altitude], so index 1 is the latitude
                            // (Y) and index 0 the longitude (X).
                            var coordinates2 = coordinates.Split(',');
                            coordinatesY[nSamples] = SGClass.GetNumber(coordinates2[1]);
                            coordinatesX[nSamples] = SGClass.GetNumber(coordinates2[0]);
                            this.SetPlaceholderInMap(Fieldname, coordinatesY[nSamples], coordinatesX[nSamples]);
                            nSamples++;
                        }
                    }
                    AppPages.DefaultClass.Develop.MapClass mapClass = new();
                    mapClass.SetMapZoom(coordinatesY, coordinatesX, map);
                    lblSamples.Text = nSamples.ToString();
                }
                else
                {
                    isFileOpenedCorrectly = false;
                    string[] error2 = messageBox.ErrorDuringProcess();
                    await DisplayAlert(error2[0], error2[1], error2[2]);
                }
                
            }
            else
            {
                isFileOpenedCorrectly = false;
                string[] error3 = messageBox.ErrorDuringProcess();
                await DisplayAlert(error3[0], error3[1], error3[2]);
            }

            // Popping returns to the previous page after any of the alerts above.
            if(isFileOpenedCorrectly == false)
            {
                await this.Navigation.PopAsync();
            }
        }
        catch(Exception e)
        {
            AppPages.DefaultClass.ErrorClass error = new();
            error.PublicErrorInDB(e.ToString());
        }
        
        
    }
    
    private static string ExtractKMLFromKMZ(string kmzFilePath)
    {
        string tempDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
        try
        {
            Directory.CreateDirectory(tempDirectory);
            ZipFile.ExtractToDirectory(kmzFilePath, tempDirectory);
            // The first .kml in any subfolder is taken; if none exists, the null path makes
            // ReadAllText throw, which the catch turns into a null result.
            string kmlFilePath = Directory.GetFiles(tempDirectory, "*.kml", SearchOption.AllDirectories).FirstOrDefault();
            string kmlContent = File.ReadAllText(kmlFilePath);
            return kmlContent;
        }
        catch (Exception)
        {
            // Handle any exceptions (e.g., file not found, access denied, format error)
            return null;
        }
        finally
        {
            // The finally removes the extracted folder whether reading succeeded or not, once the
            // content is already held in memory.
            if (Directory.Exists(tempDirectory))
            {
                Directory.Delete(tempDirectory, true);
            }
        }
    }
    
    private void SetPlaceholderInMap(string fieldn, double latitude, double longitude)
    {
        // Coordinates in the address are rounded to four decimals, so 45.123456 shows as 45.1235.
        Pin newPin = new()
        {
            Type = PinType.Generic,
            Label = fieldn,
            Location = new Location(latitude, longitude),
            Address = $"Nome:{fieldn}; Coordinate:{Math.Round(latitude, 4).ToString()}, {Math.Round(longitude, 4).ToString()}",
        };
        map.Pins.Add(newPin);
    }

    private async void btnProceed_Clicked(object sender, EventArgs e)
    {
        if (nSamples > 0) 
        {
            AppPages.DefaultClass.DefaultDefinitionClass dclass = new();
            // Sized by map.Pins, which only this page fills, so its length matches nSamples.
            string[] strEl = new string[map.Pins.Count];
            int cContant = 0;
            foreach(var pin in map.Pins)
            {
                // Each entry is name, latitude and longitude joined by SeparetorTwo; the numbers
                // use the device culture's ToString, so the decimal mark follows its locale.
                strEl[cContant] = pin.Label + dclass.SeparetorTwo + pin.Location.Latitude.ToString() + dclass.SeparetorTwo + pin.Location.Longitude.ToString();
                cContant++;                    
            }
            await this.Navigation.PushAsync(new SelectedSample(strEl));
        }
        else
        {
            AppPages.DefaultClass.MessageBoxClass mbClass = new();
            string[] ms = mbClass.NoSamples();
            await DisplayAlert(ms[0], ms[1], ms[2]);
        }
    }
}
