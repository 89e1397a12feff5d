/*
 * Runs application startup on the classic desktop lifetime. A splash window bound to its own view
 * model is shown and animated, then the main window and its view model are created, initialized
 * and shown before the splash closes.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using PaperCutPrinterInstallation.ViewModels;
using PaperCutPrinterInstallation.Views;
using System;
using System.Threading.Tasks;

namespace PaperCutPrinterInstallation;

public class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override async void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            SplashScreenViewModel splashScreenViewModel = new();
            SplashScreen splashScreen = new() { DataContext = splashScreenViewModel };

            desktop.MainWindow = splashScreen;
            splashScreen.Show();

            // Four 350 ms waits each append one dot, so the splash stays up about 1.4 seconds.
            for (var i = 0; i < 4; i++)
            {
                await Task.Delay(350);
                splashScreenViewModel.StartupMessage += ".";
            }

            MainWindow mainWindow = new();
            MainWindowViewModel model = new(mainWindow);

            desktop.MainWindow = mainWindow;
            desktop.MainWindow.DataContext = model;

            // The main window is shown only after Init finishes, and the base call below runs only
            // after the whole sequence.
            await model.Init();

            // Showing the main window before closing the splash keeps a window open at every
            // point.
            mainWindow.Show();
            splashScreen.Close();
        }

        base.OnFrameworkInitializationCompleted();
    }
}
