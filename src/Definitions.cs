/*
 * Holds fixed settings for each printer type and platform: download URLs, API call URLs, driver
 * file names and folders, expected driver versions, driver and printer names, and status texts.
 * Three enums key the settings by platform, printer type and CPU architecture. Only the Windows
 * C8055 URL and INF path depend on run-time state, through the CPU architecture probe.
 */
using System;
using System.ComponentModel;

namespace PaperCutPrinterInstallation;

/// <summary>
/// Every member is a constant, a value fixed at type initialization, a computed property or an
/// enum; nothing here is assigned later.
/// </summary>
internal static class Definitions
{
    //Driver URLs
    internal static readonly string DriverUrlWindowsC8055 = "https://files.example/papercut/UNIV_5.1009.1.0_PCL6_" + CpuArchitecture + ".zip";
    /// <summary>
    /// Per-printer settings follow one naming pattern of kind, platform and PrinterType key, and
    /// each of the four types has a download URL for Windows, macOS and Linux.
    /// </summary>
    internal const string DriverUrlWindowsTM350 = "https://files.example/papercut/Canon-tm-350.zip";
    internal const string DriverUrlWindowsGP4600S = "https://files.example/papercut/Canon_iPF_GP-4600S_Win.zip";
	internal const string DriverUrlWindowsC5510 = "https://files.example/papercut/Ricoh_Win_Universal.zip";
	internal const string DriverUrlMacOSC8055 = "https://files.example/papercut/Xerox%20Drivers%205.12.1.pkg";
	internal const string DriverUrlMacOSTM350 = "https://files.example/papercut/PrinterDriver_TM-350_261001.pkg";
	internal const string DriverUrlMacOSGP4600S= "https://files.example/papercut/Canon_iPF_GP-4600S_MacOS.pkg";
	internal const string DriverUrlMacOSC5510 = "https://files.example/papercut/Ricoh_IM_C3010_C3510_C4510_LIO_Driver.pkg";
    internal const string DriverUrlLinuxC8055 = "https://files.example/papercut/xrxC8055.ppd";
    internal const string DriverUrlLinuxTM350 = "https://files.example/papercut/cel-ipftm350-sgr-en.ppd";
	internal const string DriverUrlLinuxGP4600S= "https://files.example/papercut/Canon_iPF_GP-4600S_Lin.ppd";
	internal const string DriverUrlLinuxC5510 = "https://files.example/papercut/Ricoh-IM-C5510-scma.ppd";
	//Api call URLs
	internal const string ApiCallUrlC8055 = "https://webprint.example/kszapi?printerName=Follow-Me-QUAREZO&serverName=webprint.example:9164&locale=en";
	/// <summary>
	/// The API call URLs differ only in their printerName query value; the server name, port and
	/// locale are the same in all four.
	/// </summary>
	internal const string ApiCallUrlTM350 = "https://webprint.example/kszapi?printerName=Plotter-QUAREZO&serverName=webprint.example:9164&locale=en";
	internal const string ApiCallUrlGP4600S = "https://webprint.example/kszapi?printerName=Plotter-SYRATO&serverName=webprint.example:9164&locale=en";
	internal const string ApiCallUrlC5510 = "https://webprint.example/kszapi?printerName=Follow-Me-Ricoh&serverName=webprint.example:9164&locale=en";
	//Driver file name and path (after extraction)
    internal const string DriverFileNameWindowsC8055 = "x3UNIVX.inf";
    /// <summary>
    /// This value is static readonly rather than const because it embeds CpuArchitecture. It is
    /// fixed at type initialization, and the enum name is spliced in as x64 or ARM64, so on an ARM
    /// process it becomes UNIV_5.1009.1.0_PCL6_ARM64_Driver.inf.
    /// </summary>
    internal static readonly string DriverFilePathWindowsC8055 = "UNIV_5.1009.1.0_PCL6_" + CpuArchitecture + "_Driver.inf";
    internal const string DriverFileNameWindowsTM350 = "TM-3556.INF";
    /// <summary>
    /// Each Windows entry pairs an INF file name with the folder holding it after extraction; only
    /// the C8055 folder changes with architecture.
    /// </summary>
    internal const string DriverFilePathWindowsTM350 = "Driver";
	internal const string DriverFileNameWindowsGP4600S = "GP-6600S6.INF";
	internal const string DriverFilePathWindowsGP4600S = "Canon_iPF_GP-4600S_Win";
	internal const string DriverFileNameWindowsC5510 = "oemsetup.inf";
	internal const string DriverFilePathWindowsC5510 = "Ricoh_Win_Universal";
    internal const string DriverFileNameLinuxC8055 = "xrxC8055.ppd";
    internal const string DriverFileNameLinuxTM350 = "cel-ipftm350-sgr-en.ppd";
	internal const string DriverFileNameLinuxGP4600S = "Canon_iPF_GP-4600S_Lin.ppd";
	internal const string DriverFileNameLinuxC5510 = "Ricoh-IM-C5510-scma.ppd";
	internal const string DriverFilePathLinuxC8055 = "";
    internal const string DriverFilePathLinuxTM350 = "";
	internal const string DriverFilePathLinuxGP4600S = "";
	internal const string DriverFilePathLinuxC5510 = "";
	internal const string DriverFileNameMacOSC8055 = "Xerox AltaLink C8055.gz";
	internal const string DriverFileNameMacOSTM350 = "CanonIJTM350.ppd.gz";
	internal const string DriverFileNameMacOSGP4600S = "CanonIJGP4600S.ppd.gz";
	internal const string DriverFileNameMacOSC5510 = "RICOH IM C5510";
	/// <summary>
	/// All four macOS types share one PPD resources directory, and each path ends with a separator.
	/// </summary>
	internal const string DriverFilePathMacOSC8055 = "/Library/Printers/PPDs/Contents/Resources/";
	internal const string DriverFilePathMacOSTM350 = "/Library/Printers/PPDs/Contents/Resources/";
	internal const string DriverFilePathMacOSGP4600S = "/Library/Printers/PPDs/Contents/Resources/";
	internal const string DriverFilePathMacOSC5510 = "/Library/Printers/PPDs/Contents/Resources/";
	/// <summary>
	/// These package names differ from the file names in the macOS download URLs.
	/// </summary>
	internal const string DriverPackageNameMacOSC8055 = "QUAREZOXeroxDriver.pkg";
	internal const string DriverPackageNameMacOSTM350 = "QUAREZOPlotterDriver.pkg";
	internal const string DriverPackageNameMacOSGP4600S = "SYRATOPlotterDriver.pkg";
	internal const string DriverPackageNameMacOSC5510 = "QUAREZORicohDriver.pkg";
	//Driver versions
	internal const int CurrentMajorDriverVersionWindowsC8055 = 51009;
    /// <summary>
    /// On Windows only C5510 has a minor version constant; on macOS every type has a major and a
    /// minor, and three of them are zero.
    /// </summary>
    internal const int CurrentMajorDriverVersionWindowsTM350 = 6;
	internal const int CurrentMajorDriverVersionWindowsGP4600S = 6;
	internal const int CurrentMajorDriverVersionWindowsC5510 = 4;
	internal const int CurrentMinorDriverVersionWindowsC5510 = 41;
	internal const int CurrentMajorDriverVersionMacOSC8055 = 5;
    internal const int CurrentMajorDriverVersionMacOSTM350 = 0;
	internal const int CurrentMajorDriverVersionMacOSGP4600S = 0;
	internal const int CurrentMajorDriverVersionMacOSC5510 = 0;
	internal const int CurrentMinorDriverVersionMacOSC8055 = 12;
	internal const int CurrentMinorDriverVersionMacOSTM350 = 0;
	internal const int CurrentMinorDriverVersionMacOSGP4600S = 0;
	internal const int CurrentMinorDriverVersionMacOSC5510 = 0;
    internal const int MaxDriverVersionPart = 9999;
	//Driver names
	internal const string PrinterDriverNameTM350 = "Canon TM-350";
	internal const string PrinterDriverNameGP4600S = "Canon GP-4600S";
	internal const string PrinterDriverNameC8055 = "Xerox Global Print Driver PCL6";
	internal const string PrinterDriverNameC5510 = "PCL6 Driver for Universal Print";
	//Printer names (outdated for "removal", current for installation)
	internal const string PrinterNameLegacyC8055 = "QUAREZO Xerox-Follow-Me";
	internal const string PrinterNameLegacyTM350 = "Follow-Me-Canon-Plotter";
	internal const string PrinterNameLegacyGP4600S = "SYRATO Canon-GP4600S Plotter";
	internal const string PrinterNameLegacyC5510 = "Follow-Me-Ricoh";
	internal const string PrinterNameC8055 = "Follow-Me-Xerox";
	internal const string PrinterNameTM350 = "Follow-Me-Canon-Plotter-QUAREZO";
	internal const string PrinterNameGP4600S = "Follow-Me-Canon-Plotter-SYRATO";
	internal const string PrinterNameC5510 = "Follow-Me-Ricoh";
	/// <summary>
	/// There is one extraction folder name per printer type, with no platform or architecture
	/// suffix.
	/// </summary>
	internal const string PrinterDriverExtractionPathTM350 = "CanonTM350";
	internal const string PrinterDriverExtractionPathGP4600S = "CanonGP4600S";
	internal const string PrinterDriverExtractionPathC8055 = "XeroxC8055";
	internal const string PrinterDriverExtractionPathC5510 = "RicohC5510";
	/// <summary>
	/// The name of RuntimeInformation.ProcessArchitecture is checked for "arm" ignoring case, so
	/// Arm and Arm64 both map to ARM64 and any other value, X86 included, maps to x64. Being a
	/// property, it is evaluated again on each access, but the static readonly fields that use it
	/// keep the value they got at type initialization.
	/// </summary>
	internal static Architecture CpuArchitecture => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString().Contains("arm", StringComparison.OrdinalIgnoreCase) ? Architecture.ARM64 : Architecture.x64;
	//Misc.
	internal const string DriverNotFoundText = "Treiber nicht installiert";
    internal const string DriverFoundText = "Treiber vorhanden";
    internal const string DriverOutdatedText = "Treiber alt";
    internal const string SettingsNotFoundText = "Einstellungen nicht gefunden";
    internal const string SettingsFoundText = "Einstellnungen vorhanden";
    internal const string SettingsNotWorkingText = "Einstellungen setzen nicht möglich";
    internal const string PrinterNotFoundText = "Drucker nicht installiert";
    internal const string PrinterFoundText = "Drucker vorhanden";
    /// <summary>
    /// These two markers are kept apart from the status texts above.
    /// </summary>
    internal const string ErrorPrefix = "Error";
    internal const string ErrorTimeout = "Timeout";
    /// <summary>
    /// Taken from PrinterType.C5510 through GetDescription rather than written as a literal, and
    /// fixed once at type initialization.
    /// </summary>
    internal static readonly string DefaultPrinterSelectionStateText = PrinterType.C5510.GetDescription();

    internal enum OS
    {
        Windows,
        Linux,
        MacOS
    }

    /// <summary>
    /// Each member carries a display label in its Description attribute, and the declaration order
    /// gives underlying values 0 to 3 as C8055, C5510, TM350, GP4600S.
    /// </summary>
    internal enum PrinterType
    {
        [Description("Xerox C8055 - QUAREZO ALT")]
        C8055,
        [Description("Ricoh C5510 - NEU")]
        C5510,
        [Description("Canon Plotter TM350 - QUAREZO Restricted")]
        TM350,
        [Description("Canon Plotter GP4600S - SYRATO Restricted")]
        GP4600S
    }

    /// <summary>
    /// Member names are spliced verbatim into the Windows C8055 download URL and INF path, so
    /// renaming a member changes those strings.
    /// </summary>
    internal enum Architecture
    {
        x64,
        ARM64
    }
}
