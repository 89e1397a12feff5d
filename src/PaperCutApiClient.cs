/*
 * Fetches a printer URL over HTTP with Basic authentication and rewrites its scheme and port for
 * the current OS. Failures come back as text rather than as exceptions.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;

namespace PaperCutPrinterInstallation
{
    internal class PaperCutApiClient
    {
        internal async Task<string> GetUserPrinterUrl(string authString)
        {
            var result = string.Empty;
            try
            {
                var url = PrinterProperties.GetApiCallUrl;
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), authString);
                    result = (await client.GetStringAsync(url))
                        ?.Replace("http:", RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "ipp:" : "https:")
                        .Replace(":9163", (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) ? ":443" : "") ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Callers must check for the "Error: " prefix, since a failure returns an ordinary
                // string.
                result = $"Error: {ex.Message}";
            }
            return result;
        }
    }
}
