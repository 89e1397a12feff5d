/*
 * Checks the static PrinterProperties rules and the PrinterInstaller names without a window,
 * setting the OS and printer type first in each test because that state is static.
 */
using Xunit;

namespace PaperCutPrinterInstallation.Tests;

public class RuleTests
{
    [Fact]
    public void WindowsC8055NamesFollowTheCpuArchitecture()
    {
        PrinterProperties.SetOS(Definitions.OS.Windows);
        PrinterProperties.SetPrinterType(Definitions.PrinterType.C8055);
        // Building the expected names from the same architecture value lets the test pass on any
        // machine.
        var architecture = Definitions.CpuArchitecture;

        Assert.Equal($"https://files.example/papercut/UNIV_5.1009.1.0_PCL6_{architecture}.zip", PrinterProperties.GetDriverDownloadUrl);
        Assert.Equal(Path.Combine($"UNIV_5.1009.1.0_PCL6_{architecture}_Driver.inf", "x3UNIVX.inf"), PrinterProperties.GetDriverFileFullName);
        Assert.Equal(51009, PrinterProperties.GetMajorVersion);
    }

    [Fact]
    public void AFieldThatDoesNotExistGivesNullOrZero()
    {
        PrinterProperties.SetOS(Definitions.OS.Windows);
        PrinterProperties.SetPrinterType(Definitions.PrinterType.C8055);

        // A field that C8055 does not define comes back as 0 when numeric and as null when text.
        Assert.Equal(0, PrinterProperties.GetMinorVersion);
        Assert.Null(PrinterProperties.GetDriverMacPackageName);
    }

    [Fact]
    public void AnUnknownDescriptionThrows()
    {
        // An unknown description throws rather than falling back to a default value.
        Assert.Throws<ArgumentException>(() => "Drucker im Keller".GetValueByDescription<Definitions.PrinterType>());
    }

    [Fact]
    public void PrinterNamesTakeTheUserNameBeforeTheAt()
    {
        PrinterProperties.SetPrinterType(Definitions.PrinterType.TM350);

        // The user name is cut at the '@', so "first last" keeps its space in PrinterName, while
        // PrinterNameMac drops every space; an empty user name gives the prefix alone, with no
        // trailing space.
        var installer = new PrinterInstaller("first last@school.example");

        Assert.Equal("Follow-Me-Canon-Plotter-QUAREZO first last", installer.PrinterName);
        Assert.Equal("Follow-Me-Canon-Plotter-QUAREZOfirstlast", installer.PrinterNameMac);
        Assert.Equal("Follow-Me-Canon-Plotter-QUAREZO", new PrinterInstaller(string.Empty).PrinterName);
    }
}
