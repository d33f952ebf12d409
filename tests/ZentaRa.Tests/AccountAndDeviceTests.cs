/*
 * End-to-end tests that drive the app's pages through a simulated Device: they seed cloud
 * collections with Put, log in, tap controls inside phone.Do, and then check the stored documents,
 * the SQLite rows, the current page and what the StandIn recorded as shown or opened. A few static
 * helpers build the common paths: a sampler login, the settings rows, the new-sample form, a
 * company picked from a list, and the field map. They cover the profile photo, company creation,
 * editing and sharing, the company list, map style, permissions, update checks, barcode scanning,
 * the TAC camera and the samples map with KML export.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using ZentaRa.AppPages.Camera;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.Login;
using ZentaRa.AppPages.ModelClass;

namespace ZentaRa.Tests;

/// <summary>Profile photo, companies, map / permission / update settings, barcode scan, TAC photo, samples map.</summary>
public class AccountAndDeviceTests
{
    /// <summary>
    /// Eight fixed bytes that are only compared for equality after a round trip through base64,
    /// CredentialCollection, SQLite and the image source.
    /// </summary>
    static readonly byte[] Photo = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4 };
    /// <summary>
    /// Midnight UTC of the day the test runs, used wherever a seeded document needs a date of the
    /// current day.
    /// </summary>
    static readonly string Today = DateTime.UtcNow.ToString("yyyy-MM-dd") + "T00:00:00Z";

    // UserCollection.User_Document holds the credential's document id (as UserForm writes it), not the user document's.
    static TabbedPage LoginSampler(Device phone, string user = "rossi", string email = "mario.rossi@example.it")
    {
        // Links u-<user> to the credential c-<user> with an empty Devices field; the `as` cast
        // gives null when Login lands on a page that is not the tabbed main page, which
        // MinimumVersionDecidesUpdate relies on.
        phone.Put("UserCollection", "u-" + user, new { User_Document = "c-" + user, User_Can_Load = "c-" + user, Devices = "" });
        return phone.Login(email, "Campioni2026") as TabbedPage;
    }

    /// <summary>
    /// A company owned by the sampler c-rossi, Active and just modified; the empty account fields
    /// keep the document's shape complete.
    /// </summary>
    static void PutCompany(Device phone, string id, string code, string name) =>
        phone.Put("CompanyCollection", id, new { Contact_Code = code, Contact_Name = name, Account_Code = "", Account_Address = "", Account_City = "", Account_Province = "", Sampler_Document = "c-rossi", Status = "Active", Last_Modify = DateTime.UtcNow.ToString("O") });

    /// <summary>
    /// A second sampler, Verdi (code V02), who is not logged in, used as a share target and as the
    /// second login.
    /// </summary>
    static void PutVerdi(Device phone) =>
        phone.Put("CredentialCollection", "c-verdi", new { Code = "V02", User_DocumentId = "u-verdi", Image = "", Account_Type = "sampler", Name = "Luigi", Surname = "Verdi", Email = "luigi.verdi@example.it", Password = "Campioni2026", IsLogin = false, IsAdminLogin = false, LastTimePasswordChanged = Today });

    /// <summary>
    /// Switches to the third tab (index 2), opens the settings, and returns whatever page TapText
    /// reports after tapping the given row.
    /// </summary>
    static Page Settings(Device phone, TabbedPage main, string row)
    {
        phone.Do(() => main.CurrentPage = main.Children[2]);
        phone.TapText("Impostazioni");
        return phone.TapText(row);
    }

    /// <summary>HOME "+" → the sample type buttons → the new-samples page with its form.</summary>
    static T NewSampleForm<T>(Device phone, TabbedPage main, params string[] buttons) where T : View
    {
        // Starts from the first tab; each following button is tapped in the order given, e.g.
        // "btnSoil" then "btnNormalSoil".
        phone.Do(() => main.Children[0].FindByName<Button>("btnAddSample").SendClicked());
        foreach (string button in buttons) phone.Do(() => phone.Find<Button>(button).SendClicked());
        // Single requires the cast stack to hold exactly one child, the form; the cast throws if
        // the form is of another type.
        return (T)phone.Find<StackLayout>("stackLayoutCast").Children.Single();
    }

    /// <summary>
    /// Picks the first list item matching the predicate; First throws when nothing matches, so the
    /// item must already be loaded.
    /// </summary>
    static void Select(Device phone, Func<object, bool> item) => phone.Do(() =>
    {
        var list = phone.Find<CollectionView>("collectionView");
        list.SelectedItem = list.ItemsSource.Cast<object>().First(item);
    });

    static byte[] Shown(ImageSource source)
    {
        // Reads the stream synchronously with Result; the cast throws if the page set a non-stream
        // image source.
        using var stream = new MemoryStream();
        ((StreamImageSource)source).Stream(CancellationToken.None).Result.CopyTo(stream);
        return stream.ToArray();
    }

    static Map FieldMap(Device phone, TabbedPage main)
    {
        // The company AZ1 must have been put before calling this, otherwise Select finds no match.
        var form = NewSampleForm<ZentaRa.AppPages.Forms.FormsPages.NormailSoilFormPage>(phone, main, "btnSoil", "btnNormalSoil");
        phone.Do(() => form.FindByName<ImageButton>("btnSearchCompany").SendClicked());
        Select(phone, c => ((CompanyClass)c).Contact_Code == "AZ1");
        phone.Do(() => form.FindByName<ImageButton>("btnGetLocation").SendClicked());
        // Asserts that the get-location button navigated to MapsPage, then returns its map
        // control.
        return Assert.IsType<MapsPage>(phone.Page).FindByName<Map>("map");
    }

    // The photo picked on the account page (sampler) or the admin page reaches CredentialCollection and SQLite, and is shown.
    [Theory]
    [InlineData("mario.rossi@example.it", "Campioni2026", "c-rossi")]
    [InlineData("anna.bianchi@example.it", "Gestione2026", "c-bianchi")]
    public void ProfilePhotoIsSavedAndShown(string email, string password, string credential)
    {
        using var phone = new Device();
        Page page = phone.Login(email, password);
        // For a sampler the account page is the third tab and page is reassigned to it; for the
        // admin the page returned by Login holds imgAccount itself.
        if (page is TabbedPage main) phone.Do(() => main.CurrentPage = page = main.Children[2]);
        // The picker returns this file, so tapping the image loads these bytes.
        StandIn.PickedFile = Path.Combine(phone.Root, "me.png");
        File.WriteAllBytes(StandIn.PickedFile, Photo);
        var image = page.FindByName<ImageButton>("imgAccount");
        phone.Do(() => image.SendClicked());

        // The same base64 text must reach the cloud document found by email and the SQLite row
        // found by credential id, and the decoded bytes must be what the image shows.
        string base64 = Convert.ToBase64String(Photo);
        Assert.Equal(base64, phone.Documents("CredentialCollection").Single(d => d.GetProperty("Email").GetString() == email).GetProperty("Image").GetString());
        // Loop.Run drives the asynchronous SQLite query to completion on the test's loop.
        var row = phone.Loop.Run(() => new SQLiteDBClass().QueryConfigWaitingRoom().Table<CredentialClass>().FirstAsync(c => c.DocumentId == credential));
        Assert.Equal(base64, row.Image);
        Assert.Equal(Photo, Shown(image.Source));
    }

    // Image round trip: a photo kept in the cloud as base64 is shown on the account page after login.
    [Fact]
    public void StoredPhotoIsShownAfterLogin()
    {
        using var phone = new Device();
        // The photo is present in the cloud only, so what the account page shows must come from
        // the base64 downloaded at login.
        phone.Put("CredentialCollection", "c-rossi", new { Code = "R01", User_DocumentId = "u-rossi", Image = Convert.ToBase64String(Photo), Account_Type = "sampler", Name = "Mario", Surname = "Rossi", Email = "mario.rossi@example.it", Password = "Campioni2026", IsLogin = false, IsAdminLogin = false, LastTimePasswordChanged = Today });
        var main = LoginSampler(phone);
        phone.Do(() => main.CurrentPage = main.Children[2]);
        Assert.Equal("Mario Rossi", main.Children[2].FindByName<Label>("lblName").Text);
        Assert.Equal(Photo, Shown(main.Children[2].FindByName<ImageButton>("imgAccount").Source));
    }

    // An admin creates a company shared with a second sampler; that sampler finds it under "Le mie aziende" after the next sync.
    [Fact]
    public void AdminCreatesSharedCompanyAndSamplerGetsIt()
    {
        using var phone = new Device();
        PutVerdi(phone);
        phone.Login("anna.bianchi@example.it", "Gestione2026");
        phone.TapText("Modifica azienda");
        phone.Do(() => phone.Find<ImageButton>("btnAdd").SendClicked());
        phone.Do(() => { phone.Find<Entry>("txtContactCode").Text = "AZ9"; phone.Find<Entry>("txtContactName").Text = "Cascina Nuova"; });
        phone.Do(() => phone.Find<Button>("btnSampler").SendClicked());
        // Chooses Rossi as the owning sampler; the name is shown as "Surname Name (Code)".
        Select(phone, g => ((GenericModel)g).Name == "Rossi Mario (R01)");
        // Ticks the share box of Verdi, found by its ClassId, which holds the credential id.
        phone.Do(() => phone.Page.Descendants().OfType<CheckBox>().Single(c => c.ClassId == "c-verdi").IsChecked = true);
        phone.Do(() => phone.Find<ImageButton>("imgSave").SendClicked());

        // After a successful save the app returns to the company management page.
        Assert.Equal("ManageCompany", phone.Page.GetType().Name);
        var company = Assert.Single(phone.Documents("CompanyCollection"));
        Assert.Equal("Cascina Nuova", company.GetProperty("Contact_Name").GetString());
        // The owner is the sampler picked in the list, while Verdi appears only as
        // Sampler_Document_Share in the share collection.
        Assert.Equal("c-rossi", company.GetProperty("Sampler_Document").GetString());
        Assert.Equal("c-verdi", Assert.Single(phone.Documents("CompanyShareCollection")).GetProperty("Sampler_Document_Share").GetString());

        phone.NewPhone();
        // Logs in as Verdi on the fresh device; the company must reach the list through the share
        // rather than ownership.
        var main = LoginSampler(phone, "verdi", "luigi.verdi@example.it");
        phone.Do(() => main.CurrentPage = main.Children[2]);
        Assert.IsType<ListCompanyPage>(phone.TapText("Le mie aziende"));
        var row = Assert.Single(phone.Find<CollectionView>("collectionView").ItemViews);
        Assert.Contains("Cascina Nuova", row.Descendants().OfType<Label>().Select(l => l.DisplayedText));
    }

    // Editing a company: renaming keeps the same document, also one removed from the console meanwhile; unticking a sampler removes the share.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AdminEditsCompanyAndRemovesShare(bool removedMeanwhile)
    {
        using var phone = new Device();
        PutVerdi(phone);
        PutCompany(phone, "co-1", "AZ1", "Cascina Bella");
        // An existing share of co-1 with Verdi, so the edit page opens with that box already
        // ticked.
        phone.Put("CompanyShareCollection", "sh-1", new { Sampler_Document = "c-rossi", DocumentId_Share = "co-1", Sampler_Document_Share = "c-verdi", Date_Share = Today });
        phone.Login("anna.bianchi@example.it", "Gestione2026");
        phone.TapText("Modifica azienda");
        phone.Do(() => phone.Find<ImageButton>("btnFilter").SendClicked());
        // Index 0 of the filter type picker, combined with the query "AZ1", must find the company
        // by its contact code.
        phone.Do(() => { phone.Find<Picker>("pckType").SelectedIndex = 0; phone.Find<Entry>("txtQuery").Text = "AZ1"; });
        phone.Do(() => phone.Find<Button>("btnSearch").SendClicked());
        phone.TapText("Cascina Bella");
        var share = phone.Page.Descendants().OfType<CheckBox>().Single(c => c.ClassId == "c-verdi");
        Assert.True(share.IsChecked);
        phone.Do(() => { phone.Find<Entry>("txtContactName").Text = "Cascina Bellissima"; share.IsChecked = false; });
        // Deletes the stored document between opening and saving, so the save must write co-1
        // again rather than fail or create a new id.
        if (removedMeanwhile) File.Delete(Path.Combine(phone.Store("CompanyCollection"), "co-1.json"));
        phone.Do(() => phone.Find<ImageButton>("imgSave").SendClicked());

        Assert.Equal("Cascina Bellissima", Assert.Single(phone.Documents("CompanyCollection")).GetProperty("Contact_Name").GetString());
        // The document keeps the id co-1 in both cases, checked through its file name.
        Assert.True(File.Exists(Path.Combine(phone.Store("CompanyCollection"), "co-1.json")));
        Assert.Empty(phone.Documents("CompanyShareCollection"));
    }

    // A company without code, name and sampler is not saved and the missing fields are named.
    [Fact]
    public void IncompleteCompanyIsNotSaved()
    {
        using var phone = new Device();
        phone.Login("anna.bianchi@example.it", "Gestione2026");
        phone.TapText("Modifica azienda");
        phone.Do(() => phone.Find<ImageButton>("btnAdd").SendClicked());
        phone.Do(() => phone.Find<ImageButton>("imgSave").SendClicked());
        // The message names the three missing fields in this order, each followed by a semicolon.
        Assert.Contains(StandIn.Shown, s => s.Contains("Codice contatto; Nome; Tecnico;"));
        // The form stays open because nothing was saved.
        Assert.Equal("CompanyPage", phone.Page.GetType().Name);
        Assert.Empty(phone.Documents("CompanyCollection"));
    }

    // The sampler's company list: today's samples per company and the search.
    [Fact]
    public void CompanyListCountsTodaysSamplesAndSearches()
    {
        using var phone = new Device();
        PutCompany(phone, "co-1", "AZ1", "Cascina Bella");
        var main = LoginSampler(phone);
        var form = NewSampleForm<ZentaRa.AppPages.Forms.FormsPages.NormailSoilFormPage>(phone, main, "btnSoil", "btnNormalSoil");
        phone.Do(() => form.FindByName<ImageButton>("btnSearchCompany").SendClicked());
        Select(phone, c => ((CompanyClass)c).Contact_Code == "AZ1");
        // Two samples are sent for AZ1 from the form, which the list must then count as today's
        // samples.
        phone.Do(() => { phone.Find<Entry>("txtNSamples").Text = "2"; phone.Find<Button>("btnAway").SendClicked(); });
        phone.Do(() => phone.Page.Navigation.PopToRootAsync());
        phone.Do(() => main.CurrentPage = main.Children[2]);
        phone.TapText("Le mie aziende");

        var row = Assert.Single(phone.Find<CollectionView>("collectionView").ItemViews);
        Assert.Contains("Campioni di oggi: 2", row.Descendants().OfType<Label>().Select(l => l.DisplayedText));
        // "vigna" matches no company, so the empty-state label replaces the list.
        phone.Do(() => phone.Find<SearchBar>("txtSearchbar").Text = "vigna");
        Assert.True(phone.Find<Label>("lblNoCompany").IsVisible);
        Assert.False(phone.Find<CollectionView>("collectionView").IsVisible);
    }

    // The map style chosen in the settings is kept and used by the KML import map and the field map.
    [Fact]
    public void ChosenMapStyleIsUsedByTheMaps()
    {
        using var phone = new Device();
        PutCompany(phone, "co-1", "AZ1", "Cascina Bella");
        var main = LoginSampler(phone);
        Settings(phone, main, "Mappa");
        // Before any choice the map style picker sits at index 2; index 0 shows up later as
        // MapType.Street.
        Assert.Equal(2, phone.Find<Picker>("pckType").SelectedIndex);
        phone.Do(() => phone.Find<Picker>("pckType").SelectedIndex = 0);
        phone.Do(() => phone.Page.Navigation.PopToRootAsync());
        phone.Do(() => main.CurrentPage = main.Children[0]);

        StandIn.PickedFile = Path.Combine(phone.Root, "campi.kml");
        // A minimal KML with one placemark, so the import map has something to load.
        File.WriteAllText(StandIn.PickedFile, "<kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document><Placemark><name>A</name><Point><coordinates>9.5,45.2,0</coordinates></Point></Placemark></Document></kml>");
        phone.Do(() => main.Children[0].FindByName<Button>("btnAddSample").SendClicked());
        phone.Do(() => phone.Find<Button>("btnSoil").SendClicked());
        phone.Do(() => phone.Find<Button>("btnImportFromFile").SendClicked());
        // The import map opened from the soil menu already uses the chosen style.
        Assert.Equal(MapType.Street, phone.Find<Map>("map").MapType);
        phone.Do(() => phone.Page.Navigation.PopToRootAsync());

        // The field map reached from the form uses the same style.
        Assert.Equal(MapType.Street, FieldMap(phone, main).MapType);
    }

    // The permissions page shows each granted permission switched on and locked, without asking anything.
    [Fact]
    public void PermissionsPageShowsGrantedPermissionsLocked()
    {
        using var phone = new Device();
        var main = LoginSampler(phone);
        // Clears what earlier steps showed, so the final assertion sees only messages raised by
        // the permissions page.
        StandIn.Shown.Clear();
        Settings(phone, main, "Permessi");
        var switches = phone.Page.Descendants().OfType<Switch>().ToList();
        Assert.Equal(4, switches.Count);
        // Each switch must be on and disabled, i.e. a granted permission is locked.
        Assert.All(switches, s => Assert.True(s.IsToggled && !s.IsEnabled));
        Assert.Empty(StandIn.Shown);
    }

    // "Controlla aggiornamenti" opens the app's page in the store.
    [Fact]
    public void CheckForUpdatesOpensStore()
    {
        using var phone = new Device();
        var main = LoginSampler(phone);
        // Opening the store leaves the user on the settings page, and exactly one URL is opened.
        Assert.Equal("SettingsPage", Settings(phone, main, "Controlla aggiornamenti").GetType().Name);
        Assert.Equal("https://play.google.com/store/apps/details?id=com.zentara.app", Assert.Single(StandIn.Opened));
    }

    // At start-up, a minimum version above the app's 1100 stops loading and opens the store; at or below it loading goes on.
    [Theory]
    [InlineData(1200, true)]
    [InlineData(1100, false)]
    public void MinimumVersionDecidesUpdate(int minimum, bool mustUpdate)
    {
        using var phone = new Device();
        // Only AndroidMinVersion is varied against the app version 1100: 1200 is above it and must
        // stop loading, while 1100 is equal and must not; IPhoneMinVersion stays below.
        phone.Put("AppInformation", "versions", new { AndroidMinVersion = minimum, IPhoneMinVersion = 1000, Version = 1100 });
        // With an update required, Login does not reach the tabbed page, so LoginSampler returns
        // null.
        Assert.Equal(mustUpdate, LoginSampler(phone) == null);
        Assert.Equal(mustUpdate, StandIn.Opened.Contains("https://play.google.com/store/apps/details?id=com.zentara.app"));
        if (mustUpdate) Assert.Equal("È necessario scaricare gli aggiornamenti..", Assert.IsType<LoadingPage>(phone.Page).FindByName<Label>("lblDownloading").Text);
    }

    // The scan button of the soil, forage and waste forms opens CameraPage; the barcode read becomes the sample reference,
    // and only CameraPage closes when the camera reports the barcode twice before the app handles it.
    [Theory]
    [InlineData("btnSoil", "btnNormalSoil")]
    [InlineData("btnForage", "btnForageMonitoring")]
    [InlineData("btnWaste", null)]
    public void ScannedBarcodeBecomesSampleReference(string type, string subtype)
    {
        using var phone = new Device();
        var main = LoginSampler(phone);
        // Waste has no subtype button, so the null is removed and only "btnWaste" is tapped.
        var form = NewSampleForm<ContentView>(phone, main, new[] { type, subtype }.Where(b => b != null).ToArray());
        // The scan button is identified by its image source text, since the forms share no common
        // name for it.
        var scan = form.Descendants().OfType<ImageButton>().Single(b => b.Source?.ToString() == "File: qrcode.ico");
        phone.Do(() => scan.SendClicked());
        var camera = Assert.IsType<CameraPage>(phone.Page);
        // Both detections happen in one step, before the app handles the first one.
        phone.Do(() => { camera.GetScannerView.Detect("RIF-2026-7"); camera.GetScannerView.Detect("RIF-2026-7"); });

        // Only CameraPage was closed; had the second detection popped again, the form page would
        // be gone too.
        Assert.Equal("DefaultSamplePage", phone.Page.GetType().Name);
        // The reference lands in exactly one entry of the form and in no label.
        Assert.Single(form.Descendants().OfType<Entry>(), e => e.Text == "RIF-2026-7");
        Assert.DoesNotContain(form.Descendants().OfType<Label>(), l => l.Text == "RIF-2026-7");
    }

    // CameraPage itself: the torch lights only with the rear camera, turning to the front or reading a barcode puts it out.
    [Fact]
    public void CameraTorchFollowsCameraAndDetection()
    {
        using var phone = new Device();
        var main = LoginSampler(phone);
        var form = NewSampleForm<ContentView>(phone, main, "btnWaste");
        phone.Do(() => form.FindByName<ImageButton>("btnCamera").SendClicked());
        var camera = Assert.IsType<CameraPage>(phone.Page);
        var reader = camera.GetScannerView;
        // Rear camera: the torch turns on.
        phone.Do(() => camera.FindByName<Button>("btnFlashCamera").SendClicked());
        Assert.True(reader.IsTorchOn);
        // Turning to the front puts the torch out, and the next flash tap leaves it off.
        phone.Do(() => camera.FindByName<Button>("btnTurnCamera").SendClicked());
        Assert.False(reader.IsTorchOn);
        phone.Do(() => camera.FindByName<Button>("btnFlashCamera").SendClicked());
        Assert.False(reader.IsTorchOn);
        // Back to the rear camera, then flash again: the torch lights again.
        phone.Do(() => { camera.FindByName<Button>("btnTurnCamera").SendClicked(); camera.FindByName<Button>("btnFlashCamera").SendClicked(); });
        Assert.True(reader.IsTorchOn);
        // A barcode read puts the torch out and stops detecting.
        phone.Do(() => reader.Detect("RIF-1"));
        Assert.False(reader.IsTorchOn);
        Assert.False(reader.IsDetecting);
    }

    // The camera button of the TAC form opens the phone's camera and the form stays open.
    [Fact]
    public void TacCameraButtonOpensCamera()
    {
        using var phone = new Device();
        var main = LoginSampler(phone);
        var form = NewSampleForm<ZentaRa.AppPages.Forms.FormsPages.TACFormPage>(phone, main, "btnSoil", "btnTac");
        phone.Do(() => form.FindByName<ImageButton>("btnCamera").SendClicked());
        // The only thing opened is the phone's camera capture, and no error is raised on the loop.
        Assert.Equal("capture photo", Assert.Single(StandIn.Opened));
        Assert.Equal("DefaultSamplePage", phone.Page.GetType().Name);
        Assert.Empty(phone.Loop.Errors);
    }

    // The field map shows the company's sent samples, takes a point for the form, filters, and exports the pins as KML.
    [Fact]
    public void SamplesMapShowsFiltersAndExportsKml()
    {
        using var phone = new Device();
        PutCompany(phone, "co-1", "AZ1", "Cascina Bella");
        // A sent soil sample of co-1 at latitude 45.25, longitude 9.5, with reference S001.
        phone.Put("SoilCollection", "s-1", new { Sampler_Document = "c-rossi", Contact_Document = "co-1", Field_Name = "CAMPO NORD", Reference = "S001", Samples_Date = Today, Latitude = "45.25", Longitude = "9.5" });
        var main = LoginSampler(phone);
        // Opens the soils list once and goes back before the field map is opened.
        phone.TapText("I MIEI SUOLI");
        phone.Do(() => phone.Page.Navigation.PopAsync());
        var map = FieldMap(phone, main);
        var maps = (MapsPage)phone.Page;
        // The single pin carries the sample's reference as its address.
        Assert.Equal("S001", Assert.Single(map.Pins).Address);

        // The export prompt is answered with "campi", so the file opened must end in campi.kml.
        StandIn.PromptResponder = (title, message) => "campi";
        phone.Do(() => maps.FindByName<ImageButton>("btnExport").SendClicked());
        string kml = File.ReadAllText(Assert.Single(StandIn.Opened, f => f.EndsWith("campi.kml")));
        Assert.Contains("<name>CAMPO NORD</name>", kml);
        // KML writes longitude first: latitude 45.25 and longitude 9.5 become "9.5,45.25,0".
        Assert.Contains("<coordinates>9.5,45.25,0</coordinates>", kml);

        phone.Do(() => { maps.FindByName<Entry>("txtLatitude").Text = "45.3"; maps.FindByName<Entry>("txtLongitude").Text = "9.6"; });
        // After typing a point, the filter turns off the sent-forms switch and applies.
        phone.Do(() => maps.FindByName<ImageButton>("btnFilter").SendClicked());
        phone.Do(() => phone.Find<Switch>("swcFormSent").IsToggled = false);
        phone.Do(() => phone.Find<Button>("btnApply").SendClicked());
        // Applying the filter returns to the maps page, which must now show only the typed point.
        Assert.Equal(maps, phone.Page);
        // Invariant culture keeps the decimal point regardless of the machine's locale.
        Assert.Equal("45.3", Assert.Single(map.Pins).Location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));

        // The get button carries the typed point back to the soil form's latitude and longitude
        // entries.
        phone.Do(() => maps.GetbtnGet.SendClicked());
        var form = phone.Page.Descendants().OfType<ZentaRa.AppPages.Forms.FormsPages.NormailSoilFormPage>().Single();
        Assert.Equal(("45.3", "9.6"), (form.FindByName<Entry>("txtLatitude").Text, form.FindByName<Entry>("txtLongitude").Text));
    }
}
