using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZentaRa.AppPages.DefaultView;

public class LanvolixHeaderView : StackLayout
{
    public LanvolixHeaderView()
	{
		// Inicializar la vista de forma programática
		InitializeComponent();
	}

	private void InitializeComponent()
	{
        // Crear el StackLayout
        var stackLayout = new StackLayout
        {
            BackgroundColor = new Color(0f / 255f, 119f / 255f, 190f / 255f),
            Orientation = StackOrientation.Horizontal
        };

        // Crear los Labels
        var lbTitle = new Label
        {
            Text = "TelviVik Digital Form",
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontSize = 25,
            HeightRequest = 60,
            FontAttributes = FontAttributes.Italic
        };

        // Agregar los Labels al StackLayout
        stackLayout.Children.Add(lbTitle);

        // Agregar el StackLayout a la vista principal
        this.Children.Add(stackLayout);
    }
}
