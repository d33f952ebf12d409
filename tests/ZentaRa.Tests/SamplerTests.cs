/*
 * Drives the app's pages on a simulated phone (Device) through the sampler's flows, against cloud
 * documents stored as JSON files and the phone's SQLite database. Helpers seed documents with Put
 * or Patch and act on the current page through Device.Do, by tapping labels, clicking buttons and
 * filling entries. Results are read back from local rows, stored documents and the messages
 * collected in StandIn.Shown. StandIn.Offline and StandIn.AlertResponder are static switches that
 * a test sets to control connectivity and how dialogs are answered. Documents must be seeded
 * before Login or Start, because those calls are what read and sync them.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using SQLite;
using ZentaRa.AppPages.Login;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;

namespace ZentaRa.Tests;

/// <summary>The sampler's jobs: start-up, login, sync, password, logout, company lists, sent samples, new samples.</summary>
public class SamplerTests
{
    /// <summary>
    /// These are the credentials most tests log in with; the Patch call and the password test show
    /// that their credential document has id c-rossi and code R01.
    /// </summary>
    const string Rossi = "mario.rossi@example.it", RossiPassword = "Campioni2026";
    /// <summary>
    /// Gives midnight UTC of the previous day, so seeded documents count as recently modified; run
    /// at 15:00 UTC, it is the previous day's T00:00:00Z. Being static readonly, it is computed
    /// once per test run.
    /// </summary>
    static readonly string Recent = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-ddT00:00:00Z");

    /// <summary>Changes one field of a stored document, as an admin does in the Firestore console.</summary>
    static void Patch(Device phone, string collection, string id, string field, object value)
    {
        // Each stored document is one file named after its id, inside the folder that Store
        // returns for the collection.
        string file = Path.Combine(phone.Store(collection), id + ".json");
        // Untouched fields come back as JsonElement values and are written back as they were, so
        // only the named field changes, or is added if it was missing.
        var document = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        document[field] = value;
        File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(document));
    }

    /// <summary>Taps the tappable view around the label showing <paramref name="text"/>.</summary>
    static Page Tap(Device phone, string text) => phone.Do(() =>
        phone.Page.Descendants().OfType<Label>().Where(l => l.DisplayedText == text)
            .Select(l => l.Parent as View).First(v => v != null && v.GestureRecognizers.Count > 0).SendTap());

    /// <summary>
    /// On a TabbedPage only the selected tab is searched by x:Name, so a test must switch tabs
    /// before clicking a button on another tab.
    /// </summary>
    static Page Click(Device phone, string name) =>
        phone.Do(() => ((phone.Page as TabbedPage)?.CurrentPage ?? phone.Page).FindByName<Button>(name).SendClicked());

    /// <summary>
    /// Counts drafts, meaning rows of the table that are not in the waiting room.
    /// </summary>
    static int Drafts(Device phone, string table)
    {
        using var db = new SQLiteConnection(Path.Combine(phone.Root, "data", "InternalDB.db3"));
        // The table name is put straight into the SQL text, so it must be the exact name of a
        // local table, as the NewSamples theory passes it.
        return db.ExecuteScalar<int>($"select count(*) from {table} where IsInWaitingRoom = 0");
    }

    static Page ClickImage(Device phone, string name) => phone.Do(() => phone.Find<ImageButton>(name).SendClicked());

    /// <summary>
    /// Seeds an active company owned by the sampler document given; code K1 becomes Account_Code
    /// AK1, and the list later shows Contact_Code and name as "K1 - Cascina Verde".
    /// </summary>
    static void Company(Device phone, string id, string code, string name, string sampler) =>
        phone.Put("CompanyCollection", id, new { Account_Code = "A" + code, Contact_Code = code, Account_Address = "Via Po 1", Account_City = "Cremona", Account_Province = "CR", Contact_Name = name, Sampler_Document = sampler, Status = "Active", Last_Modify = Recent });

    /// <summary>A sent sample of the company az-1 in the final collection (fields of soil, forage and waste samples).</summary>
    static void Sample(Device phone, string collection, string reference, string sampler) =>
        phone.Put(collection, reference, new { Sampler_Document = sampler, Contact_Document = "az-1", Reference = reference, Field_Name = "Campo Nord", Product = "Silomais", Product_Name = "Liquame", Samples_Date = "2026-05-10T00:00:00Z", Sent_Date = "2026-05-11T00:00:00Z", LastModify = "2026-05-11T00:00:00Z" });

    /// <summary>
    /// Takes the first CollectionView in the page's view tree.
    /// </summary>
    static CollectionView List(Device phone) => phone.Page.Descendants().OfType<CollectionView>().First();

    /// <summary>
    /// The status is either Active or Delete, and lastModify decides whether a sync treats the
    /// change as new.
    /// </summary>
    static void Crop(Device phone, string id, string crop, string status, string lastModify) =>
        phone.Put("SoilCropCollection", id, new { Id = 1, Crop = crop, Status = status, LastModify = lastModify });

    [Fact]
    public void LoggedInSamplerRestartsIntoTheAppUntilFourteenDaysPass()
    {
        using var phone = new Device();
        Company(phone, "az-1", "C1", "AZIENDA UNO", "c-rossi");
        phone.Login(Rossi, RossiPassword);
        Assert.IsType<MainPage>(phone.Start());
        Assert.Single(phone.Rows<CompanyClass>());

        // Setting the re-login date to today ends the saved session: the next Start returns to
        // login and clears the local credential and company rows without logging an error
        // document.
        Preferences.Set("WhenToLoginAgain", DateTime.Today);
        Assert.IsType<LoginPage>(phone.Start());
        Assert.Empty(phone.Rows<CredentialClass>());
        Assert.Empty(phone.Rows<CompanyClass>());
        Assert.Empty(phone.Documents("ErrorCollection"));
    }

    [Fact]
    public void OfflineLoginIsRefusedAndOfflineStartGoesOnWithLocalData()
    {
        using var phone = new Device();
        StandIn.Offline = true;
        Assert.IsType<LoginPage>(phone.Login(Rossi, RossiPassword));
        Assert.Contains("Offline | La Connessione è assente. Riprovare più tardi", StandIn.Shown);

        StandIn.Offline = false;
        // With the connection back, clicking the first button on the login page has to finish the
        // login, because the later offline Start reaches MainPage.
        phone.Do(() => phone.Page.Descendants().OfType<Button>().First().SendClicked());
        StandIn.Offline = true;
        // Clearing the list first makes the next check see only messages from the offline start.
        StandIn.Shown.Clear();
        Assert.IsType<MainPage>(phone.Start());
        Assert.Contains("Connessione assente. Impossibile aggiornare i dati.", StandIn.Shown);
    }

    [Fact]
    public void LoginLoadsParametersAndCompaniesOntoThePhone()
    {
        using var phone = new Device();
        Crop(phone, "crop-mais", "Mais", "Active", Recent);
        phone.Put("ForageProductCollection", "p-silo", new { Id = 1, Product = "Silomais", ProductCode = "SM", Status = "Active", LastModify = Recent, Can_Tox = true });
        Company(phone, "az-1", "K1", "Cascina Verde", "c-rossi");
        Company(phone, "az-2", "K2", "Cascina Blu", "c-gone");
        // The company az-2 is shared with this sampler by c-gone, for whom no credential is seeded
        // here, which gives the unknown-sampler case below.
        phone.Put("CompanyShareCollection", "sh-1", new { Id = 1, Sampler_Document = "c-gone", DocumentId_Share = "az-2", Sampler_Document_Share = "c-rossi", Date_Share = Recent });
        // A single waiting-room soil sample must reach both the soil waiting-room table and the
        // general waiting-room table.
        phone.Put("WaitingSoilCollection", "w-1", new { Sampler_Document = "c-rossi", ID_SamplePlusSampler = "W-1c-rossi", Reference = "W-1", Status = "Active", IsInWaitingRoom = true, Samples_Date = Recent, LastModify = Recent });

        Assert.IsType<MainPage>(phone.Login(Rossi, RossiPassword));
        Assert.Equal("W-1", Assert.Single(phone.Rows<ZentaRa.AppPages.ModelClass.SamplesWaitingRoom.NormalSoilWRClass>()).Reference);
        Assert.Equal("W-1", Assert.Single(phone.Rows<WaitingRoomClass>()).Reference);
        // After login, the user document of this sampler records a non-empty Devices value.
        Assert.NotEqual("", phone.Documents("UserCollection").Single(u => u.GetProperty("User_Document").GetString() == "c-rossi").GetProperty("Devices").GetString());
        Assert.Equal("Mais", Assert.Single(phone.Rows<CropClass>()).Crop);
        Assert.True(Assert.Single(phone.Rows<ProductsForageClass>()).Can_Tox);
        // A company shared by a sampler whose account no longer exists still arrives, its sampler unknown.
        Assert.Equal(["Cascina Blu Non riconosciuto", "Cascina Verde R01"], phone.Rows<CompanyClass>().Select(c => c.Contact_Name + " " + c.Sampler_Code).Order());
    }

    [Fact]
    public void SyncKeepsActiveParametersAndDropsDeletedOnes()
    {
        using var phone = new Device();
        Crop(phone, "crop-mais", "Mais", "Active", Recent);
        Crop(phone, "crop-grano", "Grano", "Active", Recent);
        phone.Login(Rossi, RossiPassword);

        // Being later than Recent, these edits count as newer than the first sync. Grano is
        // removed, Orzo is added, and Riso, which is deleted and was never stored locally, adds
        // nothing, which leaves Mais and Orzo.
        string now = DateTime.UtcNow.ToString("O");
        Crop(phone, "crop-grano", "Grano", "Delete", now);
        Crop(phone, "crop-orzo", "Orzo", "Active", now);
        Crop(phone, "crop-riso", "Riso", "Delete", now);
        phone.Start();
        Assert.Equal(new[] { "Mais", "Orzo" }, phone.Rows<CropClass>().Select(c => c.Crop).OrderBy(c => c));
    }

    [Fact]
    public void ExpiredPasswordIsChangedBeforeTheSamplerGoesOn()
    {
        using var phone = new Device();
        // A password last changed four months ago is expired, so login opens the change-password
        // page instead of MainPage.
        Patch(phone, "CredentialCollection", "c-rossi", "LastTimePasswordChanged", DateTime.UtcNow.AddMonths(-4).ToString("O"));
        Assert.IsType<ZentaRa.AppPages.MenuPages.AccountPages.ChangePasswordPage>(phone.Login(Rossi, RossiPassword));
        Assert.Contains("Attenzione | E'  necessario cambiare la password prima di continuare.", StandIn.Shown);

        // The network drops while the change is confirmed: the cloud keeps the old password, so the next start asks again.
        phone.Find<Entry>("txtOldPassword").Text = RossiPassword;
        phone.Find<Entry>("txtNewPasswordOne").Text = phone.Find<Entry>("txtNewPasswordTwo").Text = "Raccolta2027";
        // The assignment's value is also the answer: the Conferma dialog is accepted while the
        // connection drops at that moment, and every other dialog is answered false.
        StandIn.AlertResponder = (title, message, accept, cancel) => StandIn.Offline = title == "Conferma";
        Click(phone, "btnSave");
        StandIn.Offline = false;
        // From here on every dialog is accepted, so the second save goes through online.
        StandIn.AlertResponder = (title, message, accept, cancel) => true;
        Assert.IsType<ZentaRa.AppPages.MenuPages.AccountPages.ChangePasswordPage>(phone.Start());

        phone.Find<Entry>("txtOldPassword").Text = RossiPassword;
        phone.Find<Entry>("txtNewPasswordOne").Text = phone.Find<Entry>("txtNewPasswordTwo").Text = "Raccolta2027";
        // A successful change returns to the login page, and the new password is then the one that
        // works.
        Assert.IsType<LoginPage>(Click(phone, "btnSave"));
        Assert.Contains("Messaggio | Operazione eseguita correttamente.", StandIn.Shown);
        var credential = phone.Documents("CredentialCollection").Single(d => d.GetProperty("Code").GetString() == "R01");
        Assert.Equal("Raccolta2027", credential.GetProperty("Password").GetString());
        Assert.Equal(DateTime.Today, credential.GetProperty("LastTimePasswordChanged").GetDateTime().Date);
        Assert.IsType<MainPage>(phone.Login(Rossi, "Raccolta2027"));
    }

    [Fact]
    public void SamplerLogsOutFromSettings()
    {
        using var phone = new Device();
        var tabs = (TabbedPage)phone.Login(Rossi, RossiPassword);
        // Switching tabs goes through Do, like every other UI change, before the settings label
        // can be tapped.
        phone.Do(() => tabs.CurrentPage = tabs.Children.OfType<ZentaRa.AppPages.MenuPages.AccountPage>().Single());
        Assert.IsType<ZentaRa.AppPages.MenuPages.AccountPages.SettingsPage>(Tap(phone, "Impostazioni"));
        Assert.IsType<LoginPage>(Click(phone, "btnLogOut"));
        // The credential row stays on the phone with IsLogin false, so the next Start shows login.
        Assert.False(Assert.Single(phone.Rows<CredentialClass>()).IsLogin);
        Assert.IsType<LoginPage>(phone.Start());
    }

    [Fact]
    public void AdminLogsOut()
    {
        using var phone = new Device();
        phone.Login("anna.bianchi@example.it", "Gestione2026");
        // The admin page logs out through a tappable label rather than a button.
        Assert.IsType<LoginPage>(Tap(phone, "LOG OUT"));
        Assert.DoesNotContain(phone.Rows<CredentialClass>(), c => c.IsAdminLogin);
        Assert.IsType<LoginPage>(phone.Start());
    }

    /// <summary>
    /// TAC samples appear under the soil tile, as normal soil samples do.
    /// </summary>
    [Theory]
    [InlineData("I MIEI SUOLI", "SoilCollection")]
    [InlineData("I MIEI SUOLI", "TACCollection")]
    [InlineData("I MIEI FORAGGI", "ForageMonitoringCollection")]
    [InlineData("I MIEI REFLUI", "WasteOrganicCollection")]
    public void HomeTileListsTheCompaniesOfTheSamplersSamples(string tile, string collection)
    {
        using var phone = new Device();
        Company(phone, "az-1", "K1", "Cascina Verde", "c-rossi");
        Sample(phone, collection, "R-1", "c-rossi");
        phone.Login(Rossi, RossiPassword);
        Assert.IsType<ZentaRa.AppPages.MenuPages.HomepagePages.MenuListCompanyPage>(Tap(phone, tile));
        // The count shows one company, since the single sample belongs to az-1.
        Assert.Equal("1", phone.Find<Label>("lblCount").Text);
        Assert.Contains(List(phone).ItemViews.Single().Descendants().OfType<Label>(), l => l.DisplayedText == "K1 - Cascina Verde");
    }

    /// <summary>Another sampler (Verdi) shares a company with Rossi, so Rossi can load Verdi's samples too and filter a company's samples by sampler.</summary>
    [Theory]
    [InlineData("I MIEI SUOLI", "SoilCollection")]
    [InlineData("I MIEI FORAGGI", "ForageMonitoringCollection")]
    [InlineData("I MIEI REFLUI", "WasteOrganicCollection")]
    public void SentSamplesOfACompanyFilterBySamplerAndOpenReadOnly(string tile, string collection)
    {
        using var phone = new Device();
        phone.Put("CredentialCollection", "c-verdi", new { Code = "V01", User_DocumentId = "u-verdi", Account_Type = "sampler", Name = "Luca", Surname = "Verdi", Email = "luca.verdi@example.it", Password = "Verdi2026", LastTimePasswordChanged = Recent });
        Company(phone, "az-1", "K1", "Cascina Verde", "c-rossi");
        Company(phone, "az-2", "K2", "Cascina Blu", "c-verdi");
        phone.Put("CompanyShareCollection", "sh-1", new { Id = 1, Sampler_Document = "c-verdi", DocumentId_Share = "az-2", Sampler_Document_Share = "c-rossi", Date_Share = Recent });
        Sample(phone, collection, "R-1", "c-rossi");
        Sample(phone, collection, "V-1", "c-verdi");
        phone.Login(Rossi, RossiPassword);
        Tap(phone, tile);
        // Filtering by the second sampler leaves one company row, az-1, because both seeded
        // samples carry az-1 as their company.
        ClickImage(phone, "btnFilter");
        Tap(phone, "Verdi Luca (V01)");
        Click(phone, "btnApply");
        phone.Do(() => List(phone).ItemViews.Single().SendTap());
        // The company's sample page counts both samples, one from each sampler.
        Assert.Equal("2", phone.Find<Label>("lblCount").Text);

        ClickImage(phone, "btnFilter");
        Tap(phone, "Rossi Mario (R01)");
        Click(phone, "btnApply");
        // After the second filter one sample remains, and opening it shows the form for V-1.
        Assert.Equal("1", phone.Find<Label>("lblCount").Text);
        var sample = Assert.IsType<ZentaRa.AppPages.Forms.GlobalPage>(phone.Do(() => List(phone).ItemViews.Single().SendTap()));
        Assert.Equal("V-1", sample.Title);
    }

    [Theory]
    [InlineData("btnSoil btnNormalSoil", "NormalSoilWRClass", typeof(ZentaRa.AppPages.DefaultView.NewSamplesPages.NewSoilPages.NewSoilListPage))]
    [InlineData("btnSoil btnTac", "TACWRClass", typeof(ZentaRa.AppPages.DefaultView.NewSamplesPages.NewSoilPages.NewSoilListPage))]
    [InlineData("btnForage btnForageMonitoring", "ForageWRClass", typeof(ZentaRa.AppPages.DefaultView.NewSamplesPages.NewForagePages.NewForageListPage))]
    [InlineData("btnWaste", "WasteOrganicWRClass", typeof(ZentaRa.AppPages.DefaultView.NewSamplesPages.NewWasteOrganicPages.NewWasteOrganicListPage))]
    public void NewSamplesMakeDraftsThatReplaceUnfinishedOnes(string buttons, string table, Type listPage)
    {
        using var phone = new Device();
        phone.Login(Rossi, RossiPassword);
        // Answering false only where the accept button is Completa declines the offer to resume
        // unfinished drafts, so the second round replaces the first round's drafts rather than
        // adding to them.
        StandIn.AlertResponder = (title, message, accept, cancel) => accept != "Completa";
        // With 3 drafts and then 2, the second round finds 2 drafts, not 5, which shows that the
        // replacement happened.
        foreach (string count in new[] { "3", "2" })
        {
            // Each round starts again from the root page, so the add-sample button can be found.
            phone.Do(() => phone.Page.Navigation.PopToRootAsync());
            Click(phone, "btnAddSample");
            foreach (string button in buttons.Split(' '))
                Click(phone, button);
            phone.Find<Entry>("txtNSamples").Text = count;
            Assert.IsType(listPage, Click(phone, "btnAway"));
            Assert.Equal(int.Parse(count), List(phone).ItemViews.Count);
            Assert.Equal(int.Parse(count), Drafts(phone, table));
            // No draft matches "zz", so the search empties the list while the drafts stay in the
            // table.
            phone.Do(() => phone.Find<SearchBar>("txtSearchbar").Text = "zz");
            Assert.Empty(List(phone).ItemViews);
        }
        Assert.Contains("Conferma | Sono state trovate delle schede non completate. Vuoi continuare il completamento?", StandIn.Shown);
    }

    /// <summary>
    /// The second argument is the current password. Of these cases only the 8-character mix of
    /// upper case, lower case and digits passes; shorter, all-lower, digit-free, all-upper and
    /// empty candidates fail.
    /// </summary>
    [Theory]
    [InlineData("Nuova202", true)]
    [InlineData("Nuov202", false)]
    [InlineData("nuova2027", false)]
    [InlineData("NuovaPass", false)]
    [InlineData("CAMPIONI2026", false)]
    [InlineData("", false)]
    public void PasswordRule(string password, bool safe) =>
        Assert.Equal(safe, new ZentaRa.AppPages.DefaultClass.Develop.Security().CheckIfPasswordIsSafety(password, RossiPassword));
}
