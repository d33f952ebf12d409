/*
 * Shows a sorted, searchable list of non-admin user credentials with a count, and opens a user
 * form to edit or add a user. The constructor starts LoadVisual, which waits for a background
 * RegTask call before GetUserList loads the sampler credentials and the database users.
 * GetUserList then shows the list, hides the indicator and applies an empty filter. Editing needs
 * the same document id to be found in both lists.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.Forms;
using System.Collections.Generic;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages
{
    public partial class ManageUsers : ContentPage
    {
        /// <summary>
        /// Holds the credentials that are shown and filtered; this same instance is handed to
        /// UserForm.
        /// </summary>
        List<CredentialClass> list = new List<CredentialClass>();
        List<UserDBClass> userList = new List<UserDBClass>();
        public ManageUsers()
        {
            InitializeComponent();
            this.LoadVisual();
        }

        private async void LoadVisual()
        {
            DevelopmentClass dv = new DevelopmentClass();
            // RegTask runs off the UI thread, and the user list loads only after it completes.
            await Task.Run(new Action(() => { dv.RegTask(200); }));
            this.GetUserList();
        }

        private async void GetUserList()
        {
            List<CredentialClass> samplerlist = await new DevelopmentAdminClass().GetSamplersList();
            list.Clear();
            foreach (CredentialClass cl in samplerlist)
            {
                list.Add(cl);
            }
            this.userList = await new ConnetionDBClass().GetAllUsersFromDB();

            sklList.IsVisible = true;
            stkIndicator.IsVisible = false;

            // A null search shows every non-admin entry.
            SearchBarFilter(null);
        }

        private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SearchBarFilter(txtSearchbar.Text);
        }

        private void SearchBarFilter(string search)
        {
            // Sorts by surname, then by name, before filtering, so the visible order never depends
            // on the search text.
            List<CredentialClass> _list = list.OrderBy(c => c.Surname).ThenBy(c => c.Name).ToList();
            if (string.IsNullOrEmpty(search))
            {
                collectionView.ItemsSource = _list.Where(c => !c.IsAdminLogin);
            }
            else
            {
                search = search.ToLower();
                // Matching ignores case, so "SMI" finds a surname such as "Smith".
                collectionView.ItemsSource = _list.Where(c => !c.IsAdminLogin && 
                     (c.Name.ToLower().Contains(search) || c.Surname.ToLower().Contains(search) || c.Code.ToLower().Contains(search)));
            }
            // ItemsSource is a plain enumerable, so the items are counted by walking it, which
            // runs the Where query again.
            int count = 0;
            foreach (var _ in collectionView.ItemsSource)
            {
                count++;
            }
            this.lblCount.Text = count.ToString();
        }

        private async void btnUserEdit_Clicked(object sender, EventArgs e)
        {
            ImageButton btn = sender as ImageButton;
            string document = btn.ClassId;
            // The button's ClassId carries the document id, and nothing opens unless both lists
            // contain that id.
            if (this.list.Where(x => x.User_DocumentId == document).Count() > 0 && this.userList.Where(x => x.DocumentId == document).Count() > 0)
            {
                await Navigation.PushAsync(new UserForm(list, this.list.Where(x => x.User_DocumentId == document).First(), 
                    this.userList.Where(x => x.DocumentId == document).First()));
            }
        }

        private async void btnAddUser_Clicked(object sender, EventArgs e)
        {
            // A null credential and a null user open the form for a new user.
            await Navigation.PushAsync(new UserForm(list, null, null));
        }
    }
}
