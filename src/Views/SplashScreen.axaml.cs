/*
 * Window code-behind whose constructor only loads the layout from its paired markup.
 */
using Avalonia.Controls;
using Avalonia.Media;

namespace PaperCutPrinterInstallation.Views;

public partial class SplashScreen : Window
{
    public SplashScreen()
    {
        InitializeComponent();
    }
}
