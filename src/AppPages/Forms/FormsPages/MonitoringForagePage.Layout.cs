/*
 * Builds the sample-entry form in code: a hidden outer border holds a vertical stack of grids for
 * the header, sample date, product details, requested analyses with a nested toxin panel, and
 * notes. Most inputs bind IsEnabled to the hidden ckbEnable checkbox, so setting its IsChecked
 * locks or unlocks the whole form at once. Data controls bind by path to the BindingContext, and
 * events are wired to the class's handlers.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZentaRa.AppPages.Forms.FormsPages
{
    public partial class MonitoringForagePage : ContentView
    {
        #region DICHIARAZIONE VARIABILI
        /// <summary>
        /// Created with IsVisible false, so nothing shows until something else makes it visible.
        /// </summary>
        private Border frmGlobal;
        private Label lblId;
        /// <summary>
        /// Never shown; it acts only as the source of every BindEnabled binding.
        /// </summary>
        private CheckBox ckbEnable;
        private Grid gridIntestation;
        private ImageButton btnSearchCompany;
        private Border frmCompanyName;
        private Label txtCompanyName;
        private ImageButton btnCamera;
        private Border frmReference;
        private Entry txtReference;
        private DatePicker dtpSampleDate;
        private Button btnProduct;
        private Button btnIbridVariety;
        private Picker pckSawing;
        private Picker pckConcervationMethod;
        private Switch ckbInoculant;
        private Button btnMicrobiologicAddittiv;
        private Switch ckbIrrigated;
        private Switch ckbPiralid;
        private Picker pckFarmType;
        private Grid grid;
        private Label lblNutrizional;
        private Switch ckbNutrizional;
        private Label lblDigNDF;
        private Switch ckbDigNDF;
        private Label lblBiogas;
        private Switch ckbBiogas;
        private Label lblSieving;
        private Switch ckbSieving;
        private Label lblMinerals;
        private Switch ckbMinerals;
        private Label lblNitrates;
        private Switch ckbNitrates;
        private Border frmTox;
        private Switch ckbAfla;
        private Switch ckbDon;
        private Switch ckbFumo;
        private Switch ckbZeara;
        private Editor lblNote;
        #endregion

        #region FORM DI INTESTAZIONE
        private void InitializeComponent()
        {
            Style gridStyle = FindStyle("gridStyleForms");

            var layout = new VerticalStackLayout
            {
                BackgroundColor = Colors.LightGray,
                Spacing = 10
            };

            //------------ID---------------//
            lblId = new Label { IsVisible = false };
            lblId.SetBinding(Label.TextProperty, "Id");
            layout.Children.Add(lblId);

            //------------ENABLE CONTROLLER---------------//
            ckbEnable = new CheckBox { IsVisible = false };
            layout.Children.Add(ckbEnable);

            void BindEnabled(VisualElement element) =>
                element.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(CheckBox.IsChecked), source: ckbEnable));

            Label CreateRowLabel(string text) => new Label
            {
                Text = text,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };

            Switch CreateSwitch(string path)
            {
                var toggle = new Switch();
                toggle.SetBinding(Switch.IsToggledProperty, path);
                toggle.Toggled += Switch_Toggled;
                BindEnabled(toggle);
                return toggle;
            }

            //---------------------CLASSE PER NOME COMPAGNIA e ADD COMPANY----------------------//
            gridIntestation = new Grid
            {
                RowDefinitions = { new RowDefinition(new GridLength(45)), new RowDefinition(new GridLength(45)) },
                ColumnDefinitions = { new ColumnDefinition(new GridLength(55)), new ColumnDefinition(GridLength.Star) },
                Style = gridStyle
            };
            gridIntestation.SizeChanged += gridIntestation_SizeChanged;

            //---------------------BUTTON COMPANY-----------------------//
            btnSearchCompany = new ImageButton
            {
                Source = ImageSource.FromFile("search.ico"),
                Margin = new Thickness(0, 0, 10, 0)
            };
            btnSearchCompany.Clicked += btnSearchCompany_Clicked;
            BindEnabled(btnSearchCompany);
            gridIntestation.Children.Add(Place(btnSearchCompany, 0, 0));

            //---------------------EDITOR NUMERO E NOME COMPAGNIA-----------------------//
            txtCompanyName = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            frmCompanyName = new Border
            {
                Padding = new Thickness(5, 1, 5, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.GhostWhite,
                Content = txtCompanyName
            };
            //----------------ISTANZA del TAPGESTURE-------------------//
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapGestureRecognizer_Tapped;
            frmCompanyName.GestureRecognizers.Add(tapGesture);
            gridIntestation.Children.Add(Place(frmCompanyName, 0, 1));

            //---------------------BUTTON BARCODE e ADD BARCODE-----------------------//
            btnCamera = new ImageButton
            {
                Source = ImageSource.FromFile("qrcode.ico"),
                Margin = new Thickness(0, 0, 10, 0)
            };
            btnCamera.Clicked += btnCamera_Clicked;
            BindEnabled(btnCamera);
            gridIntestation.Children.Add(Place(btnCamera, 1, 0));

            txtReference = new Entry
            {
                Placeholder = "Codice Campione..",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtReference.SetBinding(Entry.TextProperty, "Reference");
            //---------------------CONDIZIONE PER L ABILITAZIONE DEL ENTRY E DEL BUTTON BARCODE-----------------------//
            BindEnabled(txtReference);
            frmReference = new Border
            {
                Padding = new Thickness(5, 0, 5, 0),
                HorizontalOptions = LayoutOptions.Fill,
                Content = txtReference
            };
            gridIntestation.Children.Add(Place(frmReference, 2, 1));
            layout.Children.Add(gridIntestation);

            //-----------------DATE, ADD SAMPLE DATE-----------------------//
            var dateGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
                Style = gridStyle
            };
            dateGrid.Children.Add(Place(new Label { Text = "Data campione: ", VerticalTextAlignment = TextAlignment.Center }, 0, 0));

            dtpSampleDate = new DatePicker { WidthRequest = 100, HorizontalOptions = LayoutOptions.EndAndExpand };
            dtpSampleDate.SetBinding(DatePicker.DateProperty, "Samples_Date");
            //---------------------CONDIZIONE PER L ABILITAZIONE ENTRY-----------------------//
            BindEnabled(dtpSampleDate);
            dateGrid.Children.Add(Place(dtpSampleDate, 0, 1));
            layout.Children.Add(dateGrid);

            //-----------------ADD AND CHANGE PRODUCT, HIBRIT-----------------------//
            var productGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) },
                Style = gridStyle
            };
            for (int row = 0; row < 9; row++)
                productGrid.RowDefinitions.Add(new RowDefinition(new GridLength(40)));

            productGrid.Children.Add(Place(new Label { Text = "Prodotto: ", VerticalTextAlignment = TextAlignment.Center }, 0, 0));
            //BUTTON PRODUCT
            btnProduct = new Button { Style = FindStyle("btnForCallingList") };
            BindEnabled(btnProduct);
            btnProduct.Clicked += btnProduct_Clicked;
            productGrid.Children.Add(Place(btnProduct, 0, 1));

            productGrid.Children.Add(Place(new Label { Text = "Ibrido/Varietà: ", VerticalTextAlignment = TextAlignment.Center }, 1, 0));
            //BUTTON HIBRIT
            btnIbridVariety = new Button { Text = "Ibrido/Varietà", Style = FindStyle("btnForCallingList") };
            BindEnabled(btnIbridVariety);
            btnIbridVariety.Clicked += btnIbridVariety_Clicked;
            productGrid.Children.Add(Place(btnIbridVariety, 1, 1));

            productGrid.Children.Add(Place(new Label { Text = "Semina: ", VerticalTextAlignment = TextAlignment.Center }, 2, 0));
            //PICKER SAWING
            pckSawing = new Picker
            {
                Title = "Semina",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            BindEnabled(pckSawing);
            productGrid.Children.Add(Place(pckSawing, 2, 1));

            productGrid.Children.Add(Place(new Label { Text = "Metodo di conservazione: ", VerticalTextAlignment = TextAlignment.Center }, 3, 0));
            //PICKER CONSERVATION METHOD
            pckConcervationMethod = new Picker
            {
                Title = "Metodo",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            BindEnabled(pckConcervationMethod);
            productGrid.Children.Add(Place(pckConcervationMethod, 3, 1));

            //------------CHECKBOX INOCULANT------------//
            productGrid.Children.Add(Place(CreateRowLabel("Trattamento Inoculo"), 4, 0));
            ckbInoculant = CreateSwitch("IfInoculant");
            productGrid.Children.Add(Place(ckbInoculant, 4, 1));

            //Riga 5
            productGrid.Children.Add(Place(new Label { Text = "Addittivo Microbiologico: ", VerticalTextAlignment = TextAlignment.Center }, 5, 0));
            btnMicrobiologicAddittiv = new Button { Style = FindStyle("btnForCallingList") };
            BindEnabled(btnMicrobiologicAddittiv);
            btnMicrobiologicAddittiv.Clicked += btnMicrobiologicAddittiv_Clicked;
            productGrid.Children.Add(Place(btnMicrobiologicAddittiv, 5, 1));

            //Riga 6
            productGrid.Children.Add(Place(CreateRowLabel("Irrigazione"), 6, 0));
            ckbIrrigated = CreateSwitch("IfIrrigated");
            productGrid.Children.Add(Place(ckbIrrigated, 6, 1));

            //Riga 7
            productGrid.Children.Add(Place(CreateRowLabel("Trattamento piralide"), 7, 0));
            ckbPiralid = CreateSwitch("IfPiralid");
            productGrid.Children.Add(Place(ckbPiralid, 7, 1));

            //Riga 8
            productGrid.Children.Add(Place(new Label { Text = "Tipo di allevamento: ", VerticalTextAlignment = TextAlignment.Center }, 8, 0));
            pckFarmType = new Picker
            {
                Title = "Allevamento",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            BindEnabled(pckFarmType);
            productGrid.Children.Add(Place(pckFarmType, 8, 1));
            layout.Children.Add(productGrid);

            //-----------------NUTRITIONAL DETAILS, ANALYSIS REQUEST-----------------------//
            // Dichiarazione della griglia
            grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(30)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(GridLength.Star)
                },
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) },
                Style = gridStyle
            };

            var lblAnalysis = new Label { Text = "Analisi richieste:", Margin = new Thickness(5) };
            Grid.SetRow(lblAnalysis, 0);
            Grid.SetColumnSpan(lblAnalysis, 2);
            grid.Children.Add(lblAnalysis);

            //---------------------RIGA 1 CHECKBOX CHIMICO NUTRIZIONALE-----------------------//
            lblNutrizional = CreateRowLabel("CHIMICO NUTRIZIONALE");
            grid.Children.Add(Place(lblNutrizional, 1, 0));
            ckbNutrizional = CreateSwitch("IfNutri");
            grid.Children.Add(Place(ckbNutrizional, 1, 1));

            //---------------------RIGA 2 CHECKBOX DIGERIBILITA_NDF-----------------------//
            lblDigNDF = CreateRowLabel("DIGERIBILITA' NDF");
            grid.Children.Add(Place(lblDigNDF, 2, 0));
            ckbDigNDF = CreateSwitch("IfDig");
            grid.Children.Add(Place(ckbDigNDF, 2, 1));

            //---------------------RIGA 3 CHECKBOX RESA_BIOGAS-----------------------//
            lblBiogas = CreateRowLabel("RESA BIOGAS");
            grid.Children.Add(Place(lblBiogas, 3, 0));
            ckbBiogas = CreateSwitch("IfBiogas");
            grid.Children.Add(Place(ckbBiogas, 3, 1));

            //---------------------RIGA 4 CHECKBOX SETACCIATURE-----------------------//
            lblSieving = CreateRowLabel("SETACCIATURE");
            grid.Children.Add(Place(lblSieving, 4, 0));
            ckbSieving = CreateSwitch("IfSieving");
            grid.Children.Add(Place(ckbSieving, 4, 1));

            //---------------------RIGA 5 CHECKBOX MINERALI-----------------------//
            lblMinerals = CreateRowLabel("MINERALI");
            grid.Children.Add(Place(lblMinerals, 5, 0));
            ckbMinerals = CreateSwitch("IfMinerals");
            grid.Children.Add(Place(ckbMinerals, 5, 1));

            //---------------------RIGA 6 CHECKBOX NITRATI-----------------------//
            lblNitrates = CreateRowLabel("NITRATI");
            grid.Children.Add(Place(lblNitrates, 6, 0));
            ckbNitrates = CreateSwitch("IfNitrates");
            grid.Children.Add(Place(ckbNitrates, 6, 1));

            //---------------------RIGA 7 CHECKBOX TOS - CONTROLLER-----------------------//
            var toxGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(20)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(new GridLength(40))
                },
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) },
                Style = gridStyle
            };
            toxGrid.Children.Add(Place(new Label { Text = "Tossine:" }, 0, 0));

            //------------------RIGA 1 CHECKBOX-------------------//
            toxGrid.Children.Add(Place(CreateRowLabel("AFLATOSSINE"), 1, 0));
            ckbAfla = CreateSwitch("IfAfla");
            toxGrid.Children.Add(Place(ckbAfla, 1, 1));

            //---------------------RIGA 2 CHECKBOX-------------------//
            var lblDon = CreateRowLabel("DON");
            BindEnabled(lblDon);
            toxGrid.Children.Add(Place(lblDon, 2, 0));
            ckbDon = CreateSwitch("IfDon");
            toxGrid.Children.Add(Place(ckbDon, 2, 1));

            //---------------------RIGA 3 CHECKBOX-------------------//
            toxGrid.Children.Add(Place(CreateRowLabel("FUMONISINE"), 3, 0));
            ckbFumo = CreateSwitch("IfFumo");
            toxGrid.Children.Add(Place(ckbFumo, 3, 1));

            //---------------------RIGA 4 CHECKBOX-------------------//
            toxGrid.Children.Add(Place(CreateRowLabel("ZEARALENONE"), 4, 0));
            ckbZeara = CreateSwitch("IfZeara");
            toxGrid.Children.Add(Place(ckbZeara, 4, 1));

            //------------- DIMENSIONE E FORMATTAZIONE FRAME----------------//
            frmTox = new Border
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                Content = toxGrid
            };
            Grid.SetRow(frmTox, 7);
            Grid.SetColumnSpan(frmTox, 2);
            grid.Children.Add(frmTox);
            layout.Children.Add(grid);

            var notesGrid = new Grid
            {
                RowDefinitions = { new RowDefinition(new GridLength(40)), new RowDefinition(GridLength.Star) },
                RowSpacing = 0,
                Style = gridStyle
            };
            notesGrid.Children.Add(Place(new Label { Text = "Note:" }, 0, 0));

            lblNote = new Editor
            {
                Placeholder = "Inserisci i commenti",
                MinimumHeightRequest = 100, // Imposta l'altezza minima desiderata
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            lblNote.SetBinding(Editor.TextProperty, "Notes");
            lblNote.Focused += lblNote_Focused;
            lblNote.Unfocused += lblNote_Unfocused;
            BindEnabled(lblNote);

            var notesBorder = new Border
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(8),
                Content = lblNote
            };
            notesGrid.Children.Add(Place(notesBorder, 1, 0));
            layout.Children.Add(notesGrid);

            //------------------------------ Incapsula i Grid in un Border -------------------------//
            frmGlobal = new Border
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(1),
                Stroke = Brush.Black,
                IsVisible = false,
                Content = layout
            };

            Content = frmGlobal;
        }

        /// <summary>
        /// Returns the same view so it can be positioned and added in one expression; the row comes
        /// before the column.
        /// </summary>
        private static T Place<T>(T view, int row, int column) where T : BindableObject
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            return view;
        }

        /// <summary>
        /// The view's own resources win over application-wide ones with the same key.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
        #endregion
    }
}
