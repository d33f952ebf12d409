// Stand-in for ZXing.Net.Maui.Controls.CameraBarcodeReaderView: no camera; a barcode is detected when the host or a test calls Detect.
using Microsoft.Maui.Controls;

namespace ZXing.Net.Maui.Controls;

public class CameraBarcodeReaderView : View
{
    public static readonly BindableProperty IsDetectingProperty =
        BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

    public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

    public BarcodeReaderOptions Options { get; set; }
    public CameraLocation CameraLocation { get; set; } = CameraLocation.Rear;
    public bool IsTorchOn { get; set; }

    public bool IsDetecting
    {
        get => (bool)GetValue(IsDetectingProperty);
        set => SetValue(IsDetectingProperty, value);
    }

    public void AutoFocus() { }

    /// <summary>Stub-only: the camera "sees" a barcode. Raises BarcodesDetected while IsDetecting is on and the format is one of Options.Formats (all when unset).</summary>
    public void Detect(string value, BarcodeFormat format = BarcodeFormat.QrCode)
    {
        if (!IsDetecting) return;
        var formats = Options?.Formats ?? 0;
        if (formats != 0 && (formats & format) == 0) return;
        BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(new[] { new BarcodeResult(value, format) }));
    }
}
