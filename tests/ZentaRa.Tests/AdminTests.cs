/*
 * Drives the app's admin pages end to end through a Device: each test builds a fresh Device, seeds
 * documents into named collections with Put, logs in, taps through pages and then checks page
 * state, the remote documents (Documents), the local SQLite rows (Rows) and the workbooks written
 * to the cache folder. The helpers at the top build seed data (Filled, Company) and read results
 * back (Row, Sheet). StandIn records shown messages and opened files, answers prompts and alerts
 * through responders that a test sets before the action that raises them, and switches
 * connectivity with Offline. The tests log in as the admin and use the sampler with document
 * "c-rossi" and code R01 without putting them first, so these accounts come with every new Device.
 */
using ClosedXML.Excel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZentaRa.AppPages.AdminPages;
using ZentaRa.AppPages.AdminPages.AdminHomePages;
using ZentaRa.AppPages.Camera;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.Tests;

/// <summary>The admin's jobs and the rules under them.</summary>
public class AdminTests
{
    /// <summary>
    /// Fixed UTC instant used for every seeded timestamp and sample date, so date-range filters and
    /// formatted dates are repeatable; the SAMPLE_DATE values expected in ExportWorkbookColumns are
    /// this value written day/month/year.
    /// </summary>
    static readonly DateTime Day = new(2026, 1, 10, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>A model with every string "" (as the forms send them), then the given values.</summary>
    static T Filled<T>(Action<T> set) where T : new()
    {
        // The new() constraint lets any model class with a parameterless constructor be built
        // here.
        var t = new T();
        // Only public writable string properties are blanked; other types keep their defaults.
        // This runs before set, so the caller's values win; blanking after set would wipe them.
        foreach (var p in typeof(T).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite)) p.SetValue(t, "");
        set(t);
        return t;
    }

    /// <summary>
    /// Account_Code is the code prefixed with "A", so code "C200" gives "AC200", the second field
    /// of the company export row. Sampler_Document ties the company to a credential document id,
    /// which is what the sampler filter matches on.
    /// </summary>
    static void Company(Device phone, string id, string code, string name, string city, string sampler) =>
        phone.Put("CompanyCollection", id, new { Account_Code = "A" + code, Contact_Code = code, Account_Address = "Via Po 1", Account_City = city, Account_Province = "LO", Contact_Name = name, Sampler_Document = sampler, Status = "Active", Last_Modify = Day });

    /// <summary>
    /// Login returns the page it ends on; an admin account must land on AdminPage or the test stops
    /// here.
    /// </summary>
    static void LoginAdmin(Device phone) => Assert.IsType<AdminPage>(phone.Login("anna.bianchi@example.it", "Gestione2026"));

    /// <summary>
    /// Looks the button up by name on the current page, clicks it inside Do and returns the page Do
    /// reports afterwards, so callers can assert where navigation ended.
    /// </summary>
    static Page Press(Device phone, string button) => phone.Do(() => phone.Page.FindByName<Button>(button).SendClicked());

    /// <summary>
    /// Reads columns 1 through the last used column of the header row, not of this row, so empty
    /// cells still show as empty fields between the separators and the field count matches the
    /// header.
    /// </summary>
    static string Row(IXLWorksheet sheet, int row) =>
        string.Join("|", sheet.Row(row).Cells(1, sheet.Row(1).LastCellUsed().Address.ColumnNumber).Select(c => c.Value.ToString()));

    /// <summary>
    /// Opens the first worksheet of data/cache/&lt;name&gt;.xlsx under the device root; name is
    /// what the export prompt returned or the kind passed to the export call.
    /// </summary>
    static IXLWorksheet Sheet(Device phone, string name) =>
        new XLWorkbook(Path.Combine(phone.Root, "data", "cache", name + ".xlsx")).Worksheets.First();

    /// <summary>
    /// Impersonation: the admin lists the samplers, opens the only one, logs in as it, and logging
    /// out from its settings must return to the admin session.
    /// </summary>
    [Fact]
    public void AdminImpersonatesSamplerAndEsciReturnsToAdmin()
    {
        using var phone = new Device();
        LoginAdmin(phone);
        phone.TapText("Impersonificazione");
        var rows = phone.Find<CollectionView>("collectionView").ItemViews;
        // The list holds exactly one row, and its labels are the surname-first full name followed
        // by the sampler code.
        Assert.Equal(["Rossi Mario", "R01"], Assert.Single(rows).Descendants().OfType<Label>().Select(l => l.Text));
        phone.Do(() => rows[0].Descendants().OfType<Grid>().First().SendTap());
        // The detail page orders the name the other way round, first name then surname with a
        // comma.
        Assert.Equal("Mario, Rossi", phone.Find<Label>("lblName").Text);
        var tabs = Assert.IsType<MainPage>(Press(phone, "btnLogin"));
        // Impersonating marks the sampler's local credential as logged in, the same flag a normal
        // login sets.
        Assert.True(phone.Rows<CredentialClass>().Single(c => c.DocumentId == "c-rossi").IsLogin);
        // The tab switch runs inside Do so that whatever reacts to the change finishes before the
        // label on that tab is read.
        phone.Do(() => tabs.CurrentPage = tabs.Children[2]);
        Assert.Equal("Mario Rossi", tabs.Children[2].FindByName<Label>("lblName").Text);
        phone.TapText("Impostazioni");
        Assert.IsType<AdminPage>(Press(phone, "btnLogOut"));
        Assert.Equal("Anna Bianchi", phone.Find<Label>("lblName").Text);
        // After logout no credential at all may stay flagged, including the impersonated one.
        Assert.DoesNotContain(phone.Rows<CredentialClass>(), c => c.IsLogin);
    }

    /// <summary>
    /// Runs once per account type the picker offers, with the same form data.
    /// </summary>
    [Theory]
    [InlineData("sampler")]
    [InlineData("admin")]
    public void AdminCreatesUser(string type)
    {
        using var phone = new Device();
        LoginAdmin(phone);
        phone.TapText("Modifica utente");
        phone.Do(() => phone.Find<ImageButton>("btnAddUser").SendClicked());
        phone.Do(() =>
        {
            phone.Find<Picker>("pckUserType").SelectedItem = type;
            phone.Find<Entry>("txtName").Text = "Luca";
            phone.Find<Entry>("txtSurname").Text = "Verdi";
            phone.Find<Entry>("txtCode").Text = "V02";
            // The email is typed with capitals; the stored credential must hold it in lower case.
            phone.Find<Entry>("txtEmail").Text = "Luca.Verdi@example.it";
            phone.Find<ImageButton>("imgSave").SendClicked();
        });
        Assert.IsType<ManageUsers>(phone.Page);
        Assert.Contains("Messaggio | Operazione eseguita correttamente.", StandIn.Shown);
        var credential = phone.Documents("CredentialCollection").Single(d => d.GetProperty("Code").GetString() == "V02");
        Assert.Equal("luca.verdi@example.it", credential.GetProperty("Email").GetString());
        // A new account's password is set to the first name typed, and the picked type is stored
        // as Account_Type unchanged.
        Assert.Equal(("Luca", type), (credential.GetProperty("Password").GetString(), credential.GetProperty("Account_Type").GetString()));
        var local = phone.Rows<CredentialClass>().Single(c => c.Code == "V02");
        // Single: after creation the local user table holds only the new user.
        var user = phone.Rows<UserDBClass>().Single();
        Assert.Equal(credential.GetProperty("User_DocumentId").GetString(), user.DocumentId);
        // A new user's own document and its allowed-to-load list both start as just its own
        // credential id.
        Assert.Equal((local.DocumentId, local.DocumentId), (user.User_Document, user.User_Can_Load));
        var stored = File.ReadAllText(Path.Combine(phone.Store("UserCollection"), user.DocumentId + ".json"));
        // The pattern with a space after the colon only matches indented JSON, so this also pins
        // how the store writes files.
        Assert.Contains($"\"User_Document\": \"{local.DocumentId}\"", stored);
    }

    // UserForm on existing users: the allowed list takes the sampler picked (R01, not R011 that contains it); a new account type is saved.
    [Fact]
    public void AdminEditsAllowedListAndAccountType()
    {
        using var phone = new Device();
        // Code R011 contains R01, so a substring match on codes would pick the wrong sampler; the
        // allowed list must take the exact entry chosen.
        phone.Put("UserCollection", "u-neri", new { User_Document = "c-neri", User_Can_Load = "c-neri", Devices = "" });
        phone.Put("CredentialCollection", "c-neri", new { Code = "R011", User_DocumentId = "u-neri", Image = "", Account_Type = "sampler", Name = "Aldo", Surname = "Neri", Email = "aldo.neri@example.it", Password = "Campioni2026", IsLogin = false, IsAdminLogin = false, LastTimePasswordChanged = Day });
        LoginAdmin(phone);
        phone.TapText("Modifica utente");
        // Picks the user by the ImageButton whose ClassId is the user document id, then opens the
        // edit form for it.
        void Edit(string user) => phone.Do(() => { phone.Page.Descendants().OfType<ImageButton>().Single(b => b.ClassId == user).SendClicked(); phone.Find<ImageButton>("imgEdit").SendClicked(); });
        Edit("u-neri");
        phone.Do(() => phone.Find<ImageButton>("btnAdd").SendClicked());
        // Sampler entries in the picker are named surname, first name, a dash and the code.
        phone.Do(() => phone.Find<CollectionView>("collectionView").SelectedItem = ((IEnumerable<GenericModel>)phone.Find<CollectionView>("collectionView").ItemsSource).Single(g => g.Name == "Rossi Mario-R01"));
        phone.Do(() => phone.Find<ImageButton>("imgSave").SendClicked());
        // The chosen sampler's credential id is appended after the existing own id with a '§'
        // between them.
        Assert.Equal("c-neri§c-rossi", phone.Documents("UserCollection").Single(d => d.GetProperty("User_Document").GetString() == "c-neri").GetProperty("User_Can_Load").GetString());
        Edit("u-rossi");
        // Editing an existing user and changing only the picker is enough for the new account type
        // to reach its credential document.
        phone.Do(() => { phone.Find<Picker>("pckUserType").SelectedItem = "admin"; phone.Find<ImageButton>("imgSave").SendClicked(); });
        Assert.Equal("admin", phone.Documents("CredentialCollection").Single(d => d.GetProperty("Code").GetString() == "R01").GetProperty("Account_Type").GetString());
    }

    [Fact]
    public void AdminFiltersCompaniesBySamplerAndExportsThem()
    {
        using var phone = new Device();
        // Two samplers whose codes share the prefix V02; only V02 owns a company (k2), so the
        // filter must match the whole code.
        phone.Put("CredentialCollection", "c-verdi", new { Code = "V02", User_DocumentId = "u-verdi", Image = "", Account_Type = "sampler", Name = "Luca", Surname = "Verdi", Email = "luca@example.it", Password = "x", IsLogin = false, IsAdminLogin = false, LastTimePasswordChanged = Day });
        phone.Put("CredentialCollection", "c-neri", new { Code = "V021", User_DocumentId = "u-neri", Image = "", Account_Type = "sampler", Name = "Giulia", Surname = "Neri", Email = "giulia@example.it", Password = "x", IsLogin = false, IsAdminLogin = false, LastTimePasswordChanged = Day });
        Company(phone, "k1", "C100", "Cascina Rossa", "Lodi", "c-rossi");
        Company(phone, "k2", "C200", "Cascina Verde", "Pavia", "c-verdi");
        LoginAdmin(phone);
        phone.TapText("Modifica azienda");
        phone.Do(() => phone.Find<ImageButton>("btnFilter").SendClicked());
        phone.Do(() => phone.Find<Picker>("pckType").SelectedItem = "Sampler_Code");
        // Searching with the type chosen but no sampler picked keeps the user on the filter page.
        Assert.IsType<ZentaRa.AppPages.DefaultView.FilterPages.AdminCompanyFilter>(Press(phone, "btnSearch"));
        // The type is set again because the page was rebuilt by the failed search; btnQuery then
        // opens the sampler list.
        phone.Do(() => { phone.Find<Picker>("pckType").SelectedItem = "Sampler_Code"; Press(phone, "btnQuery"); });
        var samplers = phone.Find<CollectionView>("collectionView");
        phone.Do(() => samplers.SelectedItem = ((IEnumerable<GenericModel>)samplers.ItemsSource).Single(g => g.Name == "Verdi Luca (V02)"));
        // The picked sampler's display text replaces the query button's text, which is how the
        // choice is shown.
        Assert.Equal("Verdi Luca (V02)", phone.Find<Button>("btnQuery").Text);
        Assert.IsType<ManageCompany>(Press(phone, "btnSearch"));
        // Only k2 matches: k1 belongs to c-rossi and the V021 sampler owns no company.
        Assert.Equal("1", phone.Find<Label>("lblCount").Text);
        // The prompt responder supplies the file name, so the workbook is cache/aziende.xlsx and
        // the app opens it.
        StandIn.PromptResponder = (title, message) => "aziende";
        phone.Do(() => phone.Find<ImageButton>("btnExport").SendClicked());
        Assert.Contains(StandIn.Opened, o => o.EndsWith("aziende.xlsx"));
        // Column order is contact code, account code, name, city, sampler code, sampler name;
        // sampler code and name come from the linked credential, not from the company document.
        Assert.Equal("C200|AC200|Cascina Verde|Pavia|V02|Verdi Luca", Row(Sheet(phone, "aziende"), 2));
    }

    [Fact]
    public void AdminAddsProductWithCodeAndFlagsThatReachesPhones()
    {
        using var phone = new Device();
        // One product already exists, so the list after saving must hold two entries.
        phone.Put("ForageProductCollection", "p1", new { Id = 0, Product = "Mais", ProductCode = "M1", Can_Tox = true, Can_Sieving = false, Can_Nutri = true, Can_Nitrates = false, Can_Minerals = false, Can_DigNDF = false, Can_Biogas = false, Status = "Active", LastModify = Day });
        LoginAdmin(phone);
        phone.TapText("Modifica parametri");
        phone.TapText("Foraggio - Prodotti");
        // On this list the first ImageButton opens an empty form for a new product.
        phone.Do(() => phone.Page.Descendants().OfType<ImageButton>().First().SendClicked());
        phone.Do(() =>
        {
            phone.Find<Entry>("txtValue").Text = "Loietto";
            phone.Find<Entry>("txtValueCode").Text = "L7";
            phone.Find<Switch>("swcTox").IsToggled = true;
            Press(phone, "btnSave");
        });
        // Labels read count first, then names sorted alphabetically, so the new product comes
        // before the seeded one.
        Assert.Equal(["2", "Loietto", "Mais"], phone.Page.Descendants().OfType<Label>().Select(l => l.Text));
        var added = phone.Documents("ForageProductCollection").Single(d => d.GetProperty("Product").GetString() == "Loietto");
        // The typed code, the toggled flag as a JSON boolean and an Active status are stored on
        // the new document.
        Assert.Equal(("L7", true, "Active"), (added.GetProperty("ProductCode").GetString(), added.GetProperty("Can_Tox").GetBoolean(), added.GetProperty("Status").GetString()));
    }

    [Fact]
    public void ParameterEditKeepsFlagsBooleanAndDeleteMarksStatus()
    {
        using var phone = new Device();
        phone.Put("SoilCropCollection", "c1", new { Id = 0, Crop = "Orzo", Status = "Active", LastModify = Day });
        phone.Put("ForageProductCollection", "p1", new { Id = 0, Product = "Mais", ProductCode = "M1", Can_Tox = true, Can_Sieving = false, Can_Nutri = true, Can_Nitrates = false, Can_Minerals = false, Can_DigNDF = false, Can_Biogas = false, Status = "Active", LastModify = Day });
        LoginAdmin(phone);
        phone.TapText("Modifica parametri");
        phone.TapText("Foraggio - Prodotti");
        // The last ImageButton belongs to the only row, the seeded product, and opens it for
        // editing.
        phone.Do(() => phone.Page.Descendants().OfType<ImageButton>().Last().SendClicked());
        // Stored boolean flags are loaded back into the switches.
        Assert.True(phone.Find<Switch>("swcTox").IsToggled);
        // Declining the confirmation keeps the form open and saves nothing, and no warning message
        // is shown.
        StandIn.AlertResponder = (title, message, accept, cancel) => false;
        Press(phone, "btnSave");
        Assert.IsType<ZentaRa.AppPages.Forms.ParameterForm>(phone.Page);
        Assert.DoesNotContain(StandIn.Shown, s => s.StartsWith("Attenzione"));
        StandIn.AlertResponder = (title, message, accept, cancel) => true;
        // Accepting the confirmation saves; one extra switch is turned on.
        phone.Do(() => { phone.Find<Switch>("swcBiogas").IsToggled = true; Press(phone, "btnSave"); });
        // Loop.Errors collects failures raised on the UI loop; saving must raise none.
        Assert.Empty(phone.Loop.Errors);
        Assert.Contains(phone.Page.Descendants().OfType<Label>(), l => l.Text == "Mais");
        var product = Assert.Single(phone.Documents("ForageProductCollection"));
        // Flags stay JSON booleans after the edit: the new one is true, the untouched true and
        // false ones keep their values.
        Assert.Equal((true, true, false), (product.GetProperty("Can_Biogas").GetBoolean(), product.GetProperty("Can_Tox").GetBoolean(), product.GetProperty("Can_Sieving").GetBoolean()));
        // Back to the parameter menu so a second list can be opened from it.
        phone.Do(() => phone.Page.Navigation.PopAsync());
        phone.TapText("Suolo - Coltura");
        phone.Do(() => phone.Page.Descendants().OfType<ImageButton>().Last().SendClicked());
        Press(phone, "btnDelete");
        // Delete keeps the document and only sets its Status to "Delete".
        Assert.Equal("Delete", Assert.Single(phone.Documents("SoilCropCollection")).GetProperty("Status").GetString());
    }

    /// <summary>
    /// Seeds one company and three soil samples for the search and export tests: S100 sent on Day,
    /// S200 sent five days later, and W300 in the waiting room with no sent date.
    /// </summary>
    static void SeedSamples(Device phone)
    {
        Company(phone, "k1", "C100", "Cascina Rossa", "Lodi", "c-rossi");
        // Filled blanks every string first, so unset fields are empty strings as a form would send
        // them, not null.
        phone.Put("SoilCollection", "s1", Filled<SoilModel>(m => { m.Reference = "S100"; m.Sampler_Document = "c-rossi"; m.Contact_Document = "k1"; m.Field_Name = "Campo 1"; m.Type = "Suolo"; m.Samples_Date = m.Sent_Date = m.LastModify = Day; }));
        phone.Put("SoilCollection", "s2", Filled<SoilModel>(m => { m.Reference = "S200"; m.Sampler_Document = "c-rossi"; m.Contact_Document = "k1"; m.Field_Name = "Campo 2"; m.Type = "Suolo"; m.Samples_Date = m.Sent_Date = m.LastModify = Day.AddDays(5); }));
        phone.Put("WaitingSoilCollection", "w1", Filled<NormalSoilWRClass>(m => { m.Reference = "W300"; m.Sampler_Code = "R01"; m.Sampler_Document = "c-rossi"; m.Contact_Document = "k1"; m.Field_Name = "Campo 3"; m.Type = "Suolo"; m.Status = "Active"; m.Samples_Date = m.LastModify = Day; }));
    }

    [Fact]
    public void AdminScansReferenceAndSeesSentSample()
    {
        using var phone = new Device();
        SeedSamples(phone);
        LoginAdmin(phone);
        phone.TapText("Cerca campione");
        phone.Do(() => phone.Find<ImageButton>("btnCamera").SendClicked());
        // The camera reports the barcode on two frames: only CameraPage closes.
        phone.Do(() => { var reader = Assert.IsType<CameraPage>(phone.Page).GetScannerView; reader.Detect("s100"); reader.Detect("s100"); });
        Assert.Equal("AdminFindSamplePage", phone.Page.GetType().Name);
        // The scanned reference stays lower case in the box, yet the next search finds S100, so
        // lookup ignores case.
        Assert.Equal("s100", phone.Find<Entry>("txtReference").Text);
        phone.Do(() => phone.Find<ImageButton>("btnSearchCompany").SendClicked());
        // A sent sample shows its sampler as surname, first name and code in parentheses, with
        // status "Spedito".
        Assert.Equal(("Rossi Mario (R01)", "Spedito"), (phone.Find<Label>("lblSampler").Text, phone.Find<Label>("lblStatus").Text));
        Assert.Contains(phone.Page.Descendants().OfType<Entry>(), e => e.Text == "S100");
    }

    /// <summary>
    /// A lower-case waiting-room reference shows only the sampler code and status "Sala D'attesa";
    /// an unknown reference hides the status panel and shows the no-result message.
    /// </summary>
    [Theory]
    [InlineData("w300", "R01", "Sala D'attesa")]
    [InlineData("X999", null, null)]
    public void FindSampleWaitingRoomOrNotFound(string reference, string sampler, string status)
    {
        using var phone = new Device();
        SeedSamples(phone);
        LoginAdmin(phone);
        phone.TapText("Cerca campione");
        phone.Do(() => { phone.Find<Entry>("txtReference").Text = reference; phone.Find<ImageButton>("btnSearchCompany").SendClicked(); });
        Assert.Equal(status != null, phone.Find<StackLayout>("stkStatus").IsVisible);
        if (status == null) Assert.Contains("Messaggio | Nessun risultato trovato.", StandIn.Shown);
        else Assert.Equal((sampler, status), (phone.Find<Label>("lblSampler").Text, phone.Find<Label>("lblStatus").Text));
    }

    [Fact]
    public void AdminExportsSoilSamplesSentInRange()
    {
        using var phone = new Device();
        SeedSamples(phone);
        LoginAdmin(phone);
        phone.TapText("Export");
        phone.Do(() => phone.Find<ImageButton>("btnFilter").SendClicked());
        phone.Do(() =>
        {
            // The range from the day before Day to Day takes S100, leaves out S200 sent five days
            // later, and W300 has no sent date.
            phone.Find<DatePicker>("pckDateSentFrom").Date = Day.AddDays(-1);
            phone.Find<DatePicker>("pckDateSentTo").Date = Day;
            Press(phone, "btnFilter");
        });
        Assert.IsType<AdminExportPage>(phone.Page);
        Assert.Equal("1", phone.Find<Label>("lblCount").Text);
        Assert.Contains(phone.Page.Descendants().OfType<Span>(), s => s.Text == "S100");
        StandIn.PromptResponder = (title, message) => "suoli";
        phone.Do(() => phone.Find<ImageButton>("btnExcel").SendClicked());
        Assert.Contains("Messaggio | Operazione eseguita correttamente.", StandIn.Shown);
        var sheet = Sheet(phone, "suoli");
        // Column A is the reference, B the sampler code and E the company's name.
        Assert.Equal(("S100", "R01", "Cascina Rossa"), (sheet.Cell("A2").GetString(), sheet.Cell("B2").GetString(), sheet.Cell("E2").GetString()));
        // An empty third row shows the sheet has exactly one data row.
        Assert.True(sheet.Row(3).IsEmpty());

        // A sample whose company has been deleted is still listed, its company unknown.
        File.Delete(Path.Combine(phone.Store("CompanyCollection"), "k1.json"));
        phone.Do(() => phone.Find<ImageButton>("btnFilter").SendClicked());
        Press(phone, "btnFilter");
        // With the company file gone the result area is still shown and the sample still counted.
        Assert.True(phone.Find<Grid>("viewCenter").IsVisible);
        Assert.Equal("1", phone.Find<Label>("lblCount").Text);
    }

    [Theory]
    [InlineData("Soil",
        "REFERENCE|SAMPLER|SAMPLER_NAME|CONTACT|ACCOUNT_NAME|SAMPLE_DATE|CH_FNAME|JOB_SOIL|JOB_QUAD|NOTES|SAMPLE_DESCRIPTION|CH_PRECR|CH_RESFL|CH_HYB|CH_YIELD|CH_AREA|CH_ZOOFL|CH_IRRFL|CH_SCHEL|CH_N|CH_P|CH_K|CH_ORGFL|Modify_Fert_Name|Modify_Fert_Period|Modify_Fert_Frequency|Modify_Fert_Quantity|CH_LAT|CH_LON",
        "R1|R01|Rossi Mario|C100|Cascina Rossa|10/01/2026|Campo|FALSE|TRUE|PROVA|XRF. Letame, Autunno, Non indicato, 30|Mais|TRUE|H1|12|3|FALSE|TRUE|Medio|0|40|0|TRUE|Letame§|Autunno§|§|30§|45.1|9.5")]
    [InlineData("TAC",
        "REFERENCE|SAMPLER|SAMPLER_NAME|CONTACT|ACCOUNT_NAME|SAMPLE_DATE|CH_FNAME|CH_LAT|CH_LON|SAMPLE_DESCRIPTION|NOTES|CH_PRECR|RESFL|CROP|SURF|NLOCK|ORGPREV|ORGYEAR|CH_ORGFL|Modify_Fert_Name|Modify_Fert_Period|Modify_Fert_Frequency|Modify_Fert_Quantity",
        "R1|R01|Rossi Mario|C100|Cascina Rossa|10/01/2026|Campo|45.1|9.5|Letame, Autunno, Non indicato, 30 |PROVA|Mais|TRUE|Orzo|12|TRUE|FALSE|TRUE|Sì|Letame§|Autunno§|§|30§")]
    [InlineData("Forage",
        "REF|REFERENCE|SAMPLER|SAMPLER_NAME|CONTACT|ACCOUNT_NAME|SAMPLE_DATE|NOTES|SAMPLE_TYPE|CH_HYB|CH_PLDAT|CH_TRTYP|CH_INCFL|CH_INCTY|CH_IRRFL|CH_ECBFL|CH_TALL|JOB_NUTR|JOB_DIGER|JOB_BIOGS|JOB_SETTMR|JOB_XRF|JOB_NO3|JOB_SANIT|ANALYSIS_HIDDEN",
        "R1|GADR1|R01|Rossi Mario|C100|Cascina Rossa|10/01/2026|PROVA|M1|H1|Aprile|Trincea|TRUE|Additivo|FALSE|TRUE|Latte|TRUE|FALSE|TRUE|FALSE|TRUE|FALSE|TRUE|AFLA_B1,AFLA_B2,AFLA_G1,AFLA_G2,AFLA,ABTOTTX,AB1TX,ZEAR,ZEATX,FUMO,FUMO_B2,FUMOTOT")]
    [InlineData("Waste", "REFERENCE|SAMPLER|SAMPLER_NAME|CONTACT|ACCOUNT_NAME|SAMPLE_DATE|SAMPLE_TYPE|NOTES",
        "R1|R01|Rossi Mario|C100|Cascina Rossa|10/01/2026|Liquame|prova")]
    [InlineData("Companies", "Contact_Code|Account_Code|Contact_Name|Account_City|Sampler_Code|Sampler_Name",
        "C100|A100|Cascina Rossa|Lodi|R01|Rossi Mario")]
    public void ExportWorkbookColumns(string kind, string header, string row)
    {
        using var phone = new Device();
        // Start creates the local database; the product row put straight into InternalDB.db3 is
        // what turns "MAIS" into code M1 in the Forage row's SAMPLE_TYPE, so that lookup ignores
        // case.
        phone.Start();
        using (var db = new SQLite.SQLiteConnection(Path.Combine(phone.Root, "data", "InternalDB.db3")))
            db.Insert(new ZentaRa.AppPages.ModelClass.GeneralModelClass.ProductsForageClass { Product = "Mais", ProductCode = "M1", Status = "Active" });
        void Common(dynamic s)
        {
            s.Reference = "R1"; s.Sampler_Code = "R01"; s.Sampler_Name = "Rossi Mario"; s.Contact_Code = "C100"; s.Contact_Name = "Cascina Rossa"; s.Samples_Date = Day;
        }
        void Soil(dynamic s)
        {
            // The fertiliser fields are '§'-ended lists with one entry each; the empty frequency
            // entry becomes "Non indicato" in the Soil and TAC descriptions.
            Common(s); s.Field_Name = "Campo"; s.Latitude = "45.1"; s.Longitude = "9.5"; s.Note = "prova"; s.PreviusCrop = "Mais"; s.IfFertDistribute = true;
            s.Fert_Name = "Letame§"; s.Fert_Period = "Autunno§"; s.Fert_Frequency = "§"; s.Fert_Quantity = "30§";
        }
        var export = new ExportClass();
        // Each export runs on the app loop, and the test requires that run to return true before
        // it reads the file.
        Assert.True(phone.Loop.Run(() => kind switch
        {
            "Soil" => export.ExportSamplesSoil(kind, [Filled<SoilDBClass>(s => { Soil(s); s.Type = "Quadrato"; s.IfXRF = s.IfStalks = s.IfIrrigated = true; s.Ibrid = "H1"; s.YieldAverage = "12"; s.Area = "3"; s.Skeleton = "Medio"; s.FertP2O5 = "40"; })]),
            "TAC" => export.ExportSamplesTAC(kind, [Filled<TACDBClass>(s => { Soil(s); s.If_Crop_Residues = s.IfNLock = true; s.FutureCrop = "Orzo"; s.YieldExpected = "12"; s.Org_Fert_Landfill = "Sì"; })]),
            "Forage" => export.ExportSamplesForageMonitoring(kind, [Filled<ForageMonitoringClass>(s => { Common(s); s.Notes = "prova"; s.Product = "MAIS"; s.IbridVariety = "H1"; s.Sawing = "Aprile"; s.ConservationMethod = "Trincea"; s.IfInoculant = s.IfPiralid = s.IfNutri = s.IfBiogas = s.IfMinerals = s.IfDon = true; s.Additiv = "Additivo"; s.FarmType = "Latte"; })]),
            "Waste" => export.ExportSamplesWasteOrganic(kind, [Filled<WasteOrganicDBClass>(s => { Common(s); s.Product_Name = "Liquame"; s.Notes = "prova"; })]),
            _ => export.ExportCompanies(kind, [Filled<CompanyClass>(c => { c.Contact_Code = "C100"; c.Account_Code = "A100"; c.Contact_Name = "Cascina Rossa"; c.Account_City = "Lodi"; c.Sampler_Code = "R01"; c.Sampler_Name = "Rossi Mario"; })]),
        }));
        // Row 1 must match the header list exactly and row 2 the values; Soil, TAC and Forage
        // write notes upper-cased ("prova" becomes "PROVA") while Waste keeps them as typed.
        var sheet = Sheet(phone, kind);
        Assert.Equal(header, Row(sheet, 1));
        Assert.Equal(row, Row(sheet, 2));
    }

    [Fact]
    public void ErrorIsLoggedInErrorCollectionWithTheUser()
    {
        using var phone = new Device();
        // A logged-in sampler is needed so the error can carry a user name.
        Assert.IsType<MainPage>(phone.Login("mario.rossi@example.it", "Campioni2026"));
        phone.Do(() => new ErrorClass().PublicErrorInDB("errore di prova"));
        var error = Assert.Single(phone.Documents("ErrorCollection"));
        // The remote error holds the message, the logged-in user's first name and surname, and the
        // app version string.
        Assert.Equal(("errore di prova", "Mario Rossi", "1100"), (error.GetProperty("Error").GetString(), error.GetProperty("User").GetString(), error.GetProperty("AppVersion").GetString()));
        // When online, the error goes straight to ErrorCollection and no local copy is kept.
        Assert.Empty(phone.Rows<ErrorModelClass>());
    }

    [Fact]
    public void ErrorsKeptOfflineAreSentAtNextLogin()
    {
        using var phone = new Device();
        Assert.IsType<ZentaRa.AppPages.Login.LoginPage>(phone.Start());
        // With Offline set, the error is kept as a local row instead of being sent.
        StandIn.Offline = true;
        phone.Do(() => new ErrorClass().PublicErrorInDB("errore offline"));
        Assert.Equal("errore offline", Assert.Single(phone.Rows<ErrorModelClass>()).Error);
        Assert.Empty(phone.Documents("ErrorCollection"));
        StandIn.Offline = false;
        Assert.IsType<MainPage>(phone.Do(() =>
        {
            phone.Find<Entry>("txtEmail").Text = "mario.rossi@example.it";
            phone.Find<Entry>("txtPassword").Text = "Campioni2026";
            // The first button on the login page is the login button; pressing it back online must
            // reach MainPage.
            phone.Page.Descendants().OfType<Button>().First().SendClicked();
        }));
        var sent = Assert.Single(phone.Documents("ErrorCollection"));
        Assert.Equal(("errore offline", "Mario Rossi"), (sent.GetProperty("Error").GetString(), sent.GetProperty("User").GetString()));
        // Logging in sends the kept error with the user now logged in and deletes the local row,
        // so it is sent only once.
        Assert.Empty(phone.Rows<ErrorModelClass>());
    }
}
