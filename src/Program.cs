/*
 * Starts the Avalonia desktop application with App, platform detection, the Inter font, trace
 * logging and ReactiveUI, using the classic desktop lifetime.
 */
using System;
using Avalonia;
using Avalonia.ReactiveUI;

namespace PaperCutPrinterInstallation
{
    internal class Program
    {
        /// <summary>
        /// Windows UI and COM components need the main thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args) => BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);

        public static AppBuilder BuildAvaloniaApp()
            => AppBuilder.Configure<App>()
                .UsePlatformDetect()
                .WithInterFont()
                .LogToTrace()
                .UseReactiveUI();
    }
}
