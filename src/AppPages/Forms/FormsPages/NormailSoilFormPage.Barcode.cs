/*
 * Fills the reference text box by scanning a barcode with the rear camera. The click handler asks
 * for camera permission and, if it is refused, shows a snackbar and stops. Otherwise it builds a
 * scanner view and pushes it as a modal page. When codes are found, the detection handler
 * unsubscribes itself, writes the first value into the reference box and closes the modal. Any
 * exception while the scanner is being set up shows an error snackbar instead.
 */
using ZXing.Net.Maui.Controls;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Platform;
using ZXing.Net.Maui;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class NormailSoilFormPage : ContentView
{
    void OnBarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        ((CameraBarcodeReaderView)sender).BarcodesDetected -= OnBarcodesDetected;
        // The text box and modal navigation are UI objects, so the update is queued on the page's
        // dispatcher.
        Dispatcher.Dispatch(() =>
        {
            // Several codes can be reported at once; only the first one is kept.
            txtReference.Text = e.Results[0].Value;
            Navigation.PopModalAsync();
        });
    }
    private async void Burton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            var status = await Permissions.RequestAsync<Permissions.Camera>();

            if (status != PermissionStatus.Granted)
            {
                // sino le da permisos no puede pasar
                var snackbar = Snackbar.Make(
                    "No ha aceptado los permisos de cámara",
                    null,
                    "OK",
                    TimeSpan.FromSeconds(3),
                    new SnackbarOptions
                    {
                        BackgroundColor = Colors.Black,
                        TextColor = Colors.White,
                        ActionButtonTextColor = Colors.Orange
                    });

                await snackbar.Show();
                return;
            }

            // seteamos algunas opciones del lector
            var barcode = new CameraBarcodeReaderView
            {
                Options = new BarcodeReaderOptions
                {
                    Formats = BarcodeFormat.Ean13 | BarcodeFormat.QrCode | BarcodeFormat.Code128 | BarcodeFormat.Aztec | BarcodeFormat.Pdf417 | BarcodeFormat.DataMatrix | BarcodeFormat.UpcA,
                    AutoRotate = true,
                    Multiple = true,
                    TryHarder = true
                }
            };

            #region ZXing
            barcode.CameraLocation = CameraLocation.Rear;
            // IsDetecting follows IsBusy on the view's binding context, so scanning runs only
            // while that value is true.
            barcode.SetBinding(CameraBarcodeReaderView.IsDetectingProperty, new Binding("IsBusy"));
            barcode.BarcodesDetected += OnBarcodesDetected;
            #endregion ZXing

            var page = new ContentPage
            {
                Title = "Escaneando código de barras",
                Content = barcode
            };
            // Wrapping the page in a NavigationPage gives the modal a bar that shows the title.
            await Navigation.PushModalAsync(new NavigationPage(page));
        }
        catch
        {
            var snackbar = Snackbar.Make(
                    "Ups, hubo un error al leer!",
                    null,
                    "OK",
                    TimeSpan.FromSeconds(3),
                    new SnackbarOptions
                    {
                        BackgroundColor = Colors.Black,
                        TextColor = Colors.White,
                        ActionButtonTextColor = Colors.Orange
                    });
            await snackbar.Show();
        }
    }
}
