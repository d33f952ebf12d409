/*
 * Turns a filter string into sample-type radio buttons and sent-date pickers, and builds a new
 * string from them when the filter button is pressed. The string holds a sample type, a start date
 * and an end date, joined by Separetor, with each date written as dd-MM-yyyy. A new filter is
 * returned by storing it in the checkbox's ClassId and checking the box, which callers can reach
 * through CheckBoxFilter. Errors in either direction are logged through ErrorClass and do not
 * reach the caller.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.DBConn;
using System.Globalization;

namespace ZentaRa.AppPages.DefaultView.FilterPages
{
    public partial class AdminExportFilterPage : ContentPage
    {
        public AdminExportFilterPage(string filter)
        {
            InitializeComponent();
            // SetDatas runs after InitializeComponent because it writes to the radio buttons and
            // pickers that InitializeComponent creates.
            SetDatas(filter);
        }

        /// <summary>
        /// Callers read the result from this checkbox: ClassId holds the filter string once
        /// IsChecked turns true.
        /// </summary>
        public CheckBox CheckBoxFilter
        {
            get { return ckbFilter; }
        }

        private void SetDatas(string filter)
        {
            try
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    DefaultDefinitionClass definitionClass = new DefaultDefinitionClass();
                    DBDefinition dbDefinitionClass = new DBDefinition();

                    // At least three parts are expected; a shorter string throws on the date
                    // indexes and is logged, leaving earlier controls already set.
                    string[] filterList = filter.Split(definitionClass.Separetor);

                    string sampleType = filterList[0];

                    // The guards compare against DBDefinition properties, since they are not
                    // constants; an unknown type leaves every radio button as the XAML set it.
                    switch (sampleType)
                    {
                        case var collectionSoil when collectionSoil == dbDefinitionClass.SoilCollection:
                            rdbSoil.IsChecked = true;
                            break;

                        case var collectionTAC when collectionTAC == dbDefinitionClass.TACCollection:
                            rdbTAC.IsChecked = true;
                            break;

                        case var collectionForage when collectionForage == dbDefinitionClass.ForageMonitoringCollection:
                            rdbForage.IsChecked = true;
                            break;

                        case var collectionWasteOrganic when collectionWasteOrganic == dbDefinitionClass.WasteOrganicCollection:
                            rdbWasteOrganic.IsChecked = true;
                            break;
                    }

                    // Parsing uses the same dd-MM-yyyy pattern and invariant culture that GetDatas
                    // writes, so a string this page built round-trips.
                    pckDateSentFrom.Date = DateTime.ParseExact(filterList[1], "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    pckDateSentTo.Date = DateTime.ParseExact(filterList[2], "dd-MM-yyyy", CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                ErrorClass errClass = new ErrorClass();
                errClass.PublicErrorInDB(ex.ToString());
            }
        }

        /// <summary>
        /// Button event for filter
        /// </summary>
        private async void btnFilter_Clicked(object sender, EventArgs e)
        {
            string filter = await GetDatas();
            // Rejected dates give "" and an exception gives null, so in both cases the checkbox is
            // left alone.
            if (!string.IsNullOrEmpty(filter))
            {
                // ClassId is filled before IsChecked, so a handler reacting to the check already
                // sees the new filter.
                ckbFilter.ClassId = filter;
                ckbFilter.IsChecked = true;
            }
        }

        /// <summary>
        /// Create filter
        /// </summary>
        private async Task<string> GetDatas()
        {
            try
            {
                // Filter string sampletype,startdate,enddate
                string filter = "";

                bool goAhead = true;

                // Datacontrol
                if (pckDateSentTo.Date < pckDateSentFrom.Date)
                {
                    await DisplayAlert("Messaggio", "Errore nell'inserimento delle date.", "Ok");
                    goAhead = false;
                }

                if (goAhead)
                {
                    DefaultDefinitionClass definitionClass = new DefaultDefinitionClass();
                    DBDefinition dbDefinitionClass = new DBDefinition();

                    // With no radio button checked the type stays empty, so the filter begins with
                    // the separator.
                    string sampleType = "";

                    if (rdbSoil.IsChecked)
                    {
                        sampleType = dbDefinitionClass.SoilCollection;
                    }
                    else if (rdbTAC.IsChecked)
                    {
                        sampleType = dbDefinitionClass.TACCollection;
                    }
                    else if (rdbForage.IsChecked)
                    {
                        sampleType = dbDefinitionClass.ForageMonitoringCollection;
                    }
                    else if (rdbWasteOrganic.IsChecked)
                    {
                        sampleType = dbDefinitionClass.WasteOrganicCollection;
                    }

                    // Parts are written in the order SetDatas reads them: type at index 0, start
                    // at 1, end at 2.
                    filter = sampleType + definitionClass.Separetor + pckDateSentFrom.Date.ToString("dd-MM-yyyy") + definitionClass.Separetor +
                        pckDateSentTo.Date.ToString("dd-MM-yyyy");
                }

                return filter;
            }
            catch (Exception ex)
            {
                ErrorClass errClass = new ErrorClass();
                errClass.PublicErrorInDB(ex.ToString());
                return null;
            }
        }
    }
}
