/*
 * Drives the sampler's app through its four sample forms and checks three outputs: JSON documents
 * in the store, rows in the phone's SQLite file, and entries in StandIn.Shown, which the
 * assertions expect as "title | message". Sampler builds each Device with one company and the
 * crop, hybrid and forage product lists, then logs in. NewForm, Company, Choose, Field and Drafts
 * fill a form and turn it into drafts, and a click on btnSent, btnWaiting or btnWaitingRoom sends
 * or parks them. Waiting-room tests change store documents or rows and call Start again to let the
 * app sync; most tests end by asserting the loop recorded no errors.
 */
using System.Text.Json;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SQLite;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.DefaultView.ImportPages;
using ZentaRa.AppPages.DefaultView.NewSamplesPages.NewSoilPages;
using ZentaRa.AppPages.Forms;
using ZentaRa.AppPages.Forms.FormsPages;
using ZentaRa.AppPages.MenuPages;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.Tests;

/// <summary>The four sample forms, sending drafts, one sample, the waiting room, KML import.</summary>
public class FormsAndSendingTests
{
    /// <summary>
    /// Same ISO form as the credentials' date in Device, used as each list entry's last-modified
    /// time.
    /// </summary>
    static readonly string Today = DateTime.UtcNow.ToString("yyyy-MM-dd") + "T00:00:00Z";

    /// <summary>The sampler's company and parameter lists, as an admin adds them; the sampler logs in and lands on MainPage.</summary>
    static Device Sampler(Action<Device> seed = null)
    {
        var phone = new Device();
        seed?.Invoke(phone);
        phone.Put("CompanyCollection", "co-verdi", new { Account_Code = "A100", Contact_Code = "C100", Contact_Name = "AZIENDA VERDI", Account_City = "Lodi", Sampler_Document = "c-rossi", Status = "Active", Last_Modify = Today });
        phone.Put("SoilCropCollection", "mais", new { Crop = "MAIS", Status = "Active", LastModify = Today });
        phone.Put("SoilIbridCollection", "p1", new { Ibrid = "P1517", Status = "Active", LastModify = Today });
        phone.Put("ForageProductCollection", "fieno", new { Product = "FIENO", ProductCode = "FI", Can_Tox = true, Can_Nutri = true, Can_Biogas = false, Status = "Active", LastModify = Today });
        Assert.IsType<MainPage>(phone.Login("mario.rossi@example.it", "Campioni2026"));
        return phone;
    }

    static T In<T>(Device phone) where T : Element => phone.Page.Descendants().OfType<T>().First();

    /// <summary>
    /// FindByName returns object, so dynamic lets one helper call SendClicked on whatever control
    /// the name resolves to; a wrong name only fails at run time.
    /// </summary>
    static void Click(Device phone, Element scope, string name) => phone.Do(() => ((dynamic)scope.FindByName(name)).SendClicked());

    /// <summary>Selects, in the list of the visible page, the first item the test picks.</summary>
    static void Pick<T>(Device phone, Func<T, bool> which) => phone.Do(() =>
    {
        // Only the first CollectionView of the page is used; setting SelectedItem is the selection
        // the page reacts to, and no matching item throws.
        var list = phone.Page.Descendants().OfType<CollectionView>().First();
        list.SelectedItem = list.ItemsSource.Cast<object>().OfType<T>().First(which);
    });

    /// <summary>Taps "+" on the home tab and then the buttons named; returns the form DefaultSamplePage shows.</summary>
    static View NewForm(Device phone, params string[] buttons)
    {
        // Each later button is looked up on the page the previous click left visible.
        Click(phone, In<HomePage>(phone), "btnAddSample");
        foreach (string b in buttons) Click(phone, phone.Page, b);
        // The form is the first child of stackLayoutCast; tests keep this View and go on using it
        // after the visible page changes.
        return (View)phone.Find<StackLayout>("stackLayoutCast").Children[0];
    }

    /// <summary>Picks the sampler's company in ListCompanyPage from the form's search button.</summary>
    static void Company(Device phone, Element form)
    {
        // The form's first ImageButton is taken as the company search button.
        phone.Do(() => form.Descendants().OfType<ImageButton>().First().SendClicked());
        Assert.IsType<ListCompanyPage>(phone.Page);
        Pick<CompanyClass>(phone, c => c.Contact_Code == "C100");
    }

    /// <summary>Clicks the form's list button showing <paramref name="text"/> and picks <paramref name="item"/> in GenericItemsCollection.</summary>
    static void Choose(Device phone, Element form, string text, string item)
    {
        // The button is matched by its current text, which can change: once a product is picked
        // the button shows it, so the forage test reopens the list with "FIENO".
        phone.Do(() => form.Descendants().OfType<Button>().First(b => b.Text == text).SendClicked());
        Pick<GenericModel>(phone, g => g.Name == item);
    }

    /// <summary>
    /// Looks up by x:Name first and falls back to the placeholder, as with "Codice Campione.." on
    /// the forage form.
    /// </summary>
    static Entry Field(Element form, string name) => form.FindByName<Entry>(name) ?? form.Descendants().OfType<Entry>().First(e => e.Placeholder == name);

    /// <summary>The switch in the same grid row as the label <paramref name="label"/>.</summary>
    static Switch Beside(Element form, string label)
    {
        var l = form.Descendants().OfType<Label>().First(x => x.Text == label);
        // The label's parent has to be a Grid, otherwise the cast throws; the switch returned is
        // the one whose row number matches the label's.
        return ((Grid)l.Parent).Children.OfType<Switch>().First(s => Grid.GetRow(s) == Grid.GetRow(l));
    }

    /// <summary>Types the number of samples on DefaultSamplePage and goes on to the draft list.</summary>
    static void Drafts(Device phone, int n)
    {
        // The number typed decides how many drafts the list gets, as the batch test with 3 shows
        // by opening rows 0 to 2.
        phone.Do(() => phone.Find<Entry>("txtNSamples").Text = n.ToString());
        Click(phone, phone.Page, "btnAway");
    }

    /// <summary>
    /// Unlike Device.Rows this has no check that the table exists.
    /// </summary>
    static List<T> Rows<T>(Device phone) where T : new()
    {
        using var db = new SQLiteConnection(Path.Combine(phone.Root, "data", "InternalDB.db3"));
        return db.Table<T>().ToList();
    }

    /// <summary>Taps row <paramref name="index"/> of the list on the visible page.</summary>
    static void TapRow(Device phone, int index, Page page = null) => phone.Do(() =>
        (page ?? phone.Page).Descendants().OfType<CollectionView>().First().ItemViews[index].Descendants().OfType<View>().First(v => v.GestureRecognizers.Count > 0).SendTap());

    /// <summary>
    /// JsonElement.ToString gives a string's raw value and "True" or "False" for booleans, which is
    /// why sent flags are compared with those words.
    /// </summary>
    static string Text(JsonElement doc, string field) => doc.GetProperty(field).ToString();

    [Fact]
    public void SoilFormTakesCompanyAndMapPointAndItsSampleIsSent()
    {
        using var phone = Sampler();
        var form = NewForm(phone, "btnSoil", "btnNormalSoil");
        Company(phone, form);
        Assert.Equal("(C100) AZIENDA VERDI", form.FindByName<Label>("txtCompanyName").Text);
        // btnGetLocation opens MapsPage; the coordinates typed there reach the form after its
        // button is pressed.
        Click(phone, form, "btnGetLocation");
        var map = Assert.IsType<MapsPage>(phone.Page);
        phone.Do(() => { map.FindByName<Entry>("txtLatitude").Text = "45.31"; map.FindByName<Entry>("txtLongitude").Text = "9.50"; map.GetbtnGet.SendClicked(); });
        Choose(phone, form, "Coltura", "MAIS");
        Choose(phone, form, "Ibrido", "P1517");
        phone.Do(() => { Field(form, "txtReference").Text = "s-001"; Field(form, "txtFieldName").Text = "campo nord"; });
        Drafts(phone, 1);
        Assert.IsType<NewSoilListPage>(phone.Page);
        Click(phone, phone.Page, "btnSent");
        var sent = Assert.Single(phone.Documents("SoilCollection"));
        // Reference and field name are typed in lower case and stored upper-cased;
        // Contact_Document holds the company's document id, and coordinates keep the text typed on
        // the map.
        Assert.Equal(("S-001", "CAMPO NORD", "co-verdi", "45.31", "9.50", "MAIS", "P1517"),
            (Text(sent, "Reference"), Text(sent, "Field_Name"), Text(sent, "Contact_Document"), Text(sent, "Latitude"), Text(sent, "Longitude"), Text(sent, "PreviusCrop"), Text(sent, "Ibrid")));
        Assert.Contains("Messaggio | Operazione eseguita correttamente.", StandIn.Shown);
        Assert.IsType<MainPage>(phone.Page);
        // A successful send leaves no soil draft on the phone.
        Assert.Empty(Rows<NormalSoilWRClass>(phone));
        Assert.Empty(phone.Loop.Errors);
    }

    [Fact]
    public void TacFormMakesADraftWithCompanyPointAndCrops()
    {
        using var phone = Sampler();
        var form = NewForm(phone, "btnSoil", "btnTac");
        // This form opens the company list by tapping the frmCompanyName border instead of a
        // search button.
        phone.Do(() => form.FindByName<Border>("frmCompanyName").SendTap());
        Pick<CompanyClass>(phone, c => c.Contact_Code == "C100");
        Click(phone, form, "btnGetLocation");
        phone.Do(() => { phone.Find<Entry>("txtLatitude").Text = "45.2"; phone.Find<Entry>("txtLongitude").Text = "9.6"; ((MapsPage)phone.Page).GetbtnGet.SendClicked(); });
        Choose(phone, form, "Coltura", "MAIS");
        Choose(phone, form, "Interramento", "Immediato");
        // Index 2 of pckFutureCrop is stored as "Mais trinciato", as the assertion below expects.
        phone.Do(() => { Field(form, "txtReference").Text = "t-1"; Field(form, "txtFieldName").Text = "sud"; Field(form, "txtYieldExpected").Text = "14"; form.FindByName<Picker>("pckFutureCrop").SelectedIndex = 2; });
        Drafts(phone, 1);
        var draft = Assert.Single(Rows<TACWRClass>(phone));
        Assert.Equal(("T-1", "SUD", "C100", "co-verdi", "45.2", "9.6", "MAIS", "Immediato", "Mais trinciato", "14"),
            (draft.Reference, draft.Field_Name, draft.Contact_Code, draft.Contact_Document, draft.Latitude, draft.Longitude, draft.PreviusCrop, draft.Org_Fert_Landfill, draft.FutureCrop, draft.YieldExpected));
        Assert.Empty(phone.Loop.Errors);
    }

    [Fact]
    public void ForageFormShowsTheProductsAnalysesAndMakesADraft()
    {
        // A second product with the opposite analysis flags lets the test switch products and
        // watch the switches change.
        using var phone = Sampler(p => p.Put("ForageProductCollection", "mais", new { Product = "MAIS", ProductCode = "MA", Can_Tox = false, Can_Nutri = true, Can_Biogas = true, Status = "Active", LastModify = Today }));
        var form = NewForm(phone, "btnForage", "btnForageMonitoring");
        Company(phone, form);
        Choose(phone, form, "Prodotto", "FIENO");
        // FIENO has Can_Biogas false and Can_Tox and Can_Nutri true, so the biogas switch is
        // hidden while the nutrition and DON switches show.
        Assert.Equal((false, true, true), (Beside(form, "RESA BIOGAS").IsVisible, Beside(form, "CHIMICO NUTRIZIONALE").IsVisible, Beside(form, "DON").IsVisible));
        phone.Do(() => { Field(form, "Codice Campione..").Text = "f-1"; Beside(form, "DON").IsToggled = true; Beside(form, "CHIMICO NUTRIZIONALE").IsToggled = true; });
        // The product button now reads FIENO; picking MAIS (Can_Tox false, Can_Biogas true) shows
        // biogas and hides the block two levels above the DON switch.
        Choose(phone, form, "FIENO", "MAIS");
        Assert.Equal((true, false), (Beside(form, "RESA BIOGAS").IsVisible, ((View)Beside(form, "DON").Parent.Parent).IsVisible));
        Drafts(phone, 1);
        var draft = Assert.Single(Rows<ForageWRClass>(phone));
        // IfDon ends false although DON was toggled under FIENO, while IfNutri stays true: moving
        // to a product without toxins clears the toxin choice.
        Assert.Equal(("F-1", "MAIS", "C100", false, true), (draft.Reference, draft.Product, draft.Contact_Code, draft.IfDon, draft.IfNutri));
        Assert.Empty(phone.Loop.Errors);
    }

    [Fact]
    public void WasteFormMakesADraftWithCompanyAndProduct()
    {
        using var phone = Sampler();
        var form = NewForm(phone, "btnWaste");
        Company(phone, form);
        Choose(phone, form, "Prodotto", "Letame");
        phone.Do(() => { Field(form, "txtReference").Text = "w-1"; form.FindByName<Editor>("lblNote").Text = "cumulo"; });
        Drafts(phone, 1);
        var draft = Assert.Single(Rows<WasteOrganicWRClass>(phone));
        // A fresh draft has IsInWaitingRoom false and keeps the company name beside its code.
        Assert.Equal(("W-1", "Letame", "C100", "AZIENDA VERDI", "cumulo", false), (draft.Reference, draft.Product_Name, draft.Contact_Code, draft.Contact_Name, draft.Notes, draft.IsInWaitingRoom));
        Assert.Empty(phone.Loop.Errors);
    }

    [Fact]
    public void BatchOfWasteDraftsCompletedOneByOneIsSent()
    {
        using var phone = Sampler();
        var form = NewForm(phone, "btnWaste");
        Company(phone, form);
        Choose(phone, form, "Prodotto", "Pollina");
        // Three drafts share the company and product; only the reference is then filled row by
        // row.
        Drafts(phone, 3);
        for (int i = 0; i < 3; i++)
        {
            // Each pass opens row i in GlobalFormPage, sets reference w-(i+1) and saves, which
            // brings back the list for the next TapRow.
            TapRow(phone, i);
            var page = Assert.IsType<GlobalFormPage>(phone.Page);
            phone.Do(() => Field(In<WasteOrganicPage>(phone), "txtReference").Text = "w-" + (i + 1));
            Click(phone, page, "btnSave");
        }
        // The third draft, W-3, is opened and deleted, leaving two rows to send.
        TapRow(phone, 2);
        Click(phone, phone.Page, "btnDelete");
        var rows = phone.Page.Descendants().OfType<CollectionView>().First().ItemViews;
        // The fourth label of each row shows the reference, and the last one shows code and
        // company name joined by a dash.
        Assert.Equal(["W-1", "W-2"], rows.Select(r => r.Descendants().OfType<Label>().ElementAt(3).Text));
        Assert.Equal("C100-AZIENDA VERDI", rows[0].Descendants().OfType<Label>().Last().Text);
        Click(phone, phone.Page, "btnSent");
        // Sorted because store file order is not fixed; both documents keep the product chosen
        // once on the shared form.
        Assert.Equal(["W-1", "W-2"], phone.Documents("WasteOrganicCollection").Select(d => Text(d, "Reference")).Order());
        Assert.All(phone.Documents("WasteOrganicCollection"), d => Assert.Equal("Pollina", Text(d, "Product_Name")));
        Assert.Contains("Messaggio | Operazione eseguita correttamente.", StandIn.Shown);
        Assert.IsType<MainPage>(phone.Page);
        Assert.Empty(Rows<WasteOrganicWRClass>(phone));
        Assert.Empty(phone.Loop.Errors);
    }

    [Fact]
    public void ForageSampleParkedInTheWaitingRoomKeepsItsToxinsAndIsSentFromThere()
    {
        using var phone = Sampler();
        var form = NewForm(phone, "btnForage", "btnForageMonitoring");
        Company(phone, form);
        Choose(phone, form, "Prodotto", "FIENO");
        phone.Do(() => { Field(form, "Codice Campione..").Text = "f-7"; Beside(form, "DON").IsToggled = true; });
        Drafts(phone, 1);
        // Opens the only draft and parks it in the waiting room from GlobalFormPage.
        TapRow(phone, 0);
        Click(phone, phone.Page, "btnWaitingRoom");
        Assert.Contains("Messaggio | Campione spedito in sala d'attesa.", StandIn.Shown);
        var room = WaitingTab(phone);
        // The row is tapped on the tab page itself, since the visible page is MainPage.
        TapRow(phone, 0, room);
        var page = Assert.IsType<GlobalFormPage>(phone.Page);
        var opened = In<MonitoringForagePage>(phone);
        // The toxin switches come back from the waiting room as they were set: DON on, fumonisins
        // off.
        Assert.Equal((true, false), (Beside(opened, "DON").IsToggled, Beside(opened, "FUMONISINE").IsToggled));
        Click(phone, page, "btnSent");
        var sent = Assert.Single(phone.Documents("ForageMonitoringCollection"));
        Assert.Equal(("F-7", "FIENO", "True", "False"), (Text(sent, "Reference"), Text(sent, "Product"), Text(sent, "IfDon"), Text(sent, "IfFumo")));
        Assert.Contains("Success | Campione spedito.", StandIn.Shown);
        // Sending from the waiting room keeps its cloud document but marks it Delete.
        Assert.Equal("Delete", Text(Assert.Single(phone.Documents("WaitingForageMonitoringCollection")), "Status"));
        // The phone's waiting-room list is empty and the tab's counter reads 0.
        Assert.Equal(("", "0"), (Listed(phone), room.FindByName<Label>("lblCountSamples").Text));
        Assert.Empty(phone.Loop.Errors);
    }

    /// <summary>A new waste form with the company, the product Letame and <paramref name="reference"/>, copied into <paramref name="n"/> drafts.</summary>
    static void WasteDrafts(Device phone, string reference, int n)
    {
        var form = NewForm(phone, "btnWaste");
        Company(phone, form);
        Choose(phone, form, "Prodotto", "Letame");
        phone.Do(() => Field(form, "txtReference").Text = reference);
        Drafts(phone, n);
    }

    static WaitingRoomPage WaitingTab(Device phone)
    {
        var main = Assert.IsType<MainPage>(phone.Page);
        var tab = main.Children.OfType<WaitingRoomPage>().First();
        // Switches MainPage to the waiting-room tab through the loop, as a user tap would, and
        // returns the tab for its labels and list.
        phone.Do(() => main.CurrentPage = tab);
        return tab;
    }

    /// <summary>
    /// First label of each group header, joined by ";": one waste sample gives "Refluo", and
    /// grouped by company it gives "(C100) AZIENDA VERDI".
    /// </summary>
    static string Groups(Page page) => string.Join(";", page.Descendants().OfType<CollectionView>().First().GroupHeaderViews.Select(v => v.Descendants().OfType<Label>().First().Text));

    [Fact]
    public void WaitingRoomListsSearchesGroupsAndDeletesASample()
    {
        using var phone = Sampler();
        WasteDrafts(phone, "w-9", 1);
        // btnWaiting on the draft list parks the draft; its cloud copy is in
        // WaitingWasteOrganicCollection right after.
        Click(phone, phone.Page, "btnWaiting");
        Assert.Equal("W-9", Text(Assert.Single(phone.Documents("WaitingWasteOrganicCollection")), "Reference"));
        var room = WaitingTab(phone);
        Assert.Equal(("1", "Refluo"), (room.FindByName<Label>("lblCountSamples").Text, Groups(room)));
        // "zz" matches nothing, so the counter drops to 0; "w-" then matches W-9 despite the case,
        // and the count is back to 1.
        phone.Do(() => room.FindByName<SearchBar>("txtSearchbar").Text = "zz");
        Assert.Equal("0", room.FindByName<Label>("lblCountSamples").Text);
        phone.Do(() => room.FindByName<SearchBar>("txtSearchbar").Text = "w-");
        Click(phone, room, "btnFilter");
        // Choosing the company radio button and applying returns to MainPage with the list grouped
        // by company.
        phone.Do(() => phone.Find<RadioButton>("rdbCompany").IsChecked = true);
        Click(phone, phone.Page, "btnApply");
        Assert.IsType<MainPage>(phone.Page);
        Assert.Equal(("1", "(C100) AZIENDA VERDI"), (room.FindByName<Label>("lblCountSamples").Text, Groups(room)));
        // The first swipe action deletes the sample: the counter reads 0 and the cloud document
        // stays, marked Delete.
        phone.Do(() => room.Descendants().OfType<SwipeItem>().First().SendInvoked());
        Assert.Equal("0", room.FindByName<Label>("lblCountSamples").Text);
        Assert.Equal("Delete", Text(Assert.Single(phone.Documents("WaitingWasteOrganicCollection")), "Status"));
        Assert.Empty(phone.Loop.Errors);
    }

    [Fact]
    public void KmlFileImportMakesOneSoilDraftPerPoint()
    {
        using var phone = Sampler();
        StandIn.PickedFile = Path.Combine(phone.Root, "campi.kml");
        // KML writes coordinates as longitude,latitude,altitude, so the NORD point is latitude
        // 45.32, longitude 9.51.
        File.WriteAllText(StandIn.PickedFile, """
            <kml xmlns="http://www.opengis.net/kml/2.2"><Document>
            <Placemark><name>NORD</name><Point><coordinates>9.51,45.32,0</coordinates></Point></Placemark>
            <Placemark><name>SUD</name><Point><coordinates>9.52,45.30,0</coordinates></Point></Placemark>
            </Document></kml>
            """);
        Click(phone, In<HomePage>(phone), "btnAddSample");
        Click(phone, phone.Page, "btnSoil");
        Click(phone, phone.Page, "btnImportFromFile");
        // ReadKMLFile counts two placemarks; the two btnProceed clicks then pass through
        // SelectedSample to one shared soil form.
        Assert.Equal("2", Assert.IsType<ReadKMLFile>(phone.Page).FindByName<Label>("lblSamples").Text);
        Click(phone, phone.Page, "btnProceed");
        Assert.IsType<SelectedSample>(phone.Page);
        Click(phone, phone.Page, "btnProceed");
        var form = In<NormailSoilFormPage>(phone);
        Company(phone, form);
        Choose(phone, form, "Coltura", "MAIS");
        // Company and crop set once on the form reach every draft.
        Click(phone, phone.Page, "btnProceed");
        Assert.IsType<NewSoilListPage>(phone.Page);
        Assert.Equal(["NORD 45.32 9.51 C100 MAIS", "SUD 45.3 9.52 C100 MAIS"],
            Rows<NormalSoilWRClass>(phone).Select(r => $"{r.Field_Name} {r.Latitude} {r.Longitude} {r.Contact_Code} {r.PreviusCrop}").Order());
        Assert.Empty(phone.Loop.Errors);
    }

    /// <summary>
    /// A waiting-room waste document whose LastModify is compared at sync and whose Samples_Date is
    /// its date part; id fills ID_SamplePlusSampler.
    /// </summary>
    static object WaitingWaste(string reference, DateTime lastModify, string status, string id = "1_c-rossi_abcdefgh") => new { Id = 1, Sampler_Code = "R01", Sampler_Document = "c-rossi", Contact_Document = "co-verdi", Contact_Code = "C100", Contact_Name = "AZIENDA VERDI", Reference = reference, Product_Name = "Letame", Samples_Date = lastModify.Date, IsInWaitingRoom = true, ID_SamplePlusSampler = id, LastModify = lastModify, Status = status };

    /// <summary>
    /// One "Reference Status" entry per waiting-room row on the phone, comma-joined; "" when there
    /// are none.
    /// </summary>
    static string Listed(Device phone) => string.Join(",", Rows<WaitingRoomClass>(phone).Select(r => r.Reference + " " + r.Status));

    /// <summary>InizializeWaitingRoom at the next start: the newer side wins, in the sample and in the waiting-room list; a newer deletion in the cloud removes it from the phone.</summary>
    [Theory]
    [InlineData(60, "Active", "W-NEW Active", "W-NEW")]
    [InlineData(60, "Delete", "", "W-NEW")]
    [InlineData(-60, "Active", "W-5 Active", "W-5")]
    public void WaitingRoomSyncKeepsTheNewerSide(int cloudMinutesLater, string cloudStatus, string onPhone, string inCloud)
    {
        // A day back, so the phone copy and a cloud copy 60 minutes either side of it all lie in
        // the past.
        var t0 = DateTime.UtcNow.AddDays(-1);
        // Seeded before login, so the first start already lists W-5 on the phone.
        using var phone = Sampler(p => p.Put("WaitingWasteOrganicCollection", "ww-1", WaitingWaste("W-5", t0, "Active")));
        Assert.Equal("W-5 Active", Listed(phone));
        // Overwrites the same cloud document before the second start. Cases: 60 minutes later and
        // Active gives W-NEW on both sides; later and Delete drops the row and draft from the
        // phone while the cloud keeps W-NEW; 60 minutes earlier keeps W-5 and writes it over the
        // cloud copy.
        phone.Put("WaitingWasteOrganicCollection", "ww-1", WaitingWaste("W-NEW", t0.AddMinutes(cloudMinutesLater), cloudStatus));
        Assert.IsType<MainPage>(phone.Start());
        Assert.Equal(onPhone, Listed(phone));
        // The waste draft follows the list: its reference is the first word of onPhone, or absent
        // when that is empty.
        Assert.Equal(onPhone.Split(' ')[0], Rows<WasteOrganicWRClass>(phone).SingleOrDefault()?.Reference ?? "");
        Assert.Equal(inCloud, Text(Assert.Single(phone.Documents("WaitingWasteOrganicCollection")), "Reference"));
        Assert.Empty(phone.Loop.Errors);
    }

    /// <summary>Two samples whose ids contain one another are two samples, not a duplicate to delete.</summary>
    [Fact]
    public void WaitingRoomSyncKeepsSamplesWhoseIdsContainOneAnother()
    {
        var t0 = DateTime.UtcNow.AddDays(-1);
        // The first id contains the default id of WaitingWaste as a substring; both samples must
        // survive on the phone and in the cloud.
        using var phone = Sampler(p => { p.Put("WaitingWasteOrganicCollection", "ww-1", WaitingWaste("W-11", t0, "Active", "11_c-rossi_abcdefgh")); p.Put("WaitingWasteOrganicCollection", "ww-2", WaitingWaste("W-1", t0, "Active")); });
        Assert.Equal(["W-1", "W-11"], Rows<WasteOrganicWRClass>(phone).Select(r => r.Reference).Order());
        Assert.Equal(2, phone.Documents("WaitingWasteOrganicCollection").Count);
    }

    /// <summary>A stale duplicate of a waiting-room row is dropped at the next start; the sample stays and the newest row takes the newer cloud copy.</summary>
    [Fact]
    public void WaitingRoomSyncDropsAStaleDuplicateRowAndKeepsTheSample()
    {
        var t0 = DateTime.UtcNow.AddDays(-1);
        using var phone = Sampler(p => p.Put("WaitingWasteOrganicCollection", "ww-1", WaitingWaste("W-5", t0, "Active")));
        var row = Assert.Single(Rows<WaitingRoomClass>(phone));
        row.LastModify = t0.AddMinutes(1);
        // Inserts the read row again with LastModify one minute later, giving the phone two rows
        // for one sample.
        using (var db = new SQLiteConnection(Path.Combine(phone.Root, "data", "InternalDB.db3"))) db.Insert(row);
        // The cloud copy is then made newer than both rows.
        phone.Put("WaitingWasteOrganicCollection", "ww-1", WaitingWaste("W-NEW", t0.AddMinutes(60), "Active"));
        Assert.IsType<MainPage>(phone.Start());
        // After the start one row is left, and it carries the cloud's W-NEW.
        Assert.Equal("W-NEW Active", Listed(phone));
        Assert.Equal("W-NEW", Assert.Single(Rows<WasteOrganicWRClass>(phone)).Reference);
    }

    [Fact]
    public void SampleDeletedFromTheWaitingRoomOfflineStaysDeletedAfterTheNextStarts()
    {
        using var phone = Sampler(p => p.Put("WaitingWasteOrganicCollection", "ww-1", WaitingWaste("W-5", DateTime.UtcNow.AddDays(-1), "Active")));
        var room = WaitingTab(phone);
        // Offline, the swipe delete only marks the phone row Delete.
        StandIn.Offline = true;
        phone.Do(() => room.Descendants().OfType<SwipeItem>().First().SendInvoked());
        Assert.Equal("W-5 Delete", Listed(phone));
        StandIn.Offline = false;
        // Two starts online: after both the row is gone from the phone and the cloud copy reads
        // Delete, so it is not brought back.
        for (int i = 0; i < 2; i++) Assert.IsType<MainPage>(phone.Start());
        Assert.Equal("", Listed(phone));
        Assert.Equal("Delete", Text(Assert.Single(phone.Documents("WaitingWasteOrganicCollection")), "Status"));
        Assert.Empty(phone.Loop.Errors);
    }

    /// <summary>DBOperation.SetDataDB refuses a reference already in any of the four final collections; the list refuses the same reference twice in one batch.</summary>
    [Theory]
    [InlineData("SoilCollection", 1, "Error | Campioni già presenti: W-1;.")]
    [InlineData("TACCollection", 1, "Error | Campioni già presenti: W-1;.")]
    [InlineData("ForageMonitoringCollection", 1, "Error | Campioni già presenti: W-1;.")]
    [InlineData("WasteOrganicCollection", 1, "Error | Campioni già presenti: W-1;.")]
    [InlineData(null, 2, "Messaggio | Sono presenti più campioni con lo stesso codice.")]
    public void ReferenceAlreadySentOrTwiceInTheBatchIsNotSent(string sentIn, int drafts, string shown)
    {
        // A document with only Reference W-1 in one final collection is enough to block the send;
        // the null case seeds nothing and uses two drafts with the same reference instead.
        using var phone = Sampler(p => { if (sentIn != null) p.Put(sentIn, "old", new { Reference = "W-1" }); });
        WasteDrafts(phone, "w-1", drafts);
        Click(phone, phone.Page, "btnSent");
        Assert.Contains(shown, StandIn.Shown);
        // Only the pre-seeded document can be in WasteOrganicCollection; nothing new is written,
        // and every draft stays on the phone.
        Assert.Equal(sentIn == "WasteOrganicCollection" ? 1 : 0, phone.Documents("WasteOrganicCollection").Count);
        Assert.Equal(drafts, Rows<WasteOrganicWRClass>(phone).Count);
        Assert.Empty(phone.Loop.Errors);
    }

    /// <summary>CheckIfSampleIsReadyToSent, seen from GlobalFormPage: an empty draft of each type names its missing fields and is not sent.</summary>
    [Theory]
    [InlineData("btnSoil,btnNormalSoil", "REFERENCE;CONTACT_CODE;NOME CAMPO;LATITUDINE;LONGITUDINE;COLTURA;")]
    [InlineData("btnSoil,btnTac", "REFERENCE;CONTACT_CODE;NOME CAMPO;LATITUDINE;LONGITUDINE;COLTURA PRECEDENTE;COLTURA DESTINAZIONE RESA;")]
    [InlineData("btnForage,btnForageMonitoring", "REFERENCE;CONTACT_CODE;PRODOTTO;")]
    [InlineData("btnWaste", "REFERENCE;CONTACT_CODE;PRODOTTO;DATA CAMPIONAMENTO(maggiore di oggi);")]
    public void EmptyDraftNamesItsMissingFields(string buttons, string missing)
    {
        using var phone = Sampler();
        var form = NewForm(phone, buttons.Split(','));
        // The waste date is moved to tomorrow so the date check fails as well.
        if (form is WasteOrganicPage) phone.Do(() => form.FindByName<DatePicker>("dtpSampleDate").Date = DateTime.Today.AddDays(1));
        Drafts(phone, 1);
        TapRow(phone, 0);
        Click(phone, phone.Page, "btnSent");
        // Each missing field name is followed by ";".
        Assert.Contains("Messaggio | Prima di proseguire, completare correttamente i seguenti campi: " + missing, StandIn.Shown);
        Assert.IsType<GlobalFormPage>(phone.Page);
        // No final collection receives anything.
        Assert.Empty(new[] { "SoilCollection", "TACCollection", "ForageMonitoringCollection", "WasteOrganicCollection" }.SelectMany(phone.Documents));
        Assert.Empty(phone.Loop.Errors);
    }

    /// <summary>Sending offline offers the waiting room; accepted, the drafts wait there and reach the cloud at the next start online.</summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SendingOfflineOffersTheWaitingRoom(bool accept)
    {
        using var phone = Sampler();
        WasteDrafts(phone, "w-3", 1);
        StandIn.Offline = true;
        // Alerts without a cancel button answer true; the one with a cancel button, the offline
        // question, answers with accept.
        StandIn.AlertResponder = (title, message, ok, cancel) => cancel == null || accept;
        Click(phone, phone.Page, "btnSent");
        Assert.Contains("Offline | Connessione con il database assente. Vuoi spostare le schede in sala d'attesa?", StandIn.Shown);
        // Accepted, the draft becomes an Active waiting-room row; declined, the app stays on the
        // waste draft list.
        Assert.Equal(accept ? "W-3 Active" : "", Listed(phone));
        Assert.Equal(!accept, phone.Page is ZentaRa.AppPages.DefaultView.NewSamplesPages.NewWasteOrganicPages.NewWasteOrganicListPage);
        StandIn.Offline = false;
        Assert.IsType<MainPage>(phone.Start());
        // At the next online start the accepted draft reaches WaitingWasteOrganicCollection;
        // neither case writes to WasteOrganicCollection.
        Assert.Equal(accept ? 1 : 0, phone.Documents("WaitingWasteOrganicCollection").Count);
        Assert.Empty(phone.Documents("WasteOrganicCollection"));
        Assert.Empty(phone.Loop.Errors);
    }
}
