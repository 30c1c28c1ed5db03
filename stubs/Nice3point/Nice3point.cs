// Small working replacement for the Nice3point.Revit.Toolkit and Nice3point.Revit.Extensions packages:
// only what EVTALOR.CalteLin's Application calls, written from that caller.
using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

namespace Nice3point.Revit.Toolkit.External
{
    public abstract class ExternalApplication : IExternalApplication
    {
        public UIControlledApplication Application { get; private set; }

        public abstract void OnStartup();

        public Result OnStartup(UIControlledApplication application)
        {
            Application = application;
            OnStartup();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;
    }
}

namespace Nice3point.Revit.Extensions
{
    public static class RibbonExtensions
    {
        /// <summary>Creates the tab and the panel in it.</summary>
        public static RibbonPanel CreatePanel(this UIControlledApplication application, string panelName, string tabName)
        {
            application.CreateRibbonTab(tabName);
            return application.CreateRibbonPanel(tabName, panelName);
        }

        /// <summary>A button whose data names the command's assembly and class, as Revit needs to run it.</summary>
        public static PushButton AddPushButton<TCommand>(this RibbonPanel panel, string buttonText) where TCommand : IExternalCommand, new()
        {
            var command = typeof(TCommand);
            return (PushButton)panel.AddItem(new PushButtonData(command.FullName, buttonText, command.Assembly.Location, command.FullName));
        }

        public static PushButton SetImage(this PushButton button, string uri)
        {
            button.Image = new BitmapImage(new Uri("pack://application:,,," + uri));
            return button;
        }

        public static PushButton SetLargeImage(this PushButton button, string uri)
        {
            button.LargeImage = new BitmapImage(new Uri("pack://application:,,," + uri));
            return button;
        }
    }
}
