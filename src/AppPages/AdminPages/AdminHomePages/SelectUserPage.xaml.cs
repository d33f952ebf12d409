/*
 * Shows a searchable list of non-admin users and opens a detail page for a tapped one. The
 * constructor starts LoadVisual, which awaits RegTask(200) on a background thread. GetUserList
 * then fills the shared list field, swaps the loading indicator for the list and applies an empty
 * filter. Typing filters that cached list again without fetching.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.ModelClass;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages;

public partial class SelectUserPage : ContentPage
{
    /// <summary>
    /// Starts empty, so filtering before the load completes shows zero rows.
    /// </summary>
    List<CredentialClass> list = new List<CredentialClass>();
    public SelectUserPage()
	{
		InitializeComponent();
        LoadVisual();
    }
    private async void LoadVisual()
    {
        DevelopmentClass development = new DevelopmentClass();

        await Task.Run(() =>
        {
            development.RegTask(200);
        });

        GetUserList();
    }
    private async void GetUserList()
    {
        DevelopmentAdminClass developmentAdminClass = new DevelopmentAdminClass();

        list = await developmentAdminClass.GetSamplersList();

        sklList.IsVisible = true;
        sklIndicator.IsVisible = false;

        SearchBarFilter(null);
    }
    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        SearchBarFilter(txtSearchbar.Text);
    }
    private void SearchBarFilter(string search)
    {
        // Each call re-sorts the full cached list by surname, then name.
        var tmp = list.OrderBy(c => c.Surname).ThenBy(c => c.Name).ToList();

        if (string.IsNullOrEmpty(search))
        {
            collectionView.ItemsSource = tmp.Where(c => c.IsAdminLogin == false);
        }
        else
        {
            // Search and fields are both lowered, so "Ab" matches a code of "AB12".
            search = search.ToLower();

            collectionView.ItemsSource = tmp.Where(c => c.IsAdminLogin == false).Where(c => c.Name.ToLower().Contains(search) || c.Surname.ToLower().Contains(search) || c.Code.ToLower().Contains(search));
        }

        int number = 0;

        // ItemsSource holds a lazy query, so counting runs the filter once more.
        foreach (var item in collectionView.ItemsSource)
        {
            number++;
        }

        lblCount.Text = number.ToString();
    }
    private async void collectionView_Tapped(object sender, TappedEventArgs e)
    {
        Grid grid = sender as Grid;

        // The tapped Grid's ClassId holds the user's DocumentId; navigation happens only on a
        // match.
        if (list.Where(x => x.DocumentId == grid.ClassId).Count() > 0)
        {
            CredentialClass item = list.Where(x => x.DocumentId == grid.ClassId).First();
            await Navigation.PushAsync(new AdminUserPage(item));
        }
    }
}
