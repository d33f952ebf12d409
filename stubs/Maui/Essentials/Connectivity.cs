// Stand-in for Microsoft.Maui.Networking.Connectivity (MAUI Essentials): online unless StandIn.Offline.
namespace Microsoft.Maui.Networking;

public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

public interface IConnectivity
{
    NetworkAccess NetworkAccess { get; }
}

public static class Connectivity
{
    public static IConnectivity Current { get; } = new ConnectivityImplementation();
    public static NetworkAccess NetworkAccess => Current.NetworkAccess;

    sealed class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// Never reports Local or ConstrainedInternet, only None or Internet.
        /// </summary>
        public NetworkAccess NetworkAccess => StandIn.Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }
}
