// Stand-in for the phone plug-in Plugin.Connectivity (not served here): only the members the app calls.
// IsConnected tells the machine's network state.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
