/*
 * Downloads and installs a printer driver on Linux, macOS or Windows, and checks whether it is
 * installed and which version it is. Each platform follows the same path: download to a temp
 * folder, install from there, then run the platform's check to get the result. On Linux only the
 * PPD file is downloaded. On macOS the downloaded package is opened with `open`. On Windows the
 * zip is extracted and its driver is added through pnputil and PowerShell. Failures and shell
 * output are stored in LastResult, which holds whatever was written last.
 */
using System.Diagnostics;
using System.IO.Compression;

namespace PaperCutPrinterInstallation
{
    internal class DriverInstaller
    {
        /// <summary>
        /// Holds the latest error text, shell output or success message from whichever install step
        /// ran last. It is overwritten, never appended to.
        /// </summary>
        internal string LastResult { get; private set; } = string.Empty;
        internal string GetLinuxDriverFilePath { get { string printerFileName = PrinterProperties.GetDriverFileName; return Path.Combine(TempPathLin, printerFileName); } }

        readonly string TempPathWin = Environment.ExpandEnvironmentVariables(@"%TEMP%");
        readonly string TempPathMac = Path.GetTempPath();
        readonly string TempPathLin = @"/tmp";





        // --  PUBLIC METHODS  --
        internal async Task<bool> CheckIsInstalledLinux()
        {
            // On Linux, "installed" means only that the downloaded PPD file exists in /tmp.
            // Nothing is registered with the print system.
            return File.Exists(GetLinuxDriverFilePath);
        }


        internal async Task<bool> CheckIsInstalledMac()
        {
            string printerTypeText = PrinterProperties.PrinterType.ToString();
            ConsoleHandler handler = new(); 
            ProcessStartInfo sInfo = handler.GetShellStartInfo("lpinfo", "-m");
            var result = await handler.GetShellResult(sInfo, false);
            // `lpinfo -m` lists the available driver models one per line. A case-insensitive
            // substring match on the printer type name is taken as proof that the driver is
            // present.
            return result.IsNotNullOrEmpty() && result.Contains(printerTypeText, StringComparison.CurrentCultureIgnoreCase);
        }
        internal async Task<string> GetDriverVersionMac()
        {
            string printerTypeText = PrinterProperties.PrinterType.ToString();
            ConsoleHandler handler = new(); 
            ProcessStartInfo sInfo = handler.GetShellStartInfo("lpinfo", "-m");
            var result = await handler.GetShellResult(sInfo, false);
            if (result.IsNotNullOrEmpty() && result.Contains(printerTypeText, StringComparison.CurrentCultureIgnoreCase))
            {
                // Takes the first model line that contains the printer type and returns its last
                // space-separated token as the version. For example, a line ending in "Model, 1.2"
                // yields "1.2".
                return result.Split(["\r\n", "\n"], StringSplitOptions.None).First(l => l.Contains(printerTypeText, StringComparison.InvariantCultureIgnoreCase)).Split(" ").Last();
            }
            return string.Empty;
        }


        internal async Task<bool> CheckIsInstalledWindows()
        {
            var driverName = PrinterProperties.GetDriverName;
            ConsoleHandler handler = new(); 
            // Single quotes in the name are doubled so it stays inside the PowerShell
            // single-quoted literal. SilentlyContinue turns a missing driver into empty output
            // instead of an error.
            ProcessStartInfo processStartInfo = handler.GetPowerShellStartInfo($"Get-PrinterDriver -Name '{driverName?.Replace("'", "''")}' -ErrorAction SilentlyContinue | Select -ExpandProperty Name | Out-String");
            var result = await handler.GetShellResult(processStartInfo, false);
            // Out-String appends line breaks, so CR and LF are trimmed before the exact,
            // case-sensitive comparison with the driver name.
            return result is not null && result.Trim("\r\n".ToCharArray()) == driverName;
        }
        internal async Task<string> GetDriverVersionWindows()
        {
            
            var driverName = PrinterProperties.GetDriverName;
            ConsoleHandler handler = new(); 
            ProcessStartInfo processStartInfo = handler.GetPowerShellStartInfo($"Get-PrinterDriver -Name '{driverName?.Replace("'", "''")}' | Select-Object @{{ n = 'DriverVersion'; e = {{$ver = $_.DriverVersion; (3..0 | ForEach-Object {{ ($ver -shr ($_ * 16)) -band 0xffff }}) -join '.';}}}} | Select-Object -ExpandProperty DriverVersion");
            var result = await handler.GetShellResult(processStartInfo, false);
            // Returns an empty string when the shell gives no result.
            return result?.TrimEnd("\n\r".ToCharArray()) ?? string.Empty;
        }


        internal async Task<bool> InstallLinux()
        {
            // DownloadDriver returns an empty string on failure and has already stored the error
            // in LastResult, so this just returns false.
            var filePath = await DownloadDriver();
            if (filePath.IsNotNullOrEmpty())
            {
                var message = $"Driver (PPD) downloaded to {filePath}.";
                LastResult = message;
                Console.WriteLine(message);
                return true;
            }
            return false;
        }
        internal async Task<bool> InstallMac()
        {
            var filePath = await DownloadDriverMac();


            if (filePath.IsNotNullOrEmpty())
            {
                // The result of InstallDriverMac is ignored. Success is judged by querying lpinfo
                // again afterwards.
                await InstallDriverMac();
            }

            return await CheckIsInstalledMac();
        }
        async Task<string> DownloadDriver()
        {
            try
            {
                var driverFileName = PrinterProperties.GetDriverFileName;
                var downloadUrl = PrinterProperties.GetDriverDownloadUrl;
                var filePath = Path.Combine(TempPathLin, driverFileName);

                using (var client = new HttpClient())
                {
                    using (var stream = await client.GetStreamAsync(downloadUrl))
                    {
                        // FileMode.Create replaces any earlier download with the same name.
                        // Returning inside the using blocks disposes the file stream, which
                        // flushes the file before the caller reads it.
                        using (var fileStream = new FileStream(filePath, FileMode.Create))
                        {
                            await stream.CopyToAsync(fileStream);
                            return filePath;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer and inner messages are joined without a separator. The empty string
                // returned below tells callers that the download failed.
                LastResult = $"{ex.Message}{ex.InnerException?.Message}";
            }
            return string.Empty;
        }
        internal async Task<bool> InstallWindows()
        {
            var url = PrinterProperties.GetDriverDownloadUrl;

            var driverPackagePath = await DownloadDriverWindows(url);
            var driverPackageExtractedPath = ExtractDownloadedDriverFilesWindows(driverPackagePath);

            // Extraction returns an empty string when it fails, including when the download itself
            // failed, so the driver store step is skipped.
            return (!string.IsNullOrWhiteSpace(driverPackageExtractedPath))
                ? await AddDriverToDriverStore(driverPackageExtractedPath)
                : false;
        }



        // --  PRIVATE METHODS  --

        async Task<string> DownloadDriverMac()
        {
            try
            {
                var driverPackage = PrinterProperties.GetDriverMacPackageName;
                var downloadUrl = PrinterProperties.GetDriverDownloadUrl;
                var filePath = System.IO.Path.Combine(TempPathMac, driverPackage);

                using (var client = new HttpClient())
                {
                    using (var stream = await client.GetStreamAsync(downloadUrl))
                    {
                        using (var fileStream = new FileStream(filePath, FileMode.Create))
                        {
                            await stream.CopyToAsync(fileStream);
                            return filePath;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastResult = $"{ex.Message}{ex.InnerException?.Message}";
            }
            return string.Empty;
        }
        async Task<bool> InstallDriverMac()
        {
            var driverPackage = PrinterProperties.GetDriverMacPackageName;
            try
            {
                ConsoleHandler handler = new(); 

                // This concatenates the package name directly onto the temp path and relies on
                // Path.GetTempPath ending in a directory separator. The -W flag makes `open` wait
                // until the opened installer exits before continuing.
                ProcessStartInfo processStartInfo = handler.GetShellStartInfo("open", $"-W {TempPathMac}{driverPackage}");
                var shellResult = await handler.GetShellResult(processStartInfo, false);
                // Any shell output replaces LastResult. Empty output leaves the previous value
                // unchanged.
                if (shellResult.IsNotNullOrEmpty()) LastResult = shellResult;
                return false;
            }
            catch (Exception ex) { throw ex; }
        }


        async Task<bool> AddDriverToDriverStore(string pathToUnpackedDriver)
        {
            try 
            {
                ConsoleHandler handler = new();
                // adding files to driver store (in doing so we use pnputil.exe which is automatically on the path of Windows machines)
                var driverPackageName = PrinterProperties.GetDriverFileName;
                var driverPackagePath = PrinterProperties.GetDriverFilePath;
                var printerDriverName = PrinterProperties.GetDriverName;

                // The path to the driver file is built as extraction folder, then the subfolder
                // from PrinterProperties, then the driver file name. /install installs the driver
                // package after adding it to the store.
                ProcessStartInfo arguments_pnputil = handler.GetShellStartInfo(
                    @"C:\Windows\System32\pnputil.exe",
                    $"""/add-driver "{pathToUnpackedDriver}\{driverPackagePath}\{driverPackageName}" /install""");
                var out_pnputil = await handler.GetShellResult(arguments_pnputil, true);

                // add to the store (last chance) - powershell
                ProcessStartInfo arguments = handler.GetPowerShellStartInfo($"Add-PrinterDriver -Name '{printerDriverName?.Replace("'", "''")}' | Out-String");
                var out_powershell = await handler.GetShellResult(arguments, false);

                // Null outputs are dropped, and the outputs that remain are joined with CRLF. The
                // outer line breaks are trimmed off.
                var messages = Extensions.EnumerateExceptNull([out_pnputil, out_powershell]);
                LastResult = string.Join("\r\n", messages).Trim("\r\n".ToCharArray());

                // The result depends only on the final PowerShell check, not on the output of
                // pnputil or Add-PrinterDriver.
                return await CheckIsInstalledWindows();
            }
            catch (Exception ex) 
            {
                LastResult = $"{ex.Message}{ex.InnerException?.Message}";
            }
            return false;
        }


        async Task<string> DownloadDriverWindows(string url)
        {
            try
            {
                // The zip path and the folder created by ExtractDownloadedDriverFilesWindows share
                // the same KSZ…Driver stem. The zip name adds ".zip" to it.
                var filePath = $@"{TempPathWin}\KSZ{PrinterProperties.GetDriverExtractionPath}Driver.zip";

                using (var client = new HttpClient())
                {
                    using (var stream = await client.GetStreamAsync(url))
                    {
                        using (var fileStream = new FileStream(filePath, FileMode.Create))
                        {
                            await stream.CopyToAsync(fileStream);
                            return filePath;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastResult = $"{ex.Message}{ex.InnerException?.Message}";
            }
            return string.Empty;
        }
        string ExtractDownloadedDriverFilesWindows(string pathToZip)
        {
            try
            {
                var extractionPath = $@"{TempPathWin}\KSZ{PrinterProperties.GetDriverExtractionPath}Driver";
                // CreateDirectory does nothing if the folder already exists. overwriteFiles below
                // lets a repeat run replace files from an earlier extraction.
                Directory.CreateDirectory(extractionPath);

                using (var archive = System.IO.Compression.ZipFile.OpenRead(pathToZip))
                {
                    archive.ExtractToDirectory(extractionPath, overwriteFiles: true);
                    return extractionPath;
                }
            }
            catch
            {
            }
            // Any failure here, including an empty or unreadable zip path, is returned as an empty
            // string without changing LastResult.
            return string.Empty;
        }

    }
}
