/*
 * Drives a barcode-scanning camera page. The constructor loads the XAML view and starts autofocus.
 * A detection turns the torch off and stops further detection. Buttons switch between rear and
 * front cameras, toggle the torch, or go back. Every torch change goes through FlashTurnOn or
 * FlashTurnOff, which also recolour the flash button and send failures to error logging or an
 * alert. A flashlight permission that is not granted leads to UnauthorizedFlash, which can open
 * the permissions settings page. The two round buttons are resized from the height of the layout
 * that holds them.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Develop;
using ZentaRa.AppPages.DefaultView.Settings;
using Microsoft.Maui.ApplicationModel;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace ZentaRa.AppPages.Camera
{
    public partial class CameraPage : ContentPage
    {
        /// <summary>
        /// Gives other code access to the reader declared in XAML; it holds no state of its own.
        /// </summary>
        public CameraBarcodeReaderView GetScannerView => Camera;

        public CameraPage()
        {
            InitializeComponent();
            Camera.AutoFocus();
        }

        private void CameraBarcodeReaderView_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
        {
            // The torch and detection changes are dispatched through the page's Dispatcher.
            // Detection is switched off so scanning stops after the first result, and nothing in
            // this page switches it back on.
            Dispatcher.Dispatch(() =>
            {
                FlashTurnOff();
                Camera.IsDetecting = false;
            });
        }

        private void btnTurnCamera_Clicked(object sender, EventArgs e)
        {
            // Any location other than Rear becomes Rear, so two presses return to the starting
            // camera.
            Camera.CameraLocation = Camera.CameraLocation == CameraLocation.Rear ? CameraLocation.Front : CameraLocation.Rear;

            // The flash button only acts on the rear camera, so the torch and its button colour
            // are reset when moving to the front.
            if (Camera.CameraLocation == CameraLocation.Front)
                FlashTurnOff();
        }

        private async void btnFlashCamera_Clicked(object sender, EventArgs e)
        {
            var permissionQuery = new PermissionQuery();
            // Only a Granted status reaches the toggle, and any other status shows the
            // authorization prompt. On the front camera a granted press does nothing.
            if (await permissionQuery.CheckPermissionFlashlight() == PermissionStatus.Granted)
            {
                if (Camera.CameraLocation == CameraLocation.Rear)
                {
                    if (Camera.IsTorchOn)
                        FlashTurnOff();
                    else
                        FlashTurnOn();
                }
            }
            else
                UnauthorizedFlash();
        }

        /// <summary>
        /// This is async void, so callers continue without waiting and any alert appears after the
        /// call has returned.
        /// </summary>
        private async void FlashTurnOn()
        {
            try
            {
                Camera.IsTorchOn = true;
                // This colour marks the torch as on. FlashTurnOff restores the flash button by
                // copying the turn-camera button's background.
                btnFlashCamera.BackgroundColor = Color.FromArgb("#EB3F1D");
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                new ErrorClass().PublicErrorInDB(fnsEx.ToString());
                var messageBoxClass = new MessageBoxClass();
                // The first three strings are used as the alert's title, message and cancel text.
                var stringList = messageBoxClass.SkillNotAvailable();
                await DisplayAlert(stringList[0], stringList[1], stringList[2]);
            }
            catch (PermissionException pEx)
            {
                UnauthorizedFlash();
                new ErrorClass().PublicErrorInDB(pEx.ToString());
            }
            catch (Exception ex)
            {
                new ErrorClass().PublicErrorInDB(ex.ToString());
            }
        }

        private async void FlashTurnOff()
        {
            try
            {
                Camera.IsTorchOn = false;
                btnFlashCamera.BackgroundColor = btnTurnCamera.BackgroundColor;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                new ErrorClass().PublicErrorInDB(fnsEx.ToString());
                var messageBoxClass = new MessageBoxClass();
                var stringList = messageBoxClass.SkillNotAvailable();
                await DisplayAlert(stringList[0], stringList[1], stringList[2]);
            }
            catch (PermissionException pEx)
            {
                UnauthorizedFlash();
                new ErrorClass().PublicErrorInDB(pEx.ToString());
            }
            catch (Exception ex)
            {
                new ErrorClass().PublicErrorInDB(ex.ToString());
            }
        }

        private async void UnauthorizedFlash()
        {
            var messageBoxClass = new MessageBoxClass();
            var stringList = messageBoxClass.AuthorizeFlash();
            // The four-argument alert returns true when the accept button (the third string) is
            // chosen, and only then is the settings page pushed.
            if (await DisplayAlert(stringList[0], stringList[1], stringList[2], stringList[3]))
                await Navigation.PushAsync(new PermissionsSettingsPage());
        }

        private void HorizontalStackLayout_SizeChanged(object sender, EventArgs e)
        {
            var horizontalLayout = sender as HorizontalStackLayout;
            // Each button becomes a square whose side is one eleventh of the layout's height. For
            // example, a height of 660 gives 60 by 60.
            btnFlashCamera.HeightRequest = horizontalLayout.Height / 11d;
            btnFlashCamera.WidthRequest = horizontalLayout.Height / 11d;
            btnTurnCamera.HeightRequest = horizontalLayout.Height / 11d;
            btnTurnCamera.WidthRequest = horizontalLayout.Height / 11d;
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            // The torch is switched off before leaving the page; the call is not awaited before
            // the pop.
            FlashTurnOff();
            await Navigation.PopAsync();
        }
    }
}
