/*
 * Replaces the view's content with a single Label listing each form's Reference, one per line.
 */
using ZentaRa.Model;

namespace ZentaRa.Custom_class
{
    public class WaitingRoomCoil : ContentView
    {
        public void FormRecord(List<CommonFormModel> forms, string collectionName)
        {
            Content = new Label { Text = string.Join("\n", forms.Select(f => f.Reference)) };
        }
    }
}
