// Stand-in for ZXing.Net.Maui (BarcodeFormat, BarcodeReaderOptions, BarcodeResult, BarcodeDetectionEventArgs, CameraLocation).
namespace ZXing.Net.Maui;

[Flags]
public enum BarcodeFormat
{
    Aztec = 1,
    Code128 = 16,
    DataMatrix = 32,
    Ean13 = 128,
    Pdf417 = 1024,
    QrCode = 2048,
    UpcA = 16384,
}

public enum CameraLocation { Rear, Front }

public record BarcodeReaderOptions
{
    public BarcodeFormat Formats { get; init; }
    public bool AutoRotate { get; init; }
    public bool Multiple { get; init; }
    public bool TryHarder { get; init; }
}

public class BarcodeResult
{
    public BarcodeResult(string value, BarcodeFormat format) { Value = value; Format = format; }

    public string Value { get; set; }
    public BarcodeFormat Format { get; set; }
}

public class BarcodeDetectionEventArgs : EventArgs
{
    public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

    public BarcodeResult[] Results { get; }
}
