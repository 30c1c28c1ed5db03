// Plain stand-in for the Revit host's API (RevitAPIUI.dll: Autodesk.Revit.UI): only the types and members that
// EVTALOR and its start call, doing the least that lets its code run; the ribbon and the panes record what is done
// to them. Not Revit.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Cancelled, Failed }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    /// <summary>The host's application; the last one made is the one that external events run with.</summary>
    public class UIApplication
    {
        internal static UIApplication Host;

        public UIApplication(ApplicationServices.Application application)
        {
            Application = application;
            Host = this;
        }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
        public Dictionary<DockablePaneId, DockablePane> Panes { get; } = new();
        public DockablePane GetDockablePane(DockablePaneId id) => Panes[id];
        /// <summary>
        /// Ignored here; Revit queues the command and runs it after the current API call returns.
        /// </summary>
        public void PostCommand(RevitCommandId commandId) { }
    }

    public class UIDocument
    {
        public UIDocument(UIApplication application, Document document) { Application = application; Document = document; }
        public UIApplication Application { get; }
        public Document Document { get; }
        /// <summary>
        /// Returns at once; Revit lets the user place instances interactively and throws
        /// OperationCanceledException when placement is cancelled.
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol symbol) { }
        public void PostRequestForElementTypePlacement(ElementType elementType) { }
    }

    public class UIControlledApplication
    {
        public UIControlledApplication(UIApplication host) { Host = host; }
        public UIApplication Host { get; }
        public ApplicationServices.ControlledApplication ControlledApplication => Host.Application;
        public List<string> Tabs { get; } = new();
        public List<RibbonPanel> Panels { get; } = new();

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
            => Host.Panes[id] = new DockablePane { Title = title, Provider = provider };

        public DockablePane GetDockablePane(DockablePaneId id) => Host.GetDockablePane(id);
        /// <summary>
        /// Repeated names are simply recorded; Revit throws when a tab of that name already exists.
        /// </summary>
        public void CreateRibbonTab(string tabName) => Tabs.Add(tabName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel { Name = panelName, TabName = tabName };
            Panels.Add(panel);
            return panel;
        }
    }

    public record DockablePaneId(Guid Guid);

    public class DockablePane
    {
        public string Title { get; set; }
        public IDockablePaneProvider Provider { get; set; }
        public bool Shown { get; private set; } = true;
        public void Show() => Shown = true;
        public void Hide() => Shown = false;
    }

    public enum DockPosition { Left, Right, Top, Bottom }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public class RibbonPanel
    {
        public string Name { get; set; }
        public string TabName { get; set; }
        public List<RibbonItem> Items { get; } = new();

        public RibbonItem AddItem(PushButtonData data)
        {
            var button = new PushButton { Name = data.Name, ItemText = data.Text, AssemblyName = data.AssemblyName, ClassName = data.ClassName };
            Items.Add(button);
            return button;
        }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name; Text = text; AssemblyName = assemblyName; ClassName = className;
        }
        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class RibbonItem
    {
        public string Name { get; set; }
        public string ItemText { get; set; }
    }

    public class PushButton : RibbonItem
    {
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class RevitCommandId
    {
        public string Name { get; private set; }
        public static RevitCommandId LookupCommandId(string name) => new() { Name = name };
    }

    /// <summary>Runs its handler at once with the host's application.</summary>
    public class ExternalEvent
    {
        private readonly IExternalEventHandler _handler;
        private ExternalEvent(IExternalEventHandler handler) { _handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new(handler);
        /// <summary>
        /// Runs synchronously on the caller's thread; Revit queues the request, returns an
        /// ExternalEventRequest and calls the handler later from its own context.
        /// </summary>
        public void Raise() => _handler.Execute(UIApplication.Host);
    }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Yes = 6, No = 7 }

    /// <summary>Writes its text to the console; with Yes among its buttons it answers Yes.</summary>
    public class TaskDialog
    {
        public TaskDialog(string title) { Title = title; }
        public string Title { get; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }

        public TaskDialogResult Show()
        {
            Console.WriteLine($"{Title}: {MainInstruction}\n{MainContent}");
            return CommonButtons.HasFlag(TaskDialogCommonButtons.Yes) ? TaskDialogResult.Yes : TaskDialogResult.Ok;
        }

        public static TaskDialogResult Show(string title, string mainInstruction)
            => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
    }
}
