/*
 * Lets the user fill the reference field by scanning a barcode with the camera. A click checks
 * camera permission, pushes a camera page and subscribes to its scanner's detection event; the
 * first detection unsubscribes, copies a result into the field and pops the page.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using System;
using ClosedXML.Excel;
using ZXing.Net.Maui;

namespace ZentaRa.AppPages.Forms.FormsPages;
public partial class MonitoringForagePage : ContentView
{
    private void OnBarcodeDetected(object sender, BarcodeDetectionEventArgs e)
    {
        ((ZXing.Net.Maui.Controls.CameraBarcodeReaderView)sender).BarcodesDetected -= OnBarcodeDetected;
        // The field update and page pop are dispatched to the UI thread.
        Dispatcher.Dispatch(() =>
        {
            // Only the first detected result's value is used.
            txtReference.Text = e.Results[0].Value;
            Navigation.PopAsync();
        });
    }

    private async void OnCaptureBarcodeClicked(object sender, EventArgs e)
    {
        try
        {
            // Verificar permisos de cámara
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
            {
                // Permission is requested only when not already granted.
                status = await Permissions.RequestAsync<Permissions.Camera>();
            }

            if (status == PermissionStatus.Granted)
            {
                var previewPage = new Camera.CameraPage();
                previewPage.GetScannerView.BarcodesDetected += OnBarcodeDetected;
                await Navigation.PushAsync(previewPage);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Permiso denegado", "Se requiere acceso a la cámara para escanear.", "OK");
            }
        }
        catch (Exception ex)
        {
            // Exceptions from the permission check or navigation are shown as an alert rather than
            // escaping this async void handler.
            await Application.Current.MainPage.DisplayAlert("Error", $"Ocurrió un error al abrir la cámara: {ex.Message}", "OK");
        }
    }
}
