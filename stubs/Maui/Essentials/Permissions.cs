// Stand-in for Microsoft.Maui.ApplicationModel.Permissions and its exceptions (MAUI Essentials): every permission is granted.
namespace Microsoft.Maui.ApplicationModel;

public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

public static class Permissions
{
    public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().CheckStatusAsync();

    public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().RequestAsync();

    public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().ShouldShowRationale();

    /// <summary>The stand-in device has granted every permission the app declares.</summary>
    public abstract class BasePermission
    {
        public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
        /// <summary>
        /// Shows no prompt; it returns the check result, which is always Granted here.
        /// </summary>
        public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        public virtual bool ShouldShowRationale() => false;
    }

    public class Camera : BasePermission { }
    public class Flashlight : BasePermission { }
    public class LocationWhenInUse : BasePermission { }
    public class StorageRead : BasePermission { }
}

public class PermissionException : UnauthorizedAccessException
{
    public PermissionException(string message) : base(message) { }
}

public class FeatureNotSupportedException : NotSupportedException
{
    public FeatureNotSupportedException() { }
    public FeatureNotSupportedException(string message) : base(message) { }
}
