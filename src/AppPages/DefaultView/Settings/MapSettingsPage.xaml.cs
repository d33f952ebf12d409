/*
 * Keeps the map-type picker in step with a stored preference: the constructor loads the saved
 * index into the picker, and the change handler writes each new index back.
 */
using ZentaRa.AppPages.DefaultClass;

namespace ZentaRa.AppPages.DefaultView.Settings;

public partial class MapSettingsPage : ContentPage
{
	public MapSettingsPage()
	{
		InitializeComponent();
		SetDatas();
	}

	private void SetDatas()
	{
		ApplicationCurrentProprietiesClass app = new ApplicationCurrentProprietiesClass();

		// Index 2 is the fallback when no preference has been saved yet.
		int mapIdx = 2;
		if(Preferences.ContainsKey(app.SettingsMapType)) { mapIdx = Preferences.Get(app.SettingsMapType, mapIdx); }
		pckType.SelectedIndex = mapIdx;
    }

    private void pckType_SelectedIndexChanged(object sender, EventArgs e)
    {
        ApplicationCurrentProprietiesClass app = new ApplicationCurrentProprietiesClass();
		Preferences.Set(app.SettingsMapType, pckType.SelectedIndex);
    }
}
