/*
 * Creates HTTP clients whose TLS check accepts a server certificate only when no policy error is
 * reported, logging the reason for the common failures.
 */
using GARTARO.C1.Framework;
using System.Net.Http;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Http handler for server requests.
/// </summary>
public sealed class HttpHandler
{
    /// <summary>
    /// Each call builds a new client and handler, and ConnectionClose adds a Connection: close
    /// header to every request sent through it.
    /// </summary>
    public static HttpClient CreateClientHandler()
    {
        // Initializate http handler.
        HttpClient httpClient = new HttpClient(new HttpClientHandler()
        {
            ServerCertificateCustomValidationCallback = OnServerCertificateCustomValidation
        });

        // If you set this to true, server will try to close connection after first request.
        httpClient.DefaultRequestHeaders.ConnectionClose = true;
        return httpClient;
    }

    private static bool OnServerCertificateCustomValidation(object argSender, System.Security.Cryptography.X509Certificates.X509Certificate argCert, System.Security.Cryptography.X509Certificates.X509Chain argChain, System.Net.Security.SslPolicyErrors argPolicyErrors)
    {
        if (argPolicyErrors == System.Net.Security.SslPolicyErrors.None)
        {
            return true;
        }

        // Combined errors, such as a name mismatch together with chain errors, match neither
        // branch and are rejected without a log line.
        if (argPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch || argPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)
        {
            Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager, $"Certificate validation error occured in {nameof(HttpClient)}. " +
                $"Validation error: {argPolicyErrors}");
        }
        else if (argPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
        {
            // Writes a line for each status the chain reports.
            foreach (var status in argChain.ChainStatus)
            {
                Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager, "Certificate validation chain error occured: " + status.StatusInformation);
            }
        }

        return false;
    }
}
