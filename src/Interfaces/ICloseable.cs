using System.Threading.Tasks;

namespace PaperCutPrinterInstallation.Interfaces
{
    /// <summary>
    /// A window that its view model can close and whose relevant control it can focus.
    /// </summary>
    public interface ICloseable
    {
        void Close();

        Task FocusOnRelevantControl();
    }
}
