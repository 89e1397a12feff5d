using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using PaperCutPrinterInstallation;
using PaperCutPrinterInstallation.ViewModels;
using PaperCutPrinterInstallation.Views;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(PaperCutPrinterInstallation.Tests.TestApp))]
// PrinterProperties is static: tests that set it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PaperCutPrinterInstallation.Tests;

public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .UseReactiveUI();

    /// <summary>
    /// The window and its view model joined as App.axaml.cs joins them.
    /// </summary>
    internal static async Task<(MainWindow Window, MainWindowViewModel Model)> StartAsync()
    {
        MainWindow mainWindow = new();
        MainWindowViewModel model = new(mainWindow);
        mainWindow.DataContext = model;
        await model.Init();
        mainWindow.Show();
        return (mainWindow, model);
    }
}
