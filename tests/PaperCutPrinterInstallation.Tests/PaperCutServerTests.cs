/*
 * Tests the view model end to end against a local PaperCut server process. The class fixture
 * launches the server once per test class, waits for its first output line and sets
 * PAPERCUT_SERVER to its address before any test runs. Each test starts the headless app, fills in
 * credentials and runs the fetch command, then checks the kept URL, the result text, copying and
 * the Linux driver download. PAPERCUT_SERVER is process-wide, so it is cleared when the fixture is
 * disposed.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using TextCopy;
using Xunit;

namespace PaperCutPrinterInstallation.Tests;

/// <summary>
/// Starts the PaperCut stand-in (stubs/PaperCutServer) on a free loopback port and points
/// PAPERCUT_SERVER at it.
/// </summary>
public sealed class PaperCutServerFixture : IDisposable
{
    private readonly Process server;

    public PaperCutServerFixture()
    {
        // Binding port 0 makes the OS pick a free loopback port, and the listener is stopped so
        // the server process can bind that port.
        var portFinder = new TcpListener(IPAddress.Loopback, 0);
        portFinder.Start();
        var port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
        portFinder.Stop();

        server = Process.Start(new ProcessStartInfo("dotnet", $"PaperCutServer.dll {port}")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true
        })!;
        // Blocks until the server prints its first line, so no test sends a request before it
        // listens.
        server.StandardOutput.ReadLine(); // written once it listens
        Environment.SetEnvironmentVariable("PAPERCUT_SERVER", $"http://127.0.0.1:{port}");
    }

    public void Dispose()
    {
        // Cleared so later tests don't get the address of a server that is about to be killed.
        Environment.SetEnvironmentVariable("PAPERCUT_SERVER", null);
        server.Kill();
        server.Dispose();
    }
}

public class PaperCutServerTests : IClassFixture<PaperCutServerFixture>
{
    private const string RicohUrl = "https://webprint.example:9164/printers/Follow-Me-Ricoh";

    /// <summary>
    /// Starts a fresh app and types the fixed username and the given password. It awaits the fetch
    /// command, so the result fields are set when it returns.
    /// </summary>
    private static async Task<ViewModels.MainWindowViewModel> FetchUrlAsync(string password)
    {
        var (window, model) = await TestApp.StartAsync();
        window.FindControl<TextBox>("txtUsername")!.Text = "test.user.2023@school.example";
        window.FindControl<TextBox>("txtPassword")!.Text = password;
        await model.OnGetUrlClick.Execute();
        return model;
    }

    [AvaloniaFact]
    public async Task FetchingTheLinkKeepsTheQueueUrl()
    {
        var model = await FetchUrlAsync("Druck3n!2023");

        Assert.Equal(RicohUrl, model.CurrentReceivedUrl);
        Assert.Contains("PrinterName: Follow-Me-Ricoh test.user.2023 (", model.ResultText);
    }

    [AvaloniaFact]
    public async Task AWrongPasswordLogsTheRefusalAndKeepsNoUrl()
    {
        var model = await FetchUrlAsync("wrong");

        Assert.Matches("Error: .*401", model.ResultText);
        Assert.False(model.IsCurrentUrlAvailable);
        // Takes the first value of CanExecute, which must be false while no URL is kept.
        Assert.False(await model.OnCopyUrlClick.CanExecute.FirstAsync());
    }

    [AvaloniaFact]
    public async Task CopyingPutsTheLinkOnTheClipboard()
    {
        var model = await FetchUrlAsync("Druck3n!2023");

        await model.OnCopyUrlClick.Execute();

        Assert.Equal(RicohUrl, await ClipboardService.GetTextAsync());
    }

    [AvaloniaFact]
    public async Task InstallingTheDriverOnLinuxDownloadsThePpd()
    {
        var driverFile = Path.Combine("/tmp", Definitions.DriverFileNameLinuxC5510);
        // With the file removed, the app starts out reporting that the driver is not found. The
        // finally block deletes the file again.
        File.Delete(driverFile);
        try
        {
            var (_, model) = await TestApp.StartAsync();
            Assert.Equal(Definitions.DriverNotFoundText, model.DriverInstallStateText);
            // A longer file of the same name left behind must not keep its tail.
            File.WriteAllText(driverFile, new string('#', 4096));

            await model.OnInstallDriverClick.Execute();

            // The text must equal the copy under files in the test output, which only holds if the
            // 4096-character leftover was truncated.
            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "files", Definitions.DriverFileNameLinuxC5510)), File.ReadAllText(driverFile));
            Assert.Equal(Definitions.DriverFoundText, model.DriverInstallStateText);
        }
        finally
        {
            File.Delete(driverFile);
        }
    }
}
