/*
 * Lists the entries of one Firestore collection for an admin, chosen by the selector string passed
 * to the constructor, and opens an edit or add form for them. Each time the page appears, SetDatas
 * shows a spinner and loads the matching collection. It packs each document into one
 * separator-joined string and then either builds a sorted list with a count badge or alerts that
 * nothing was found and pops the page. The packed string is what each row's settings button hands
 * to ParameterForm, while the add button hands over only the collection name.
 */
using ZentaRa.AppPages.ModelClass;
using Google.Cloud.Firestore;
using GeneralModelClass = ZentaRa.AppPages.ModelClass.GeneralModelClass;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages;

public partial class ManageParameters : ContentPage
{
    /// <summary>
    /// One entry per loaded document; Name holds four segments split by ddClass.Separetor:
    /// collection name, display value(s), field name(s), document id.
    /// </summary>
    List<GenericModel> genericModels = new List<GenericModel>();
    /// <summary>
    /// Last query result; the default switch case does not reassign it, so it can still hold an
    /// earlier result.
    /// </summary>
    QuerySnapshot collection;
    /// <summary>
    /// Read by the add-button handler at click time, so that handler uses the collection chosen by
    /// the latest load.
    /// </summary>
    string collectionName = string.Empty;

    /// <summary>
    /// Selector matched in SetDatas against the AdPar* members of DefaultDefinitionClass; a value
    /// matching none of them leads to the no-result alert.
    /// </summary>
    string value = string.Empty;

    public ManageParameters(string title, string val)
    {
        InitializeComponent();

        Title = title;
        value = val;
    }

    private async void SetDatas()
    {
        var ddClass = new DefaultClass.DefaultDefinitionClass();
        var dbOps = new DefaultClass.DBConn.DBOperation();
        var dbClass = new DefaultClass.DBConn.DBDefinition();

        // Placeholder shown while loading; it is replaced by the finished grid at the end, or the
        // page is popped.
        views.Content = new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.CenterAndExpand, IsVisible = true };

        // Cleared first because the load runs on every appearance, so returning from a form would
        // otherwise duplicate rows.
        genericModels.Clear();
        switch (value)
        {
            // The cases use `when` guards because the compared values are instance members of
            // ddClass, not constants, and cannot be case labels.
            case var val when val == ddClass.AdParForageCrop:
                collectionName=dbClass.ForageProductCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.ProductsForageClass>();
                    // Forage crops store several fields: segment 1 joins the nine values with
                    // SeparetorTwo, and segment 2 joins the nine field names in the same order.
                    // With separators S and T this gives C S v1 T v2 … S Product T ProductCode … S
                    // id.
                    genericModels.Add(new GenericModel() 
                    {
                        Name=collectionName+ddClass.Separetor+
                        ppClass.Product+ddClass.SeparetorTwo+ppClass.ProductCode+ddClass.SeparetorTwo+
                        ppClass.Can_Nutri+ddClass.SeparetorTwo+ppClass.Can_Tox+ddClass.SeparetorTwo+ppClass.Can_Minerals+
                        ddClass.SeparetorTwo+ppClass.Can_DigNDF+ddClass.SeparetorTwo+ppClass.Can_Nitrates+ddClass.SeparetorTwo+
                        ppClass.Can_Biogas+ddClass.SeparetorTwo+ppClass.Can_Sieving+
                        ddClass.Separetor+"Product"+ddClass.SeparetorTwo+"ProductCode"+ddClass.SeparetorTwo+"Can_Nutri"+ddClass.SeparetorTwo+"Can_Tox"+ddClass.SeparetorTwo+
                        "Can_Minerals"+ddClass.SeparetorTwo+"Can_DigNDF"+ddClass.SeparetorTwo+"Can_Nitrates"+ddClass.SeparetorTwo+"Can_Biogas"+ddClass.SeparetorTwo+"Can_Sieving"+
                        ddClass.Separetor+ppClass.DocumentId
                    });
                }
                break;
            // The remaining cases keep the same four-segment layout, but with a single value and a
            // single field name.
            case var val when val == ddClass.AdParForageIbrid:
                collectionName = dbClass.ForageIbridVarietyCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.ForageIbridVarietyClass>();
                    genericModels.Add(new GenericModel() {  Name=collectionName+ddClass.Separetor+ppClass.IbridVariety+ddClass.Separetor+"IbridVariety"+ddClass.Separetor+ppClass.DocumentId});
                }
                break;
            case var val when val == ddClass.AdParForageAddittiv:
                collectionName = dbClass.ForageMicrobiologicalAdditiveCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.ForageMicrobiologicalAdditiveClass>();
                    genericModels.Add(new GenericModel() { Name = collectionName + ddClass.Separetor + ppClass.Additive + ddClass.Separetor + "Additive" + ddClass.Separetor + ppClass.DocumentId });
                }
                break;
            case var val when val == ddClass.AdParSoilCrop:
                collectionName = dbClass.SoilCropCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.CropClass>();
                    genericModels.Add(new GenericModel() { Name = collectionName + ddClass.Separetor + ppClass.Crop + ddClass.Separetor + "Crop" + ddClass.Separetor + ppClass.DocumentId });
                }
                break;
            case var val when val == ddClass.AdParSoilIbrid:
                collectionName = dbClass.SoilIbridCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.IbridClass>();
                    genericModels.Add(new GenericModel() { Name = collectionName + ddClass.Separetor + ppClass.Ibrid + ddClass.Separetor + "Ibrid" + ddClass.Separetor + ppClass.DocumentId });
                }
                break;
            case var val when val == ddClass.AdParSoilFertOrganic:
                collectionName = dbClass.SoilOrganicFertCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.OrganicFertClass>();
                    genericModels.Add(new GenericModel() { Name=collectionName+ddClass.Separetor+ppClass.OrganicFert+ddClass.Separetor+"OrganicFert"+ddClass.Separetor+ppClass.DocumentId });
                }
                break;
            case var val when val == ddClass.AdParSoilFertOrganicFrequency:
                collectionName = dbClass.SoilOrganicFertFrequencyCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.OrganicFertFrequencyClass>();
                    genericModels.Add(new GenericModel() { Name = collectionName + ddClass.Separetor + ppClass.Frequency + ddClass.Separetor + "Frequency" + ddClass.Separetor + ppClass.DocumentId });
                }
                break;
            case var val when val == ddClass.AdParSoilFertOrganicPeriod:
                collectionName = dbClass.SoilOrganicFertPeriodCollection;
                collection = await dbOps.GetWholeCollection(collectionName);
                foreach (var docSnap in collection.Documents)
                {
                    var ppClass = docSnap.ConvertTo<GeneralModelClass.OrganicFertPeriodClass>();
                    genericModels.Add(new GenericModel() { Name = collectionName + ddClass.Separetor + ppClass.Period + ddClass.Separetor + "Period" + ddClass.Separetor + ppClass.DocumentId });
                }
                break;
            default:
                break;
        }
        // The count check matters because a stale collection from an earlier load can be non-null
        // while nothing was added this time.
        if (collection != null && genericModels.Count>0)
        {
            // Outer grid: row 0, 60 high, holds the count badge and the add button; row 1 receives
            // the list spanning both columns.
            Grid DefinitionPageFormAddButton = new Grid
            {
                ColumnDefinitions=new ColumnDefinitionCollection(new ColumnDefinition(),
                new ColumnDefinition { Width=60,}),
                RowDefinitions=new RowDefinitionCollection(new RowDefinition { Height=60 },new RowDefinition()),
                BackgroundColor=Colors.AliceBlue
            };
            DefinitionPageFormAddButton.Add(new Frame
            {
                CornerRadius=5,HorizontalOptions=LayoutOptions.Start,BorderColor=Colors.Gray,BackgroundColor=Colors.LightGray,Margin=new Thickness(8),
                Padding=new Thickness(1),MinimumWidthRequest=55,
                Content=new Label { Text = genericModels.Count.ToString(),VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment=TextAlignment.Center, BackgroundColor = Colors.Transparent }
            }, 0, 0);
            ImageButton imageButton = new ImageButton { Source = "newform.ico", Padding=new Thickness(2) };
            // Passes only the collection name with no separators, unlike the row buttons, which
            // pass the full packed Name.
            imageButton.Clicked += async (s, e) => await Navigation.PushAsync(new Forms.ParameterForm(collectionName));
            DefinitionPageFormAddButton.Add(imageButton, 1); 

            VerticalStackLayout DefinitionPageFormStack = new VerticalStackLayout { BackgroundColor = Colors.GhostWhite};
            // Every Name shares the same collection prefix, so sorting the whole string orders
            // rows by the display value, with ties broken by the later segments.
            genericModels=genericModels.OrderBy(x=>x.Name).ToList();
            foreach (var item in genericModels)
            {
                // For single-field entries, index 1 is the display value and index 3 is the
                // document id.
                string[] arrValue = item.Name.Split(ddClass.Separetor);

                Grid DefinitionPageForm = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(),
                    new ColumnDefinition { Width = 60 }),
                    HeightRequest=60
                };
                var labelId=arrValue[1];
                // A forage-crop entry holds all its values in segment 1, so only the first one,
                // Product, is shown as the label.
                if (labelId.Contains(ddClass.SeparetorTwo)) 
                {
                    labelId = labelId.Split(ddClass.SeparetorTwo)[0];
                }
                DefinitionPageForm.Add(new Label
                {
                    Text = labelId,
                    Margin = new Thickness(15,0,0,0),
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                }, 0, 0);

                // The item captured here is a fresh variable on each foreach pass, so each button
                // opens its own entry.
                ImageButton imageButton2 = new ImageButton { ClassId = item.Name, Source = "settings.ico", Padding = new Thickness(8) };
                imageButton2.Clicked += async (s, e) => await Navigation.PushAsync(new Forms.ParameterForm(item.Name));
                DefinitionPageForm.Add(imageButton2, 1);

                DefinitionPageFormStack.Add(DefinitionPageForm);
                // A Line with no coordinates set, added after each row as a divider element.
                DefinitionPageFormStack.Add(new Microsoft.Maui.Controls.Shapes.Line { });
            }

            // The row and span are attached before Add, so the list goes into row 1 across both
            // columns rather than the default cell.
            DefinitionPageFormAddButton.SetRow(DefinitionPageFormStack, 1);
            DefinitionPageFormAddButton.SetColumnSpan(DefinitionPageFormStack, 2);
            DefinitionPageFormAddButton.Add(DefinitionPageFormStack);
            views.Content = DefinitionPageFormAddButton;
        }
        else
        {
            // NoResult is read as a three-element array used as the alert's title, message and
            // cancel text, in that order.
            var msgClass = new DefaultClass.MessageBoxClass();
            var arrMsg = msgClass.NoResult();
            await DisplayAlert(arrMsg[0], arrMsg[1], arrMsg[2]);
            // The page leaves itself after the alert, so an empty or unknown selection never shows
            // an empty list.
            await Navigation.PopAsync();
        }
    }

    /// <summary>
    /// Appearing fires again when a pushed ParameterForm is popped, which reloads the list.
    /// SetDatas is started without being awaited.
    /// </summary>
    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        SetDatas();
    }
}
