/*
 * Checks and requests camera, storage-read, location-while-in-use and flashlight permissions
 * through the MAUI Permissions API, and offers a prompt that opens the app's system settings. Each
 * Check or AskFor method wraps one call, and turns any exception into a logged error and
 * PermissionStatus.Unknown. CheckAndAskPermission walks the four permissions in a fixed order and
 * requests each one that is not granted.
 */
using Microsoft.Maui.ApplicationModel;

namespace ZentaRa.AppPages.DefaultClass.Develop
{
    public class PermissionQuery
    {
        /// <summary>
        /// async void, so callers cannot await it or see its outcome. The four strings from
        /// Authorize are used as title, message, accept and cancel text, and only an accept answer
        /// opens the settings screen.
        /// </summary>
        public async void GoToSettings()
        {
            MessageBoxClass mbc = new();
            var mb = mbc.Authorize();
            try
            {
                bool response = await Application.Current.MainPage.DisplayAlert(mb[0], mb[1], mb[2], mb[3]);
                if (response)
                {
                    AppInfo.Current.ShowSettingsUI();
                }
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
            }
        }

        public async Task<bool> CheckAndAskPermission()
        {
            try
            {
                // Each request is awaited before the next check, so the system dialogs appear one
                // after another. Their answers are discarded here.
                if (await CheckPermissionCamera() != PermissionStatus.Granted)
                {
                    _ = await AskForPermissionCamera();
                }
                if (await CheckPermissionStorageRead() != PermissionStatus.Granted)
                {
                    _ = await AskForPermissionStorageRead();
                }
                if (await CheckPermissionLocationWhenInUse() != PermissionStatus.Granted)
                {
                    _ = await AskForPermissionLocationWhenInUse();
                }
                if (await CheckPermissionFlashlight() != PermissionStatus.Granted)
                {
                    _ = await AskForPermissionFlashlight();
                }
                // The helpers catch their own exceptions, so denied or failed permissions still
                // reach this true. Callers that need a permission must check its status again.
                return true;
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// MAUI expects RequestAsync to be called on the UI thread. A call from another thread
        /// throws, and this method then returns Unknown, which counts as not granted on the next
        /// check.
        /// </summary>
        public async Task<PermissionStatus> AskForPermissionCamera()
        {
            try
            {
                return await Permissions.RequestAsync<Permissions.Camera>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        public async Task<PermissionStatus> AskForPermissionStorageRead()
        {
            try
            {
                return await Permissions.RequestAsync<Permissions.StorageRead>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        public async Task<PermissionStatus> AskForPermissionLocationWhenInUse()
        {
            try
            {
                return await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        public async Task<PermissionStatus> AskForPermissionFlashlight()
        {
            try
            {
                return await Permissions.RequestAsync<Permissions.Flashlight>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        /// <summary>
        /// CheckStatusAsync only reads the current status and never shows a dialog, so it can run
        /// before deciding whether to request.
        /// </summary>
        public async Task<PermissionStatus> CheckPermissionCamera()
        {
            try
            {
                return await Permissions.CheckStatusAsync<Permissions.Camera>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        public async Task<PermissionStatus> CheckPermissionStorageRead()
        {
            try
            {
                return await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        public async Task<PermissionStatus> CheckPermissionLocationWhenInUse()
        {
            try
            {
                return await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        public async Task<PermissionStatus> CheckPermissionFlashlight()
        {
            try
            {
                return await Permissions.CheckStatusAsync<Permissions.Flashlight>();
            }
            catch (Exception ex)
            {
                ErrorClass err = new ErrorClass();
                err.PublicErrorInDB(ex.ToString());
                return PermissionStatus.Unknown;
            }
        }
    }
}
