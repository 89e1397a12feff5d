/*
 * Finds a view for a view model by naming convention. It loads the type whose full name replaces
 * "ViewModel" with "View", creates it and sets the view model as its DataContext.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using PaperCutPrinterInstallation.ViewModels;

namespace PaperCutPrinterInstallation;

public class ViewLocator : IDataTemplate
{
    public Control? Build(object? data)
    {
        if (data is null)
            return null;
        
        // Every occurrence is replaced, namespace included: a.ViewModels.MainWindowViewModel
        // becomes a.Views.MainWindowView.
        var name = data.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        // With no assembly name, Type.GetType only searches the calling assembly and the core
        // library; no match gives the "Not Found" TextBlock below.
        var type = Type.GetType(name);

        if (type != null)
        {
            var control = (Control)Activator.CreateInstance(type)!;
            control.DataContext = data;
            return control;
        }
        
        return new TextBlock() { Text = "Not Found: " + name };
    }

    public bool Match(object? data)
    {
        // Only ViewModelBase instances use this template.
        return data is ViewModelBase;
    }
}
