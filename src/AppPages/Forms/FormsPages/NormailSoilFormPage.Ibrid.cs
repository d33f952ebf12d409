/*
 * Lets the user pick the Ibrid value by pushing a selection page built from listIbrid, then
 * writing the chosen item's name onto the button and returning to the form.
 */
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass;
using CommunityToolkit.Maui.Storage;
using System.Net.Http;
using ZXing.Net.Maui;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class NormailSoilFormPage : ContentView
{
    private async void btnIbrid_Clicked(object sender, EventArgs e)
    {
        var view = new GenericItemsCollection(listIbrid, "Non indicare");

        view.GetCollectionView.SelectionChanged += (source, args) =>
        {
            var selected_item = args.CurrentSelection.First() as GenericModel;
            btnIbrid.Text = selected_item.Name;
            // The pop isn't awaited, so the handler returns before navigation finishes.
            Navigation.PopAsync();
        };

        await Navigation.PushAsync(view);
    }
}
