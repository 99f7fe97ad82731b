using System.Net;
using System.Net.Sockets;
using GARTARO.C1.IdentityManagement.Interfaces;

namespace GARTARO.C1.IdentityManagement;

internal static class NetworkStatusHelper
{
    /// <summary>
    /// True when the host name resolves to an address, false when the look-up fails.
    /// </summary>
    internal static bool IsConnectedToNetwork(IIdentityAnalyticsReporter argReporter, string argHost)
    {
        try
        {
            return Dns.GetHostAddresses(argHost).Length > 0;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
