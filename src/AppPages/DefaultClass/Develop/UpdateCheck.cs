/*
 * Compares the app's built-in version number with a minimum per platform read from the database,
 * and can open the store listing. CheckIfNeedToUpdate gets AppInformationModel through
 * ConnetionDBClass.GetAppInformation and gives true only when VersionNumber is below the minimum
 * for iOS or Android. GoToStore opens the platform store and shows an alert when nothing opened.
 */
using ZentaRa.AppPages.ModelClass;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace ZentaRa.AppPages.DefaultClass.Develop
{
    public class UpdateCheck
    {
        /// <summary>
        /// Compared numerically, so a stored minimum of 1101 demands an update while 1100 or lower
        /// does not.
        /// </summary>
        public double VersionNumber { get { return 1100; } } //Migliaia -> Major   ;  centinaia -> Minor   ;   decine -> Patch   ,   unità -> Build
        public async Task<bool> CheckIfNeedToUpdate()
        {
            bool needUpdate = false;
            ConnetionDBClass cfs = new();
            AppInformationModel ai = await cfs.GetAppInformation();

            if (ai != null)
            {
                // Platforms other than iOS and Android keep 0, which no version is below, so they
                // never need an update.
                double numberRequisite = 0;
                if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                {
                    numberRequisite = ai.IPhoneMinVersion;
                }
                else if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                {
                    numberRequisite = ai.AndroidMinVersion;
                }

                if (VersionNumber < numberRequisite)
                {
                    needUpdate = true;
                }
            }

            return needUpdate;
        }

        /// <summary>
        /// async void, so callers cannot await it. The alert is awaited at the end, outside the try
        /// block.
        /// </summary>
        public async void GoToStore()
        {
            bool launcherOpened = false;
            try
            {
                if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                {
                    launcherOpened = await Launcher.Default.TryOpenAsync("https://play.google.com/store/apps/details?id=com.zentara.app");
                }
                else if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                {
                    launcherOpened = await Launcher.Default.TryOpenAsync("https://apps.apple.com/it/app/telvivik-digital-form/idYOUR_APPLE_APP_ID");
                }
            }
            catch (Exception ex)
            {
                ErrorClass err = new();
                err.PublicErrorInDB(ex.ToString());
            }

            // Still false when the platform is neither Android nor iOS, when TryOpenAsync finds no
            // handler, or when it threw. Each of these shows the not-available alert.
            if (!launcherOpened)
            {
                MessageBoxClass mbc = new();
                var mb = mbc.SkillNotAvailable();
                await Application.Current.MainPage.DisplayAlert(mb[0], mb[1], mb[2]);
            }
        }
    }
}
