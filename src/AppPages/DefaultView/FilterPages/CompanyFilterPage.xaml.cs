/*
 * Builds a checklist page from delimited sampler strings and returns the user's choice through the
 * `ckbFilter` checkbox. `SetDatas` turns each entry into a tappable row: a checkbox whose
 * `ClassId` is the entry's first field, plus a label. Rows whose ID appears in the incoming filter
 * start checked. `btnApply_Clicked` walks the same layout tree, joins the checked IDs into
 * `ckbFilter.ClassId` and sets `ckbFilter` to checked. Exceptions in either step are passed to
 * `ErrorClass.PublicErrorInDB`.
 */
using System.Text.Json;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Controls.PlatformConfiguration.TizenSpecific;
using Color = Microsoft.Maui.Graphics.Color;

namespace ZentaRa.AppPages.DefaultView.FilterPages;

public partial class CompanyFilterPage : ContentPage
{
    /// <summary>
    /// Rows are built at once, so the page is filled before it is shown; a null or empty filter
    /// leaves every row unchecked.
    /// </summary>
    public CompanyFilterPage(string[] samplers, string filter)
    {
        InitializeComponent();
        SetDatas(samplers, filter);
    }

    /// <summary>
    /// Gives the opener access to `ckbFilter`, whose `IsChecked` turns true on apply and whose
    /// `ClassId` then holds the joined IDs.
    /// </summary>
    public CheckBox CheckBoxFilter
    {
        get { return ckbFilter; }
    }

    private void SetDatas(string[] Samplers, string Filter)
    {
        try
        {
            AppPages.DefaultClass.DefaultDefinitionClass dfClass = new AppPages.DefaultClass.DefaultDefinitionClass();
            
            // One recognizer is shared by every row, so the sender is the row that was tapped, and
            // only that row's checkbox is flipped.
            var Tap = new TapGestureRecognizer();
            Tap.Tapped += (s, e) =>
            {
                var sLabel = s as HorizontalStackLayout;
                foreach (var sl in sLabel.Children)
                {
                    if (sl is CheckBox)
                    {
                        var box = sl as CheckBox;
                        box.IsChecked = !(box.IsChecked); 
                    }
                }
            };
            
            for (int i = 0; i < Samplers.Length; i++)
            {
                var mainStkWhole = new VerticalStackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                var horSpan = new HorizontalStackLayout()
                {
                    Margin = new Thickness(5, 10, 5, 0),
                    GestureRecognizers =
                    {
                        Tap
                    }
                    
                };
                // Needs at least three fields: fields ["7","X","Name"] give `ClassId` "7" and
                // label "Name (X)". A shorter entry throws and is caught, which stops the loop and
                // leaves later entries without rows.
                string[] fSmp = Samplers[i].Split(dfClass.Separetor);
                var chkBox = new CheckBox
                {
                    ClassId = fSmp[0],
                };
                if (!String.IsNullOrEmpty(Filter))
                {
                    // Only the row's ID is trimmed before the match; the filter pieces are
                    // compared as they are, and `ClassId` keeps the untrimmed field.
                    chkBox.IsChecked = Array.IndexOf(Filter.Split(dfClass.Separetor), fSmp[0].Trim()) >= 0;
                }
                horSpan.Add(chkBox);
                var label = new Label
                {
                    Text = fSmp[2] + " (" + fSmp[1] + ")",
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 17                      
                };
                horSpan.Add(label);
                mainStkWhole.Add(horSpan);
                // A line with both Y values at zero acts as a divider under the row.
                mainStkWhole.Add(new Microsoft.Maui.Controls.Shapes.Line
                {
                    Y1 = 0,
                    Y2 = 0
                });
                stkCenter.Add(mainStkWhole);
            }
    
        }
        catch (Exception ex)
        {
            // Rows added before the failure stay on the page.
            AppPages.DefaultClass.ErrorClass erClass = new AppPages.DefaultClass.ErrorClass();
            erClass.PublicErrorInDB(ex.ToString());
        }
    }
        
    
    private void btnApply_Clicked(object sender, EventArgs e)
    {
        try
        {
            string retData = String.Empty;
            // The nesting here must match the one built in `SetDatas`; children of any other type
            // are skipped.
            foreach (var sl in stkCenter.Children)
            {
                if (sl is VerticalStackLayout)
                {
                    foreach (var inL in sl as VerticalStackLayout)
                    {
                        if (inL is HorizontalStackLayout)
                        {
                            foreach (var cHS in inL as HorizontalStackLayout)
                            {
                                if (cHS is CheckBox)
                                {
                                    var ckBox = cHS as CheckBox;
                                    if (ckBox.IsChecked)
                                    {
                                        AppPages.DefaultClass.DefaultDefinitionClass dfClass = new AppPages.DefaultClass.DefaultDefinitionClass();
                                        
                                        // The separator goes only between IDs, so checked IDs 3
                                        // and 9 give "3", the separator, then "9".
                                        retData += String.IsNullOrEmpty(retData) ? "" : dfClass.Separetor;
                                        Console.WriteLine("ClassId: " + ckBox.ClassId.Trim());
                                        retData += ckBox.ClassId.Trim();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // When nothing is checked this is an empty string, yet `IsChecked` is still set to
            // true.
            ckbFilter.ClassId = retData;
            ckbFilter.IsChecked = true;
        }
        catch (Exception err)
        {
            AppPages.DefaultClass.ErrorClass erClass = new AppPages.DefaultClass.ErrorClass();
            erClass.PublicErrorInDB(err.ToString());
        }
    }
}
