/*
 * Holds the splash screen's startup message and raises a change notification whenever the text is
 * replaced.
 */
using ReactiveUI;

namespace PaperCutPrinterInstallation.ViewModels
{
    public class SplashScreenViewModel : ViewModelBase
    {
        public string StartupMessage
        {
            get => startupMessage;
            set => this.RaiseAndSetIfChanged(ref startupMessage, value);
        }

        private string startupMessage = "Starte Druckerinstallationsprogram";
    }
}
