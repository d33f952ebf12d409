/*
 * Waits half a second, asks the given connection whether the sample reference exists, then closes
 * with the returned string as its result.
 */
using ZentaRa.AppPages.DefaultClass;
using CommunityToolkit.Maui.Views;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages;

public partial class LoadingPopup : Popup
{
    public LoadingPopup(ConnetionDBClass connetionDBClass, string reference, bool SentWait)
    {
        InitializeComponent();
        // Not awaited, so the constructor returns before the check runs.
        LoadInformarion(connetionDBClass, reference, SentWait);
    }

    private async void LoadInformarion(ConnetionDBClass connetionDBClass, string reference, bool SentWait)
    {
        await Task.Delay(500);

        string result = await connetionDBClass.CheckIfSampleExistsInDB(reference, null, SentWait);
        Close(result);
    }
}
