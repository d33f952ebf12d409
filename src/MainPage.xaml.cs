/*
 * Tabbed page whose content comes from its XAML, loaded by InitializeComponent.
 */
using ZentaRa.AppPages.MenuPages;

namespace ZentaRa;

public partial class MainPage : TabbedPage
{

    public MainPage()
	{
		InitializeComponent();
    }

}
