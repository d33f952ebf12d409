/*
 * Shows the device's camera, media read, location-in-use and flashlight permissions as switches
 * and sends the user to the settings screen when they flip one. On appearing, SetDatas queries
 * each permission in turn through one PermissionQuery. Each granted permission's switch is turned
 * on and locked. The _IsEditable flag shares state between the refresh and Switch_Toggled, so
 * switches set from code don't open the settings screen.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Develop;
namespace ZentaRa.AppPages.DefaultView.Settings;

public partial class PermissionsSettingsPage : ContentPage
{
    #region Variabili
    /// <summary>
    /// False while SetDatas is setting switch values, because setting IsToggled in code raises
    /// Toggled too; it becomes true only after all four checks finish.
    /// </summary>
    private bool _IsEditable = false;
    #endregion
    #region Inizializzazione
    public PermissionsSettingsPage()
    {
        InitializeComponent();
    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        SetDatas();
    }
    #endregion
    #region Metododi
    /// <summary>
    /// Callers don't wait for this async void method, so it can still be running after they return.
    /// Each check logs its own exceptions, so one failure doesn't skip the checks that follow it.
    /// </summary>
    private async void SetDatas()
    {
        _IsEditable = false;
        PermissionQuery _clsPermission = new PermissionQuery();
        await CheckPermissionCamera(_clsPermission);
        await CheckPermissionStorageRead(_clsPermission);
        await CheckPermissionLocationWhenInUse(_clsPermission);
        await CheckPermissionFlashlight(_clsPermission);
        _IsEditable = true;
    }
    /// <summary>
    /// The same pattern is used for all four permissions: any status other than Granted leaves the
    /// switch unchanged. Exceptions are logged as text through ErrorClass.PublicErrorInDB and are
    /// not thrown again.
    /// </summary>
    private async Task CheckPermissionCamera(PermissionQuery permissionQuery)
    {
        try
        {
            if (await permissionQuery.CheckPermissionCamera() == PermissionStatus.Granted)
            {
                swtCamera.IsToggled = true;
                swtCamera.IsEnabled = false;
            }
        }
        catch (System.Exception ex)
        {
            ErrorClass ex_var = new ErrorClass();
            ex_var.PublicErrorInDB(ex.ToString());
        }
    }
    private async Task CheckPermissionStorageRead(PermissionQuery permissionQuery)
    {
        try
        {
            if (await permissionQuery.CheckPermissionStorageRead() == PermissionStatus.Granted)
            {
                swtMedia.IsToggled = true;
                swtMedia.IsEnabled = false;
            }
        }
        catch (System.Exception ex)
        {
            ErrorClass ex_var = new ErrorClass();
            ex_var.PublicErrorInDB(ex.ToString());
        }
    }
    private async Task CheckPermissionLocationWhenInUse(PermissionQuery permissionQuery)
    {
        try
        {
            if (await permissionQuery.CheckPermissionLocationWhenInUse() == PermissionStatus.Granted)
            {
                swtLocation.IsToggled = true;
                swtLocation.IsEnabled = false;
            }
        }
        catch (System.Exception ex)
        {
            ErrorClass ex_var = new ErrorClass();
            ex_var.PublicErrorInDB(ex.ToString());
        }
    }
    private async Task CheckPermissionFlashlight(PermissionQuery permissionQuery)
    {
        try
        {
            if (await permissionQuery.CheckPermissionFlashlight() == PermissionStatus.Granted)
            {
                swtTorch.IsToggled = true;
                swtTorch.IsEnabled = false;
            }
        }
        catch (System.Exception ex)
        {
            ErrorClass ex_var = new ErrorClass();
            ex_var.PublicErrorInDB(ex.ToString());
        }
    }
    #endregion
    #region Eventi
    /// <summary>
    /// Evento dello swtich Toggled
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Switch_Toggled(object sender, ToggledEventArgs e)
    {
        // Skipped during a refresh, when the toggle came from code and not from the user.
        if (_IsEditable)
        {
            GoToSettings();
            SetDatas();
        }
    }
    /// <summary>
    /// SetDatas is not awaited here, so this method returns before the new checks finish.
    /// </summary>
    private void GoToSettings()
    {
        PermissionQuery _clsPermission = new PermissionQuery();
        _clsPermission.GoToSettings();
        SetDatas();
    }
    #endregion
}
