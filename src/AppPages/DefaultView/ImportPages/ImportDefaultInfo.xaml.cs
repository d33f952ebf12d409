/*
 * Shows one empty soil-sample form dated today inside stackLayoutCast for a delimited string of
 * imported samples. On Proceed it passes the form, the sample count and that string to
 * DevelopmentClass.SetListNormalSoil, and opens the soil list page only when that call returns
 * true.
 */
using CommunityToolkit.Maui.Core.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System.ComponentModel.Design;


namespace ZentaRa.AppPages.DefaultView.ImportPages;

public partial class ImportDefaultInfo : ContentPage
{
    string samples = string.Empty;
	public ImportDefaultInfo(string result)
	{
        InitializeComponent();
        samples = result;
        SetDatas();
    }
    private void SetDatas()
    {
        AppPages.ModelClass.SamplesWaitingRoom.NormalSoilWRClass normoalSoil = new()
        {
            Samples_Date = DateTime.Today,

        };
        AppPages.Forms.FormsPages.NormailSoilFormPage normailSoilFormPage = new(normoalSoil, true, stackLayoutCast, true);
        stackLayoutCast.Clear();
        stackLayoutCast.Add(normailSoilFormPage);
        stackLayoutCast.IsVisible = true;
    }

    private async void btnProceed_Clicked(object sender, EventArgs e)
    {
        // Relies on SetDatas having put the form first; any other child type makes the as-cast
        // null and the click then does nothing.
        AppPages.Forms.FormsPages.NormailSoilFormPage normailSoilFormPage = this.stackLayoutCast.Children[0] as AppPages.Forms.FormsPages.NormailSoilFormPage;

        if(normailSoilFormPage != null)
        {
            AppPages.DefaultClass.DevelopmentClass dClass = new();
            AppPages.DefaultClass.DefaultDefinitionClass ddefClass = new();
            // Each segment counts as one sample: three segments give 3, and an empty string still
            // gives 1 because Split returns one empty element.
            int numSample = samples.Split(ddefClass.Separetor).Length;
            bool isListSet = await dClass.SetListNormalSoil(numSample, normailSoilFormPage, samples);
            if(isListSet == true)
            {
                await this.Navigation.PushAsync(new NewSamplesPages.NewSoilPages.NewSoilListPage(ddefClass.Soil));
            }
        }
    }
}
