/*
 * Lets the user choose one of five company fields in a picker and supply a value for it, either
 * typed or, for Sampler_Code, picked from a pushed list of samplers built from the credentials
 * passed in. On search, the field name and value are joined with Separetor into the ClassId of
 * ckbResult, and the checkbox is flipped. The GetCheckbox property exposes that checkbox to
 * whoever created the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.ModelClass;
using Microsoft.Maui.Controls;

namespace ZentaRa.AppPages.DefaultView.FilterPages;

[global::Microsoft.Maui.Controls.Xaml.XamlFilePath("AppPages\\DefaultView\\FilterPages\\AdminCompanyFilter.xaml")]
public partial class AdminCompanyFilter : ContentPage
{
    /// <summary>
    /// These are the credentials from the constructor, used only to build the sampler list in
    /// btnQuery_Clicked.
    /// </summary>
    List<CredentialClass> credentialClasses;
    CompanyClass companyClass = new CompanyClass();

	public AdminCompanyFilter(List<CredentialClass> cc)
	{
		InitializeComponent();
        credentialClasses = cc;
        SetDatas();
    }

    private void SetDatas()
    {
        string[] comboBoxArray = new string[] { "Contact_Code", "Account_Code", "Account_City", "Account_Province", "Sampler_Code" };
        pckType.ItemsSource = comboBoxArray;
    }

    /// <summary>
    /// Exposes the result checkbox so a caller can react to its change and read the query from its
    /// ClassId.
    /// </summary>
    public CheckBox GetCheckbox
    {
        get { return ckbResult; }
    }

    private void btnSearch_Clicked(object sender, EventArgs e)
    {
        // Nothing happens until a field is chosen in the picker.
        if (pckType.SelectedIndex >= 0)
        {
            DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();
            string result = txtQuery.Text;
            if (pckType.SelectedItem.ToString() == "Sampler_Code")
            {
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }
                // A sampler entry is expected as a name followed by a code in parentheses. The
                // text after the first "(" is kept, minus the trailing ")", so "Name (42)" becomes
                // "42".
                result = result.Split("(")[1].TrimEnd(')');
            }
            ckbResult.ClassId = pckType.SelectedItem.ToString() + defaultDefinitionClass.Separetor + result;
            // Toggling rather than setting means IsChecked changes on every search, so a
            // CheckedChanged listener fires even when the same query is repeated.
            ckbResult.IsChecked = !ckbResult.IsChecked;
        }
    }

    private void pckType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (pckType.SelectedItem.ToString() == "Sampler_Code")
        {
            btnQuery.IsVisible = true;
            btnQuery.IsEnabled = true;
            txtQuery.IsVisible = false;
            txtQuery.IsEnabled = false;
            // This clears any typed value so it can't be sent as a sampler code; only a name
            // picked from the list should fill txtQuery.
            txtQuery.Text = string.Empty;
        }
        else
        {
            btnQuery.IsVisible = false;
            btnQuery.IsEnabled = false;
            txtQuery.IsVisible = true;
            txtQuery.IsEnabled = true;
        }
    }

    private async void btnQuery_Clicked(object sender, EventArgs e)
    {
        DevelopmentClass developmentClass = new DevelopmentClass();
        // The selection handler writes the chosen name to the button for display and to txtQuery,
        // which btnSearch_Clicked reads. It then pops the list page.
        GenericItemsCollection genericItemsCollection = new GenericItemsCollection(developmentClass.GetSamplersArr(credentialClasses), string.Empty);
        genericItemsCollection.GetCollectionView.SelectionChanged += (object? source, SelectionChangedEventArgs args) =>
        {
            GenericModel genericModel = args.CurrentSelection.First() as GenericModel;
            btnQuery.Text = genericModel.Name;
            txtQuery.Text = genericModel.Name;
            Navigation.PopAsync();
        };
        await Navigation.PushAsync(genericItemsCollection);
    }
}
