
/*
 * Declares a private nested class inside the page whose only constructor does nothing.
 */
namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class NormailSoilFormPage : ContentView
{
    private sealed partial class hm
    {
        public hm()
        {
        }
    }
}
