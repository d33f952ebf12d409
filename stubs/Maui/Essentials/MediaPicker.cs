// Stand-in for Microsoft.Maui.Media.MediaPicker (MAUI Essentials): returns the file StandIn.PickedFile names; opening the camera is recorded in StandIn.Opened.
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media;

public class MediaPickerOptions
{
    public string Title { get; set; }
}

public interface IMediaPicker
{
    bool IsCaptureSupported { get; }
    Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null);
    Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null);
}

public static class MediaPicker
{
    public static IMediaPicker Default { get; } = new MediaPickerImplementation();
    public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Default.PickPhotoAsync(options);

    sealed class MediaPickerImplementation : IMediaPicker
    {
        public bool IsCaptureSupported => true;
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(FileResult.Picked());
        /// <summary>
        /// Captures nothing: after recording the request, it returns the same file PickPhotoAsync
        /// would.
        /// </summary>
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) { StandIn.Open("CAMERA", "capture photo"); return Task.FromResult(FileResult.Picked()); }
    }
}
