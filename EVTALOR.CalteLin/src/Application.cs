/*
 * Runs at Revit startup to set up a library browser pane and, in normal loading, a ribbon button
 * for it. It records the running Revit version, creates a login service kept in a static property,
 * and passes both to the browser shell. The shell is then registered as a dockable pane under a
 * fixed id. The "EVTALOR_PackageLoader" AppDomain key chooses between hiding that pane and adding
 * the ribbon button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Nice3point.Revit.Toolkit;
using Nice3point.Revit.Toolkit.External;
using Nice3point.Revit.Extensions;

using Autodesk.Revit.UI;
using EVTALOR.CalteLin.Commands;

using EVTALOR.CalteLin.Core;
using EVTALOR.CalteLin.UI;

namespace EVTALOR.CalteLin
{
    public class Application : ExternalApplication
    {
        /// <summary>
        /// Public and static so code outside this class can reach the same pane; the fixed GUID
        /// keeps the id the same in every session.
        /// </summary>
        public static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("1A2B3C4D-5E6F-7A8B-9C0D-E1F2A3B4C5D6"));
        /// <summary>
        /// Stays null until OnStartup assigns it.
        /// </summary>
        public static ILoginService AuthService { get; private set; } = null;
        private MainBrowserShell _browserShell;

        public override void OnStartup()
        {
            // Captura a versão do Revit em execução
            string revitVersionNo = Application.ControlledApplication.VersionNumber;

            // Created before the shell because the shell's constructor takes it.
            AuthService = new SupabaseLoginService();

            _browserShell = new MainBrowserShell(revitVersionNo, AuthService);

            this.Application.RegisterDockablePane(PaneId, "CalteLin - Biblioteca", _browserShell);

            // When the "EVTALOR_PackageLoader" AppDomain key is set, the pane starts hidden. Any
            // exception from hiding is ignored so startup still completes.
            if (AppDomain.CurrentDomain.GetData("EVTALOR_PackageLoader") != null)
            {
                // GetDockablePane can only find the pane because it was registered just above.
                try { this.Application.GetDockablePane(PaneId).Hide(); } catch { }
            }

            // This is the opposite test of the branch above, so exactly one of the two runs.
            if (AppDomain.CurrentDomain.GetData("EVTALOR_PackageLoader") == null)
            {
                Autodesk.Revit.UI.RibbonPanel pnl = Application.CreatePanel("Biblioteca", "EVTALOR");

                pnl.AddPushButton<ShowBrowserCommand>("CalteLin")
                    .SetImage("/EVTALOR.CalteLin;component/Resources/caltelin_32.png")
                    .SetLargeImage("/EVTALOR.CalteLin;component/Resources/Icons/caltelin_32.png");
            }
        }
    }
}
