// The start of CalteLin outside Revit: plays the host's part on the Revit stand-in (stubs/RevitAPI) and no more.
// Windows only, since WPF does not run elsewhere.
namespace EVTALOR.RevitHost;

using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        var wpf = new System.Windows.Application();
        var host = new UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = args.FirstOrDefault() ?? "2025" });
        host.ActiveUIDocument = new UIDocument(host, new Document());
        var controlled = new UIControlledApplication(host);

        IExternalApplication addIn = new EVTALOR.CalteLin.Application();
        addIn.OnStartup(controlled);

        // O botão da faixa, pela classe que ele registrou
        var button = controlled.Panels.SelectMany(p => p.Items).OfType<PushButton>().First();
        var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName)!)!;
        string message = string.Empty;
        command.Execute(new ExternalCommandData { Application = host }, ref message, new ElementSet());

        var pane = host.Panes.Values.Single(p => p.Shown);
        var data = new DockablePaneProviderData();
        pane.Provider.SetupDockablePane(data);
        wpf.Run(new Window { Title = pane.Title, Width = 420, Height = 720, Content = data.FrameworkElement });
    }
}
