/*
 * Application root: loads its XAML resources, then shows FirstLoadingPage as the starting page.
 */
using ZentaRa.AppPages.Login;
using System.Resources;

namespace ZentaRa
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            MainPage = new FirstLoadingPage();
        }
    }
}
