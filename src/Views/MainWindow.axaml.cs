/*
 * Avalonia window that builds its markup-defined UI, moves keyboard focus to the username box once
 * shown, and lets callers holding an ICloseable close it.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform;
using PaperCutPrinterInstallation.Interfaces;

namespace PaperCutPrinterInstallation.Views;

public partial class MainWindow : Window, ICloseable
{
    public MainWindow()
    {
        InitializeComponent();
    }

    protected sealed override async void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        await FocusOnRelevantControl();
    }

    public async Task FocusOnRelevantControl()
    {
        // Returns null when no control is named txtUsername, so focus is then skipped.
        var txtUsername = this.FindControl<TextBox>("txtUsername");
        txtUsername?.Focus(); // move cursor to username
    }

    /// <summary>
    /// Explicit implementation, reachable only through ICloseable, forwarding to Window.Close.
    /// </summary>
    void ICloseable.Close()
    {
        base.Close();
    }
}
