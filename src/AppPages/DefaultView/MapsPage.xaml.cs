/*
 * Shows a sample's field on a map together with other samples picked by a filter string. The
 * constructor builds a default filter, sets the map type from preferences, prepares the field pin
 * and fills the coordinate entries. Those entries drive the field pin through
 * txtCoordinate_TextChanged. LoadSamples splits the filter, reads the waiting-room and saved
 * tables, drops samples outside the year, company or technician filters or without coordinates,
 * and rebuilds all pins. The filter page and the KML export act on the current filter and pins.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Develop;
using ZentaRa.AppPages.DefaultView.FilterPages;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using System.Globalization;
using SQLite;

namespace ZentaRa.AppPages.DefaultView;

public partial class MapsPage : ContentPage
{
    // Pin del campo del campione
    Pin fieldPin;
    // Filtro di MapFilterPage: tipo § sala d'attesa£schede salvate § anno § azienda § tecnico
    string filter;
    /// <summary>
    /// The filter used when the page gets none and when the filter page returns an empty choice.
    /// </summary>
    string defaultFilter;

    public MapsPage(string reference, string fieldName, string companyDocumentId, string filter, bool ifVisualized, string lat, string lon, bool ifLock, int year = 0)
    {
        InitializeComponent();

        DefaultDefinitionClass def = new DefaultDefinitionClass();
        // Five fields: Soil, both sources enabled, the year, the company and an empty technician.
        // A year of 0 means the current year. The trailing separator leaves filters[4] as an empty
        // string.
        defaultFilter = def.Soil + def.Separetor + string.Format("{0}{1}{2}", true, def.SeparetorTwo, true) + def.Separetor +
            (year == 0 ? DateTime.Today.Year : year) + def.Separetor + companyDocumentId + def.Separetor;
        this.filter = string.IsNullOrEmpty(filter) ? defaultFilter : filter;

        if (!string.IsNullOrEmpty(fieldName))
            Title = fieldName;

        SetMapType();

        // Has no Location yet; one is set once the entries hold valid coordinates.
        fieldPin = new Pin
        {
            Type = PinType.Generic,
            Label = fieldName,
            Address = reference,
            ClassId = fieldName,
        };

        // Il tecnico può fissare il punto solo se la scheda è modificabile
        bool canTake = ifLock && !ifVisualized;
        // Editable only when ifLock is true and ifVisualized is false.
        txtLatitude.IsEnabled = canTake;
        txtLongitude.IsEnabled = canTake;
        btnGet.IsVisible = canTake;

        txtLatitude.Text = lat;
        txtLongitude.Text = lon;

        // Async void: pins appear after the constructor has returned.
        LoadSamples();
    }

    public Button GetbtnGet
    {
        get => btnGet;
    }

    /// <summary>
    /// Returns the entry texts exactly as typed when they give a location. Otherwise it returns the
    /// visible map centre in invariant culture, and an empty string if no region is known yet.
    /// </summary>
    public string GetCoordinate()
    {
        if (GetFieldLocation() != null)
        {
            return txtLatitude.Text + ";" + txtLongitude.Text;
        }

        // Senza coordinate del campo: il centro della mappa
        if (map.VisibleRegion != null)
        {
            return map.VisibleRegion.Center.Latitude.ToString(CultureInfo.InvariantCulture) + ";" + map.VisibleRegion.Center.Longitude.ToString(CultureInfo.InvariantCulture);
        }

        return string.Empty;
    }

    private void SetMapType()
    {
        ApplicationCurrentProprietiesClass app = new ApplicationCurrentProprietiesClass();

        // Index 2 (hybrid) is the default when no preference is stored.
        int mapIdx = 2;
        if (Preferences.ContainsKey(app.SettingsMapType)) { mapIdx = Preferences.Get(app.SettingsMapType, mapIdx); }

        // 0 maps to street, 1 to satellite and any other value to hybrid.
        map.MapType = mapIdx == 0 ? MapType.Street : mapIdx == 1 ? MapType.Satellite : MapType.Hybrid;
    }

    private Location GetFieldLocation()
    {
        if (string.IsNullOrEmpty(txtLatitude.Text) || string.IsNullOrEmpty(txtLongitude.Text))
            return null;

        SystemGlobalizationClass sgClass = new SystemGlobalizationClass();
        double latitude = sgClass.GetNumber(txtLatitude.Text);
        double longitude = sgClass.GetNumber(txtLongitude.Text);

        // The point 0,0 is treated as having no location, the same as empty entries.
        if (latitude == 0 && longitude == 0)
            return null;

        return new Location(latitude, longitude);
    }

    private void txtCoordinate_TextChanged(object sender, TextChangedEventArgs e)
    {
        Location location = GetFieldLocation();

        if (location == null)
        {
            // With no valid location the field pin is taken off the map.
            map.Pins.Remove(fieldPin);
            return;
        }

        fieldPin.Location = location;
        // Removing before adding keeps a single copy of the field pin with its new location.
        map.Pins.Remove(fieldPin);
        map.Pins.Add(fieldPin);
        // Centres on the field with a 0.5 km radius.
        map.MoveToRegion(MapSpan.FromCenterAndRadius(location, Distance.FromKilometers(0.5)));
    }

    /// <summary>
    /// Mette sulla mappa i campioni suolo o TAC scelti dal filtro: sala d'attesa (SQLite *WRClass) e schede salvate (SQLite SoilGeneralDBClass)
    /// </summary>
    private async void LoadSamples()
    {
        try
        {
            DefaultDefinitionClass def = new DefaultDefinitionClass();
            string[] filters = filter.Split(def.Separetor);
            string type = filters[0];
            // Each source flag that can't be parsed counts as true. So a second field of "True",
            // SeparetorTwo, "False" reads only the waiting room.
            bool fromWaitingRoom = !bool.TryParse(filters[1].Split(def.SeparetorTwo)[0], out bool status) || status;
            bool fromSent = !bool.TryParse(filters[1].Split(def.SeparetorTwo)[1], out status) || status;
            string year = filters[2];
            string companyDocument = filters[3];
            // Indexing up to filters[4] needs at least five fields; the default filter always has
            // them.
            string samplerDocument = filters[4];

            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

            List<SoilGeneralDBClass> samples = new List<SoilGeneralDBClass>();
            if (fromWaitingRoom)
            {
                // Any type other than TAC reads the normal soil waiting-room table.
                if (type == def.TAC)
                {
                    samples.AddRange((await db.Table<TACWRClass>().ToListAsync()).Where(c => c.IsInWaitingRoom && c.Status != def.Status_Delete).Select(c => new SoilGeneralDBClass
                    {
                        Sampler_Document = c.Sampler_Document,
                        Contact_Document = c.Contact_Document,
                        Field_Name = c.Field_Name,
                        Reference = c.Reference,
                        Samples_Date = c.Samples_Date,
                        Latitude = c.Latitude,
                        Longitude = c.Longitude,
                    }));
                }
                else
                {
                    samples.AddRange((await db.Table<NormalSoilWRClass>().ToListAsync()).Where(c => c.IsInWaitingRoom && c.Status != def.Status_Delete).Select(c => new SoilGeneralDBClass
                    {
                        Sampler_Document = c.Sampler_Document,
                        Contact_Document = c.Contact_Document,
                        Field_Name = c.Field_Name,
                        Reference = c.Reference,
                        Samples_Date = c.Samples_Date,
                        Latitude = c.Latitude,
                        Longitude = c.Longitude,
                    }));
                }
            }
            if (fromSent)
            {
                // Saved samples come from one table and are kept only if their Samples_Type equals
                // the filter type.
                samples.AddRange((await db.Table<SoilGeneralDBClass>().ToListAsync()).Where(c => c.Samples_Type == type));
            }

            // An empty year, company or technician field means no restriction on it; samples
            // missing either coordinate are dropped.
            samples = samples.Where(c => (string.IsNullOrEmpty(year) || c.Samples_Date.Year.ToString() == year)
                                      && (string.IsNullOrEmpty(companyDocument) || c.Contact_Document == companyDocument)
                                      && (string.IsNullOrEmpty(samplerDocument) || c.Sampler_Document == samplerDocument)
                                      && !string.IsNullOrEmpty(c.Latitude) && !string.IsNullOrEmpty(c.Longitude)).ToList();

            // All pins are rebuilt; the field pin is added back only while its entries give a
            // valid location.
            map.Pins.Clear();
            if (GetFieldLocation() != null)
                map.Pins.Add(fieldPin);

            SystemGlobalizationClass sgClass = new SystemGlobalizationClass();
            List<double> lats = new List<double>();
            List<double> longs = new List<double>();
            foreach (SoilGeneralDBClass sample in samples)
            {
                double latitude = sgClass.GetNumber(sample.Latitude);
                double longitude = sgClass.GetNumber(sample.Longitude);
                if (latitude == 0 && longitude == 0)
                    continue;

                map.Pins.Add(new Pin
                {
                    Type = PinType.Generic,
                    Label = sample.Field_Name,
                    Address = sample.Reference,
                    ClassId = sample.Field_Name,
                    Location = new Location(latitude, longitude),
                });
                lats.Add(latitude);
                longs.Add(longitude);
            }

            // Zooms to fit the samples only when there is no field location, so a field's own view
            // is kept.
            if (lats.Count > 0 && GetFieldLocation() == null)
            {
                MapClass mapClass = new MapClass();
                mapClass.SetMapZoom(lats.ToArray(), longs.ToArray(), map);
            }
        }
        catch (Exception ex)
        {
            ErrorClass errorClass = new ErrorClass();
            errorClass.PublicErrorInDB(ex.ToString());
        }
    }

    private async void btnFilter_Clicked(object sender, EventArgs e)
    {
        MapFilterPage mapFilterPage = new MapFilterPage(filter);
        mapFilterPage.CheckBoxFilter.CheckedChanged += (c, args) =>
        {
            CheckBox checkBox = c as CheckBox;
            // An empty ClassId on the chosen checkbox restores the default filter.
            filter = string.IsNullOrEmpty(checkBox.ClassId) ? defaultFilter : checkBox.ClassId;

            LoadSamples();
            Navigation.PopAsync();
        };

        await Navigation.PushAsync(mapFilterPage);
    }

    private async void btnExport_Clicked(object sender, EventArgs e)
    {
        // The count includes the field pin, so the field alone can be exported.
        if (map.Pins.Count > 0)
        {
            MessageBoxClass messageBox = new MessageBoxClass();
            var arr = messageBox.ExportName();

            string values = await DisplayPromptAsync(arr[0], arr[1], "OK", "Cancel");
            // Cancelling or leaving the name empty exports nothing.
            if (!string.IsNullOrEmpty(values))
            {
                ExportClass expClass = new ExportClass();
                bool result = await expClass.ExportKMLMap(values, map.Pins.ToList());
                var message = result ? messageBox.SuccessProcess() : messageBox.ErrorDuringProcess();
                await DisplayAlert(message[0], message[1], message[2]);
            }
        }
        else
        {
            MessageBoxClass messageBox = new MessageBoxClass();
            string[] ms = messageBox.NoSamples();
            await DisplayAlert(ms[0], ms[1], ms[2]);
        }
    }
}
