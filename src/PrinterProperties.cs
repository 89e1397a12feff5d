using System.IO;
using System.Reflection;
using PaperCutPrinterInstallation.ViewModels;

namespace PaperCutPrinterInstallation
{
    /// <summary>
    /// Reads printer constants from Definitions by field name, so the selected printer type and OS
    /// decide which fields apply.
    /// </summary>
    internal static class PrinterProperties
    {
        internal static Definitions.PrinterType PrinterType { get; private set; }
        private static Definitions.OS OS;

        internal static void SetPrinterType(Definitions.PrinterType printerType)
        {
            PrinterType = printerType;
        }

        internal static void SetOS(Definitions.OS os)
        {
            OS = os;
        }

        /// <summary>
        /// The field name is built from the prefix, then the OS name when includeOS is true, then
        /// the printer type name. A missing field gives default: null for strings and 0 for ints.
        /// </summary>
        private static T? GetCustomFieldValue<T>(string fieldName, bool includeOS = true)
        {
            var fullFieldName = fieldName + (includeOS ? OS.ToString() : string.Empty) + PrinterType.ToString();
            var field = typeof(Definitions).GetField(fullFieldName, BindingFlags.Static | BindingFlags.NonPublic);
            var value = field?.GetValue(null);
            // This cast throws when the field exists but holds another type than T.
            return value is null ? default : (T)value;
        }

        /// <summary>
        /// The environment variable PAPERCUT_SERVER (e.g. http://127.0.0.1:9180), when set, gives
        /// the scheme, host and port of the server URLs; their path and query stay.
        /// </summary>
        private static string? OnConfiguredServer(string? url)
        {
            var server = Environment.GetEnvironmentVariable("PAPERCUT_SERVER");
            return server.IsNullOrEmpty() || url is null ? url : new Uri(new Uri(server!), new Uri(url).PathAndQuery).AbsoluteUri;
        }

        internal static string? GetApiCallUrl => OnConfiguredServer(GetCustomFieldValue<string>("ApiCallUrl", false));
        internal static string? GetDriverDownloadUrl => OnConfiguredServer(GetCustomFieldValue<string>("DriverUrl"));
        internal static string? GetDriverFileName => GetCustomFieldValue<string>("DriverFileName");
        internal static string? GetDriverFilePath => GetCustomFieldValue<string>("DriverFilePath");
        /// <summary>
        /// Throws when either field is missing, because Path.Combine rejects null.
        /// </summary>
        internal static string GetDriverFileFullName => Path.Combine(GetDriverFilePath!, GetDriverFileName!);
        internal static string? GetName => GetCustomFieldValue<string>("PrinterName", false);
        internal static string? GetNameLegacy => GetCustomFieldValue<string>("PrinterNameLegacy", false);
        internal static string? GetDriverName => GetCustomFieldValue<string>("PrinterDriverName", false);
        internal static string? GetDriverExtractionPath => GetCustomFieldValue<string>("PrinterDriverExtractionPath", false);
        internal static int GetMajorVersion => GetCustomFieldValue<int>("CurrentMajorDriverVersion");
        internal static int GetMinorVersion => GetCustomFieldValue<int>("CurrentMinorDriverVersion");
        internal static string GetPrinterDescription => PrinterType.GetDescription();
        internal static string? GetDriverMacPackageName => GetCustomFieldValue<string>("DriverPackageName");
    }
}
