/*
 * Shows one sample form inside this page, chosen by the type string. The constructor compares type
 * against the values of DefaultDefinitionClass and casts oClass to the matching waiting-room
 * model. It uses the model's Reference as the page title when it has one. It then replaces the
 * contents of stackLayoutCast with the matching form page, built from that model, and shows the
 * model's Sampler_Code in lblSampler.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.Forms.FormsPages;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace ZentaRa.AppPages.Forms;

public partial class GlobalPage : ContentPage
{
    /// <summary>
    /// oClass must be the model that matches type, or the cast throws InvalidCastException. A type
    /// that matches no branch leaves stackLayoutCast and lblSampler as InitializeComponent set
    /// them.
    /// </summary>
    public GlobalPage(string type, object oClass)
	{
        // This must run first, because it creates stackLayoutCast and lblSampler, which the
        // branches below use.
        InitializeComponent();
        // Each branch returns after it runs, so at most one form is hosted.
        DefaultDefinitionClass defDef = new DefaultDefinitionClass();
        //Normal Soil
        if (type == defDef.Soil)
        {
            NormalSoilWRClass normalSoilWRClass = (NormalSoilWRClass)oClass;
            // When Reference is null or empty, the page keeps its existing title.
            if (!string.IsNullOrEmpty(normalSoilWRClass.Reference))
                this.Title = normalSoilWRClass.Reference;
            NormailSoilFormPage normailSoilFormPage = new NormailSoilFormPage(normalSoilWRClass, false);
            // Clearing before adding leaves the chosen form as the only child.
            stackLayoutCast.Children.Clear();
            stackLayoutCast.Children.Add(normailSoilFormPage);
            lblSampler.Text = normalSoilWRClass.Sampler_Code;
            return;
        }

        //TAC
        if (type == defDef.TAC)
        {
            TACWRClass modelTAC = (TACWRClass)oClass;
            if (!string.IsNullOrEmpty(modelTAC.Reference))
                this.Title = modelTAC.Reference;
            TACFormPage tACPage = new TACFormPage(modelTAC, false);
            stackLayoutCast.Children.Clear();
            stackLayoutCast.Children.Add(tACPage);
            lblSampler.Text = modelTAC.Sampler_Code;
            return;
        }

        //FORAGE
        if (type == defDef.ForageMonitoring)
        {
            ForageWRClass forageWRClass = (ForageWRClass)oClass;
            if (!string.IsNullOrEmpty(forageWRClass.Reference))
                this.Title = forageWRClass.Reference;
            var monitoringForagePage = new MonitoringForagePage(forageWRClass, false);
            stackLayoutCast.Children.Clear();
            stackLayoutCast.Children.Add(monitoringForagePage);
            lblSampler.Text = forageWRClass.Sampler_Code;
            return;
        }

        //Waste Organic
        if (type == defDef.WasteOrganic)
        {
            WasteOrganicWRClass wasteOrganicWRClass = (WasteOrganicWRClass)oClass;
            if (!string.IsNullOrEmpty(wasteOrganicWRClass.Reference))
                this.Title = wasteOrganicWRClass.Reference;
            var wasteOrganicPage = new WasteOrganicPage(wasteOrganicWRClass, false);
            stackLayoutCast.Children.Clear();
            stackLayoutCast.Children.Add(wasteOrganicPage);
            // This last branch needs no return because nothing follows it.
            lblSampler.Text = wasteOrganicWRClass.Sampler_Code;
        }
    }
}
