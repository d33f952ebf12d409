/*
 * Sets up a batch of new samples of one kind, chosen by a type string that is matched against the
 * DefaultDefinitionClass values for soil, TAC, forage monitoring or organic waste. On load it
 * shows the matching form and counts the stored rows of that kind whose IsInWaitingRoom is false.
 * If there are any, it offers to open the matching list page. When the button is pressed and the
 * entered count is between 1 and 100, it removes those unflagged rows, inserts one row per sample
 * built from the form, and then opens the list page. The type field set during loading decides
 * which branch each switch takes.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView.NewSamplesPages.NewForagePages;
using ZentaRa.AppPages.DefaultView.NewSamplesPages.NewSoilPages;
using ZentaRa.AppPages.DefaultView.NewSamplesPages.NewWasteOrganicPages;
using ZentaRa.AppPages.Forms.FormsPages;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using SQLite;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.DefaultView.NewSamplesPages;

public partial class DefaultSamplePage : ContentPage
{
    /// <summary>
    /// Each form view is created once per page with fixed arguments. Only the one that matches the
    /// type is added to the layout, and btnAway_Clicked reads from that same instance, so the form
    /// the user filled in is the one copied into the database.
    /// </summary>
    readonly NormailSoilFormPage normailSoilFormPage = new(null, true, null, false);
    readonly TACFormPage tacFormPage = new(null, true, null);
    readonly MonitoringForagePage monitoringForagePage = new(null, true, null);
    readonly WasteOrganicPage wasteOrganicPage = new(null, true);

    /// <summary>
    /// If the string matches none of the cases, no form is shown, count stays 0, and the button
    /// leaves page null, so nothing is opened.
    /// </summary>
    private string type = "";
    public DefaultSamplePage(string ty)
    {
        InitializeComponent();
        // LoadComponents is async void, so the constructor returns before the database check ends.
        // The form stays hidden until the end of that method.
        LoadComponents(ty);
    }
    private async void LoadComponents(string ty)
    {
        type = ty;
        stackLayoutCast.IsVisible = false;
        stackLayoutCast.Children.Clear();

        SQLiteDBClass dbClass = new();
        SQLiteAsyncConnection db = dbClass.QueryConfigWaitingRoom();
        DefaultDefinitionClass ddClass = new();
        DevelopmentClass developmentClass = new();
        await Task.Run(() =>
        {
            developmentClass.RegTask(100);
        });

        int count = 0;
        Page page = null;
        try
        {
            switch (type)
            {
                case var st when st == ddClass.Soil:
                    stackLayoutCast.Children.Add(normailSoilFormPage);
                    // Counts rows not yet flagged as in the waiting room, which are the unfinished
                    // samples of this kind left from an earlier batch.
                    count = await db.Table<NormalSoilWRClass>().Where(c => c.IsInWaitingRoom == false).CountAsync();
                    page = new NewSoilListPage(ddClass.Soil);
                    break;
                case var st when st == ddClass.TAC:
                    stackLayoutCast.Children.Add(tacFormPage);
                    count = await db.Table<TACWRClass>().Where(c => c.IsInWaitingRoom == false).CountAsync();
                    page = new NewSoilListPage(ddClass.TAC);
                    break;
                case var st when st == ddClass.ForageMonitoring:
                    stackLayoutCast.Children.Add(monitoringForagePage);
                    count = await db.Table<ForageWRClass>().Where(c => c.IsInWaitingRoom == false).CountAsync();
                    page = new NewForageListPage();
                    break;
                case var st when st == ddClass.WasteOrganic:
                    stackLayoutCast.Children.Add(wasteOrganicPage);
                    count = await db.Table<WasteOrganicWRClass>().Where(c => c.IsInWaitingRoom == false).CountAsync();
                    page = new NewWasteOrganicListPage();
                    break;
            }
        }
        catch (Exception er)
        {
            ErrorClass erClass = new();
            erClass.PublicErrorInDB(er.ToString());
        }

        if (count > 0)
        {
            MessageBoxClass boxClass = new MessageBoxClass();
            string[] mess = boxClass.SamplesNotFinished();
            // With four strings, DisplayAlert returns true only for the accept button (mess[2]).
            // On cancel the user stays here and can start a new batch.
            if (await DisplayAlert(mess[0], mess[1], mess[2], mess[3]))
            {
                await Navigation.PushAsync(page);
            }
        }

        // The form becomes visible only after any prompt has been answered. Focus goes to the
        // sample count entry.
        stackLayoutCast.IsVisible = true;
        txtNSamples.Focus();
    }
    private async void btnAway_Clicked(object sender, EventArgs e)
    {
        MessageBoxClass boxClass = new();

        if (int.TryParse(txtNSamples.Text, out int res))
        {
            // The valid range is 1 to 100 inclusive. For example, "0" or "101" gets the MaxSamples
            // alert, while text that is not a number, or empty text, gets the NoSamples alert.
            if (res > 0 && res < 101)
            {
                DefaultDefinitionClass ddClass = new();
                SQLiteDBClass dbClass = new();
                SQLiteAsyncConnection db = dbClass.QueryConfigWaitingRoom();
                Page page = null;
                try
                {
                    switch (type)
                    {
                        case var st when st == ddClass.Soil:
                            // Every row of this kind that is not flagged as in the waiting room is
                            // removed first, so the new batch replaces the previous unfinished
                            // one. Flagged rows are kept.
                            foreach (NormalSoilWRClass soilWRClass in await db.Table<NormalSoilWRClass>().ToListAsync())
                            {
                                if (soilWRClass.IsInWaitingRoom == false)
                                {
                                    dbClass.DeleteData(db, soilWRClass);
                                }
                            }
                            for (int i = 0; i < res; i++)
                            {
                                // GetFormData is called again on each pass, so every inserted row
                                // is a separate object built from the current form. NumberInList
                                // runs from 1 to res; for example, res = 3 gives rows numbered 1,
                                // 2 and 3.
                                NormalSoilWRClass soilForDB = await normailSoilFormPage.GetFormData();
                                soilForDB.NumberInList = i + 1;
                                dbClass.InsertData(db, soilForDB);
                            }
                            // page is assigned only after every insert for this case has run, so a
                            // failure partway through leaves it null.
                            page = new NewSoilListPage(ddClass.Soil);
                            break;
                        case var st when st == ddClass.TAC:
                            foreach (TACWRClass tACWRClass in await db.Table<TACWRClass>().ToListAsync())
                            {
                                if (tACWRClass.IsInWaitingRoom == false)
                                {
                                    dbClass.DeleteData(db, tACWRClass);
                                }
                            }

                            for (int i = 0; i < res; i++)
                            {
                                TACWRClass tACForDB = await tacFormPage.GetFormData();
                                tACForDB.NumberInList = i + 1;
                                dbClass.InsertData(db, tACForDB);
                            }
                            page = new NewSoilListPage(ddClass.TAC);
                            break;
                        case var st when st == ddClass.ForageMonitoring:
                            foreach (ForageWRClass forageWRClass in await db.Table<ForageWRClass>().ToListAsync())
                            {
                                if (forageWRClass.IsInWaitingRoom == false)
                                {
                                    dbClass.DeleteData(db, forageWRClass);
                                }
                            }

                            for (int i = 0; i < res; i++)
                            {
                                ForageWRClass forageForDB = await monitoringForagePage.GetFormData();
                                forageForDB.NumberInList = i + 1;
                                dbClass.InsertData(db, forageForDB);
                            }
                            page = new NewForageListPage();
                            break;
                        case var st when st == ddClass.WasteOrganic:
                            foreach (WasteOrganicWRClass wasteOrganicWRClass in await db.Table<WasteOrganicWRClass>().ToListAsync())
                            {
                                if (wasteOrganicWRClass.IsInWaitingRoom == false)
                                {
                                    dbClass.DeleteData(db, wasteOrganicWRClass);
                                }
                            }

                            for (int i = 0; i < res; i++)
                            {
                                WasteOrganicWRClass wasteOrganicForDB = await wasteOrganicPage.GetFormData();
                                wasteOrganicForDB.NumberInList = i + 1;
                                dbClass.InsertData(db, wasteOrganicForDB);
                            }
                            page = new NewWasteOrganicListPage();
                            break;
                    }
                }
                catch (Exception er)
                {
                    ErrorClass erClass = new();
                    erClass.PublicErrorInDB(er.ToString());
                }
                // Navigation happens only when one case matched and finished without an exception.
                if (page != null)
                {
                    await Navigation.PushAsync(page);
                }
            }
            else
            {
                // The three-string alert has only a cancel button, and afterwards the user stays
                // on this page to correct the number.
                string[] mess = boxClass.MaxSamples();
                await DisplayAlert(mess[0], mess[1], mess[2]);
            }
        }
        else
        {
            string[] mess = boxClass.NoSamples();
            await DisplayAlert(mess[0], mess[1], mess[2]);
        }
    }
}
