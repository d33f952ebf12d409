// Stand-in for Microsoft.Maui.Storage FileSystem, FilePicker and FileResult (MAUI Essentials).
namespace Microsoft.Maui.Storage;

public interface IFileSystem
{
    string AppDataDirectory { get; }
    string CacheDirectory { get; }
    Task<Stream> OpenAppPackageFileAsync(string filename);
}

public static class FileSystem
{
    public static IFileSystem Current { get; } = new FileSystemImplementation();
    public static string AppDataDirectory => Current.AppDataDirectory;
    public static string CacheDirectory => Current.CacheDirectory;

    sealed class FileSystemImplementation : IFileSystem
    {
        public string AppDataDirectory => StandIn.DataDirectory;
        /// <summary>
        /// Unlike the platform cache folder, this is a "cache" folder under the data directory,
        /// created if absent on every read.
        /// </summary>
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(StandIn.DataDirectory, "cache")).FullName;

        // The app's Resources/Raw files are copied to <output>/Resources/Raw by the build.
        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Resources", "Raw", filename)));
    }
}

public class FileBase
{
    public FileBase(string fullPath)
    {
        FullPath = fullPath;
        FileName = Path.GetFileName(fullPath);
    }

    public string FullPath { get; }
    public string FileName { get; set; }
    public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
}

public class FileResult : FileBase
{
    public FileResult(string fullPath) : base(fullPath) { }

    /// <summary>The file StandIn.PickedFile names, or null when none is named (the user cancelled).</summary>
    internal static FileResult Picked() => StandIn.PickedFile == null ? null : new FileResult(StandIn.PickedFile);
}

public class PickOptions
{
    public string PickerTitle { get; set; }
}

public interface IFilePicker
{
    Task<FileResult> PickAsync(PickOptions options = null);
}

public static class FilePicker
{
    public static IFilePicker Default { get; } = new FilePickerImplementation();

    sealed class FilePickerImplementation : IFilePicker
    {
        public Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult(FileResult.Picked());
    }
}
