/*
 * Shows each incoming sample string as a row with a checkbox, checked by default, and a label, so
 * the user can untick samples before continuing to the import page. Each row's
 * HorizontalStackLayout keeps the full sample string in ClassId, while the label shows only part
 * of it. On proceed, the page walks its own layout tree and joins the ClassIds of checked rows
 * with Separetor. It passes that string to ImportDefaultInfo, or shows a no-samples alert when no
 * row is checked.
 */
using System;
using ZentaRa.AppPages.DefaultClass;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace ZentaRa.AppPages.DefaultView.ImportPages;

[global::Microsoft.Maui.Controls.Xaml.XamlFilePath("AppPages\\DefaultView\\ImportPages\\SelectedSample.xaml")]
public partial class SelectedSample : ContentPage
{
    public SelectedSample(string[] result)
    {
        InitializeComponent();
        SetDatas(result);
    }

    private void SetDatas(string[] result)
    {
        DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();
        foreach (string sample in result)
        {
            // FOR GLOBAL ORGANIZATION
            StackLayout stkOrganizer = new StackLayout();

            // ROW PER DATAS
            HorizontalStackLayout hrzDatas = new HorizontalStackLayout();
            // The full, unsplit string is stored here because btnProceed_Clicked reads the
            // selection back from ClassId, not from the label.
            hrzDatas.ClassId = sample;

            // SELECT CALLBACK
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping anywhere on the row flips each checkbox in it. The row holds just one, so
            // the tap acts like clicking the box. hrzDatas is declared inside the loop, so each
            // handler targets its own row.
            tapGestureRecognizer.Tapped += (s,e) =>
            {
                foreach (IView view in hrzDatas.Children)
                {
                    CheckBox? cbResult = view as CheckBox;
                    if (cbResult != null)
                    {
                        cbResult.IsChecked = !cbResult.IsChecked;
                    }
                }
            };
            hrzDatas.GestureRecognizers.Add(tapGestureRecognizer);

            // CHECKBOX
            CheckBox cbSample = new CheckBox();
            cbSample.IsChecked = true;
            cbSample.VerticalOptions = LayoutOptions.CenterAndExpand;
            cbSample.HorizontalOptions = LayoutOptions.CenterAndExpand;
            hrzDatas.Add(cbSample);

            // DATAS
            string[] tempDatas = sample.Split(defaultDefinitionClass.SeparetorTwo, StringSplitOptions.None);
            hrzDatas.Add(new Label
            {
                Text = tempDatas[0],
                VerticalTextAlignment = TextAlignment.Center,
            });

            // HR
            Line hr = new Line();

            // ADDER
            stkOrganizer.Add(hrzDatas);
            stkOrganizer.Add(hr);
            // btnProceed_Clicked walks this exact nesting: stkGlobal, then StackLayout, then
            // HorizontalStackLayout, then CheckBox. Changing the structure here means changing
            // that walk too.
            stkGlobal.Add(stkOrganizer);
        }
    }

    private async void btnProceed_Clicked(object sender, EventArgs e)
    {
        DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();
        string selectedIndexs = string.Empty;
        // Rows are visited in display order, so the result keeps the input order minus unchecked
        // rows. For example, with ClassIds r1, r2 and r3 and r2 unticked, the result is r1 +
        // Separetor + r3.
        foreach (IView view in stkGlobal.Children)
        {
            StackLayout? stkOrg = view as StackLayout;
            if (stkOrg != null)
            {
                foreach (IView v in stkOrg.Children)
                {
                    HorizontalStackLayout? hrzStkLayout = v as HorizontalStackLayout;
                    if (hrzStkLayout != null)
                    {
                        foreach (IView chkBox in hrzStkLayout.Children)
                        {
                            CheckBox? cb = chkBox as CheckBox;
                            if (cb != null && cb.IsChecked)
                            {
                                // The separator goes only between entries, never at the start or
                                // end.
                                if (!string.IsNullOrEmpty(selectedIndexs))
                                {
                                    selectedIndexs += defaultDefinitionClass.Separetor;
                                }
                                selectedIndexs += hrzStkLayout.ClassId;
                            }
                        }
                    }
                }
            }
        }

        if (!string.IsNullOrEmpty(selectedIndexs))
        {
            await Navigation.PushAsync(new ImportDefaultInfo(selectedIndexs));
        }
        else
        {
            MessageBoxClass messageBoxClass = new MessageBoxClass();
            // The three strings from NoSamples are used as the alert's title, message and button
            // text, in that order.
            string[] arr = messageBoxClass.NoSamples();
            await DisplayAlert(arr[0], arr[1], arr[2]);
        }
    }
}
