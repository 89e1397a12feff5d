/*
 * Shared base for the view models, giving them ReactiveUI property-change notification.
 */
using ReactiveUI;

namespace PaperCutPrinterInstallation.ViewModels
{
    public class ViewModelBase : ReactiveObject
    {
    }
}
