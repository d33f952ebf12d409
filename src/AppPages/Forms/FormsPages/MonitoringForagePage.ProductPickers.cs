/*
 * Fits the monitoring form's analysis switches to what the chosen forage product allows, and opens
 * list pages for picking a hybrid or variety and a microbiological additive. SetProductAnalysis
 * finds the product by name in productsForageList, shows or hides each label and switch pair, and
 * turns off any switch it hides. The two click handlers push a GenericItemsCollection page, copy
 * the picked item's Name into the button text and pop back to this page.
 */
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class MonitoringForagePage : ContentView
{
    private void SetProductAnalysis(string name)
    {
        // A name with no match gives null. Two or more matches make Single throw.
        var selected_product = productsForageList.Count(c => c.Product == name) > 0 ? productsForageList.Where(c => c.Product == name).Single() : null;

        if (selected_product != null)
        {
            lblBiogas.IsVisible = selected_product.Can_Biogas;
            ckbBiogas.IsVisible = selected_product.Can_Biogas;
            // A hidden switch is forced off so an analysis from an earlier product can't stay
            // selected. For example, a product with Can_Biogas false turns the switch off, and it
            // stays off after picking a product with Can_Biogas true again.
            ckbBiogas.IsToggled = ckbBiogas.IsVisible == true ? ckbBiogas.IsToggled : false;

            lblSieving.IsVisible = selected_product.Can_Sieving;
            ckbSieving.IsVisible = selected_product.Can_Sieving;
            ckbSieving.IsToggled = ckbSieving.IsVisible == true ? ckbSieving.IsToggled : false;

            lblNutrizional.IsVisible = selected_product.Can_Nutri;
            ckbNutrizional.IsVisible = selected_product.Can_Nutri;
            ckbNutrizional.IsToggled = ckbNutrizional.IsVisible == true ? ckbNutrizional.IsToggled : false;

            lblNitrates.IsVisible = selected_product.Can_Nitrates;
            ckbNitrates.IsVisible = selected_product.Can_Nitrates;
            ckbNitrates.IsToggled = ckbNitrates.IsVisible == true ? ckbNitrates.IsToggled : false;

            lblMinerals.IsVisible = selected_product.Can_Minerals;
            ckbMinerals.IsVisible = selected_product.Can_Minerals;
            ckbMinerals.IsToggled = ckbMinerals.IsVisible == true ? ckbMinerals.IsToggled : false;

            lblDigNDF.IsVisible = selected_product.Can_DigNDF;
            ckbDigNDF.IsVisible = selected_product.Can_DigNDF;
            ckbDigNDF.IsToggled = ckbDigNDF.IsVisible == true ? ckbDigNDF.IsToggled : false;

            // The four toxin switches share one frame, so its visibility alone decides whether all
            // of them are cleared.
            frmTox.IsVisible = selected_product.Can_Tox;
            ckbAfla.IsToggled = frmTox.IsVisible == true ? ckbAfla.IsToggled : false;
            ckbDon.IsToggled = frmTox.IsVisible == true ? ckbDon.IsToggled : false;
            ckbFumo.IsToggled = frmTox.IsVisible == true ? ckbFumo.IsToggled : false;
            ckbZeara.IsToggled = frmTox.IsVisible == true ? ckbZeara.IsToggled : false;
        }
        else
        {
            // An unknown name shows every option but leaves every switch as it was.
            lblBiogas.IsVisible = true;
            ckbBiogas.IsVisible = true;
            lblSieving.IsVisible = true;
            ckbSieving.IsVisible = true;
            lblNutrizional.IsVisible = true;
            ckbNutrizional.IsVisible = true;
            lblNitrates.IsVisible = true;
            ckbNitrates.IsVisible = true;
            lblMinerals.IsVisible = true;
            ckbMinerals.IsVisible = true;
            lblDigNDF.IsVisible = true;
            ckbDigNDF.IsVisible = true;
            frmTox.IsVisible = true;
        }
    }


    private async void btnIbridVariety_Clicked(System.Object sender, System.EventArgs e)
    {
        // The page lists listIbrid. The handler is attached before the push so that a pick on the
        // pushed page reaches it.
        var itemsCollection = new GenericItemsCollection(listIbrid, "Non indicare");
        itemsCollection.GetCollectionView.SelectionChanged += (source, args) =>
        {
            // The first selected item's Name becomes the button text, and PopAsync returns to this
            // form.
            var selectedItem = args.CurrentSelection.First() as GenericModel;
            btnIbridVariety.Text = selectedItem.Name;
            Navigation.PopAsync();
        };
        await Navigation.PushAsync(itemsCollection);

    }

    private async void btnMicrobiologicAddittiv_Clicked(System.Object sender, System.EventArgs e)
    {
        // This follows the same pick-and-pop flow as the hybrid picker, over listAdditive.
        var itemsCollection = new GenericItemsCollection(listAdditive, "Non indicare");
        itemsCollection.GetCollectionView.SelectionChanged += (source, args) =>
        {
            var selectedItem = args.CurrentSelection.First() as GenericModel;
            btnMicrobiologicAddittiv.Text = selectedItem.Name;
            Navigation.PopAsync();
        };
        await Navigation.PushAsync(itemsCollection);

    }


}
