using ZentaRa.AppCode.IOT;
using ZentaRa.AppCode.Model;
using ZentaRa.AppCode.Validation;
using ZentaRa.AppPages.Client;
using ZentaRa.AppPages.ExcelForm;
using ZentaRa.AppPages.Popup;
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

    private void btnSearchCompany_Clicked(object sender, EventArgs e)
    {
        expandClientCollection(this.txtCompanyName);
    }

    async void expandClientCollection(Label txtSender)
    {
        var popup = new ClientInfoForm(grFonts, grColors, txtSender);
        await the_main_page.ShowPopupAsync(popup);
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        expandClientCollection(this.txtCompanyName);
    }

    private void btnCamera_Clicked(object sender, EventArgs e)
    {
        expandQrCamera(this.txtReference);
    }

    async void expandQrCamera(Entry txtSender)
    {
        var popup = new QrCode(txtSender);
        await the_main_page.ShowPopupAsync(popup);
    }
}
