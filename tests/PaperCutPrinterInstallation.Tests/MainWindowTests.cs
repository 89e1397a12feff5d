/*
 * Drives the main window headlessly through TestApp.StartAsync, which builds the window and its
 * view model, runs Init and shows the window, and then checks what the window displays and what
 * the view model allows after clicks, selections and typed text. The tests share the static
 * PrinterProperties, so each one starts from its own fresh window and sets the state it checks.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using System.Reactive.Linq;
using Xunit;

namespace PaperCutPrinterInstallation.Tests;

public class MainWindowTests
{
    [AvaloniaFact]
    public async Task StartLogsTheOsAndSelectsTheDefaultPrinter()
    {
        var (window, _) = await TestApp.StartAsync();

        Assert.Contains("Init - running on Linux", window.FindControl<TextBox>("txtOutput")!.Text);
        // The window holds exactly one ComboBox, and after Init its selection is the default
        // printer's description.
        Assert.Equal("Ricoh C5510 - NEU", window.GetLogicalDescendants().OfType<ComboBox>().Single().SelectedItem);
        // The settings are Windows registry settings: their row shows only there.
        Assert.False(window.FindControl<TextBox>("txtSettingsInstallState")!.IsEffectivelyVisible);
    }

    [AvaloniaFact]
    public async Task FiveHiddenClicksUnlockThePrinterChoice()
    {
        var (window, model) = await TestApp.StartAsync();
        var comboBox = window.GetLogicalDescendants().OfType<ComboBox>().Single();
        var hiddenButton = window.FindControl<Button>("btnPlotterMode")!;
        // Bounds is relative to the parent, so subtracting Position gives the button's centre in
        // its own coordinates, and TranslatePoint maps that to the window coordinates that
        // MouseDown and MouseUp expect.
        var point = hiddenButton.TranslatePoint(hiddenButton.Bounds.Center - hiddenButton.Bounds.Position, window)!.Value;
        void Click()
        {
            window.MouseDown(point, MouseButton.Left);
            window.MouseUp(point, MouseButton.Left);
            // Running the queued dispatcher jobs lets each click's command and bindings settle
            // before the next click or assertion.
            Dispatcher.UIThread.RunJobs();
        }

        // Four clicks must leave the choice locked, so the unlock threshold is exactly five.
        for (var i = 0; i < 4; i++)
        {
            Click();
        }
        Assert.False(comboBox.IsEnabled);

        Click();
        Assert.True(comboBox.IsEnabled);
        // Once the choice is unlocked, the hidden command cannot run again.
        Assert.False(await model.OnSetPlotterModeClick.CanExecute.FirstAsync());
    }

    [AvaloniaFact]
    public async Task ChoosingAPrinterTypeSetsItClearsTheUrlAndChecksItsDriver()
    {
        var (window, model) = await TestApp.StartAsync();
        var driverFile = Path.Combine("/tmp", Definitions.DriverFileNameLinuxTM350);
        // A file with a PPD header in /tmp lets the driver check report TM350 as found; finally
        // deletes it so that no other test sees it.
        File.WriteAllText(driverFile, "*PPD-Adobe: \"4.3\"");
        try
        {
            // Setting a URL first shows that changing the printer type clears it.
            model.CurrentReceivedUrl = "https://webprint.example:9164/printers/Follow-Me-Ricoh";
            var comboBox = window.GetLogicalDescendants().OfType<ComboBox>().Single();

            // The items are descriptions, so the selection is made by description text.
            comboBox.SelectedItem = Definitions.PrinterType.TM350.GetDescription();

            Assert.Equal(Definitions.PrinterType.TM350, PrinterProperties.PrinterType);
            Assert.False(model.IsCurrentUrlAvailable);
            Assert.Equal(Definitions.DriverFoundText, model.DriverInstallStateText);

            // No file is written for GP4600S, so its driver check reports not found.
            comboBox.SelectedItem = Definitions.PrinterType.GP4600S.GetDescription();

            Assert.Equal(Definitions.DriverNotFoundText, model.DriverInstallStateText);
        }
        finally
        {
            File.Delete(driverFile);
        }
    }

    [AvaloniaFact]
    public async Task GetUrlNeedsUserNameAndPassword()
    {
        var (window, model) = await TestApp.StartAsync();

        window.FindControl<TextBox>("txtUsername")!.Text = "test.user.2023@school.example";
        // A user name alone is not enough.
        Assert.False(await model.OnGetUrlClick.CanExecute.FirstAsync());

        window.FindControl<TextBox>("txtPassword")!.Text = "secret";
        Assert.True(await model.OnGetUrlClick.CanExecute.FirstAsync());
    }

    [AvaloniaFact]
    public async Task CloseClosesTheWindow()
    {
        var (window, _) = await TestApp.StartAsync();
        var closed = false;
        window.Closed += (_, _) => closed = true;

        // The close button is found by its caption, and its command runs directly without
        // simulated input.
        var closeButton = window.GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, "Schliessen"));
        closeButton.Command!.Execute(null);

        Assert.True(closed);
    }
}
