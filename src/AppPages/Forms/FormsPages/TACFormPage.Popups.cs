/*
 * Builds a transparent view whose handlers either call GetCompany or push a camera page that
 * writes the first detected barcode value into the given entry.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using System;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class TACFormPage : ContentView
{
   
    public TACFormPage()
	{
		InitializeComponent();
        BackgroundColor = Colors.Transparent;
        
    }

    async void expandClientCollection(Label txtSender)
    {
        GetCompany();
    }

    async void expandQrCamera(Entry txtSender)
    {
        var popup = new Camera.CameraPage();
        // Each detection event overwrites the entry text, so the entry keeps the most recent scan.
        popup.GetScannerView.BarcodesDetected += (s, b) => txtSender.Text = b.Results[0].Value;
        await Navigation.PushAsync(popup);
    }
}
