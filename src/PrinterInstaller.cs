/*
 * Installs a print queue for the configured printer on Windows or macOS, and checks whether it or
 * its legacy-named queue already exists, by running PowerShell, rundll32, reg.exe, lpadmin and
 * lpstat through ConsoleHandler and reading their output. Queue names come from PrinterProperties
 * plus a per-user suffix fixed in the constructor. On Windows, CreateSettings fills a registry
 * template with PrinterName and imports it, and CheckIsSettingsSetWindows confirms that the key
 * named in that file exists. The methods report failure by returning false and leaving a message
 * or tool output in LastResult.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace PaperCutPrinterInstallation
{
    internal class PrinterInstaller
    {
        /// <summary>
        /// For example, with username "user@domain" and base name "Follow Me", the queue name is
        /// "Follow Me user".
        /// </summary>
        internal string PrinterName => PrinterProperties.GetName + printerPostfix;
        internal string PrinterDriverName => PrinterProperties.GetDriverName;
        internal string PrinterDriverPathMac => PrinterProperties.GetDriverFileFullName;
        /// <summary>
        /// lpadmin gets this name unquoted after -p, so every space is removed: "Follow Me user"
        /// becomes "FollowMeuser".
        /// </summary>
        internal string PrinterNameMac => PrinterName.Trim(' ').Replace(" ", "");
        /// <summary>
        /// Only some paths write this, so after a successful call it can still hold text from an
        /// earlier one.
        /// </summary>
        internal string LastResult { get; private set; } = string.Empty;
        private string printerPostfix = string.Empty;

        public PrinterInstaller(string username)
        {
            // Only the part before the first '@' is kept, with a leading space; a username without
            // '@' is used whole, and an empty one adds no suffix.
            printerPostfix = username.IsNotNullOrEmpty() ? " " + username.Split('@').First() : string.Empty;
        }

        /// <summary>
        /// Writes the template through PrinterSettings, then has PowerShell replace
        /// PRINTERNAMEVARIABLE with PrinterName and save the result to the same TEMP path as
        /// ConfigExportFilePath. If no template path comes back, nothing is written and any earlier
        /// export file stays.
        /// </summary>
        private async Task CreateRegFileFromTemplate()
        {
            string tmpDir = Environment.GetEnvironmentVariable("TEMP");
            string configExportPath = $"{tmpDir}\\{ConfigExportFileName}";

            ConsoleHandler consoleHandler = new();
            PrinterSettings pSet = new ();
            string? regFileTemplatePath = pSet.CreateSettingsFile();

            if (regFileTemplatePath.IsNotNullOrEmpty())
            {
                // The paths and names are inside single-quoted PowerShell literals, so
                // QuotePowerShell doubles any apostrophe they contain.
                ProcessStartInfo processStartInfo = consoleHandler.GetPowerShellStartInfo($"(Get-Content -Path '{QuotePowerShell(regFileTemplatePath)}').Replace('PRINTERNAMEVARIABLE','{QuotePowerShell(PrinterName)}') | Set-Content -Path '{QuotePowerShell(configExportPath)}' -Force;");
                await consoleHandler.GetShellResult(processStartInfo, false);
            }
        }

        [SupportedOSPlatform("windows")]
        internal async Task<bool> InstallWindows(string? ippPath)
        {
            try
            {
                if (ippPath.IsNotNullOrEmpty())
                {
                    ConsoleHandler consoleHandler = new();
                    // Asks PowerShell for the INF path of the installed driver. File.Exists
                    // returns false for null or empty output, so a missing driver leads to the
                    // not-found message.
                    var processStartInfo = consoleHandler.GetPowerShellStartInfo($"Get-PrinterDriver '{QuotePowerShell(PrinterDriverName)}' | Select-Object -ExpandProperty InfPath");
                    string? driverPath = await consoleHandler.GetShellResult(processStartInfo, false);

                    if (File.Exists(driverPath))
                    {
                        // PrintUIEntry /if installs the queue from that INF, with the IPP path as
                        // port, the driver name as model and PrinterName as the queue name.
                        processStartInfo = consoleHandler.GetShellStartInfo("rundll32", $"printui.dll,PrintUIEntry /if /f \"{driverPath}\" /r \"{ippPath}\" /m \"{PrinterDriverName}\" /b \"{PrinterName}\" /n \"{PrinterName}\" /q /Y /z /u /x");
                        string? result = await consoleHandler.GetShellResult(processStartInfo, false);
                        if (result is not null)
                        {
                            LastResult = result;
                        }

                        // True is returned once the command has run; whether the queue now exists
                        // is not checked here.
                        return true;
                    }
                    else
                    {
                        LastResult = "Aktueller treiber nicht gefunden";
                    }
                }
                else
                {
                    LastResult = "Kein Druckerpfad gefunden";
                }
            }
            catch (Exception e)
            {
                LastResult = e.Message;
            }

            return false;
        }
        [SupportedOSPlatform("macos")]
        internal async Task<bool> InstallMac(string? ippPath)
        {
            try
            {
                if (ippPath.IsNotNullOrEmpty())
                {
                    ConsoleHandler consoleHandler = new ();

                    var processStartInfo = consoleHandler.GetShellStartInfo("lpadmin", $"-p {PrinterNameMac} -D \"{PrinterName}\" -L \"Office\" -o printer-is-shared=false -E -v {ippPath} -P \"{PrinterDriverPathMac}\"");
                    string? result = await consoleHandler.GetShellResult(processStartInfo, false);
                        
                    // Any lpadmin output is kept for display, but success is decided by the lpstat
                    // check below.
                    if (result.IsNotNullOrEmpty())
                    {
                        LastResult = result;
                    }

                    return await CheckIsInstalledMac();
                }
                else
                {
                    LastResult = "Kein Druckerpfad gefunden";
                }
            }
            catch (Exception e)
            {
                LastResult = e.Message;
            }

            return false;
        }

        [SupportedOSPlatform("windows")]
        internal async Task<bool> CheckIsInstalledWindows()
        {
            var installed = await CheckIsInstalledWindows(PrinterName);

            if (!installed)
            {
                // Also accepts a queue installed under the legacy base name, with the same user
                // suffix.
                installed = await CheckIsInstalledWindows(PrinterProperties.GetNameLegacy + printerPostfix);
            }

            return installed;
        }

        internal static async Task<bool> CheckIsInstalledWindows(string name)
        {
            ConsoleHandler consoleHandler = new ();
            // With SilentlyContinue, a missing printer prints nothing. Out-String adds a line
            // break, which the Trim below removes before the exact, case-sensitive comparison.
            var processStartInfo = consoleHandler.GetPowerShellStartInfo($"Get-Printer -Name '{QuotePowerShell(name)}' -ErrorAction SilentlyContinue | Select -ExpandProperty Name | Out-String");
            string? result = await consoleHandler.GetShellResult(processStartInfo, false);

            return result is not null && result.Trim("\r\n".ToCharArray()) == name;
        }

        [SupportedOSPlatform("macos")]
        internal async Task<bool> CheckIsInstalledMac()
        {
            var installed = await CheckIsInstalledMac(PrinterNameMac);

            if (!installed)
            {
                // The legacy macOS name is the legacy base name with its spaces removed and no
                // user suffix.
                installed = await CheckIsInstalledMac(PrinterProperties.GetNameLegacy.Trim(' ').Replace(" ", ""));
            }

            return installed;
        }

        private async Task<bool> CheckIsInstalledMac(string name)
        {
            ConsoleHandler consoleHandler = new ();
            var processStartInfo = consoleHandler.GetShellStartInfo("lpstat", "-p");
            string? result = await consoleHandler.GetShellResult(processStartInfo, false);
            // lpstat output that mentions an error is stored, but the lookup below still runs on
            // it.
            if (result?.Contains("error", StringComparison.OrdinalIgnoreCase) == true)
            {
                LastResult = result;
            }
            // The name must stand as a whole word in the lpstat listing, so a queue whose name
            // only contains this one does not match.
            return result?.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Contains(name) ?? false;
        }

        [SupportedOSPlatform("windows")]
        internal async Task<bool> CheckIsSettingsSetWindows()
        {
            // The export file is created only if it is missing, so an existing printconfig.reg
            // from an earlier run is reused as it is.
            if (!File.Exists(ConfigExportFilePath))
            {
                await CreateRegFileFromTemplate();
            }

            try
            {
                // Takes the first key header, e.g. "[HKEY_LOCAL_MACHINE\SOFTWARE\X]", strips the
                // brackets and the hive prefix, and opens "SOFTWARE\X" under LocalMachine. The
                // result is true when that key exists, whatever its values. A missing file throws
                // inside the try and its message goes to LastResult.
                string? keyLine = File.ReadAllLines(ConfigExportFilePath).FirstOrDefault(l => l.StartsWith("[HKEY"));

                if (keyLine is not null)
                {
                    // Only the HKEY_LOCAL_MACHINE prefix is removed, so a header for another hive
                    // keeps its prefix and is not found.
                    var subkey = keyLine.Trim(new[] { '[', ']' }).Replace("HKEY_LOCAL_MACHINE\\", "");

                    return Registry.LocalMachine.OpenSubKey(subkey) is not null;
                }
            }
            catch (Exception e)
            {
                LastResult = e.Message;
            }

            return false;
        }
        private const string ConfigExportFileName = "printconfig.reg";
        /// <summary>
        /// This path is read from TEMP once; CreateRegFileFromTemplate builds the same path again
        /// on its own.
        /// </summary>
        private static readonly string ConfigExportFilePath = Environment.GetEnvironmentVariable("TEMP") + $"\\{ConfigExportFileName}";

        [SupportedOSPlatform("windows")]
        internal async Task<bool> CreateSettings()
        {
            try
            {
                await CreateRegFileFromTemplate();
                ConsoleHandler consoleHandler = new ();
                // /reg:64 imports into the 64-bit registry view.
                var processStartInfo = consoleHandler.GetShellStartInfo("reg.exe", $"import \"{ConfigExportFilePath}\" /reg:64");
                string? result = await consoleHandler.GetShellResult(processStartInfo);
                
                // The import output is kept, but the key check decides the result and can
                // overwrite LastResult.
                LastResult = result ?? string.Empty;

                return await CheckIsSettingsSetWindows();
            }
            catch (Exception e)
            {
                // The inner exception message, when present, is appended directly with no
                // separator.
                LastResult = e.Message + e.InnerException?.Message;
            }

            return false;
        }

        /// <summary>
        /// For example "Printer's" becomes "Printer''s"; null becomes an empty string.
        /// </summary>
        private static string QuotePowerShell(string? value) => (value ?? string.Empty).Replace("'", "''");
    }
}
