// Stand-in for Microsoft.Maui.ApplicationModel.DataTransfer.Share (MAUI Essentials): writes what it is asked to share.
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.ApplicationModel.DataTransfer;

public class ShareFile
{
    public ShareFile(string fullPath) => FullPath = fullPath;
    public string FullPath { get; }
}

public abstract class ShareRequestBase
{
    public string Title { get; set; }
    public Rect PresentationSourceBounds { get; set; } = Rect.Zero;
}

public class ShareFileRequest : ShareRequestBase
{
    public ShareFile File { get; set; }
}

public interface IShare
{
    Task RequestAsync(ShareFileRequest request);
}

public static class Share
{
    public static IShare Default { get; } = new ShareImplementation();

    sealed class ShareImplementation : IShare
    {
        public Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null) throw new ArgumentNullException(nameof(request), "No file to share.");
            // No share sheet is shown; only the file path is passed to StandIn.Open.
            StandIn.Open("SHARE", request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}
