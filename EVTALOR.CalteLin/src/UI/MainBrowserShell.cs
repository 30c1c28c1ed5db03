namespace EVTALOR.CalteLin.UI;

using Autodesk.Revit.UI;
using EVTALOR.CalteLin.Core;
using System.Windows;
using System.Windows.Controls;

// Controla o Painel Acoplável de verdade (o "Pai"), com roteamento de telas (Navigate-like)
public partial class MainBrowserShell : UserControl, IDockablePaneProvider
{
    private ILoginService _authService;
    
    // Referências às telas internas
    public FamilyBrowserPage BrowserPage { get; private set; }

    public string RevitVersion { get; private set; } = "Unknown";

    /// <summary>
    /// The browser page is built once here and kept, so each navigation to it reuses the same
    /// instance and its state.
    /// </summary>
    public MainBrowserShell(string revitVersion, ILoginService authService)
    {
        InitializeComponent();
        _authService = authService;
        RevitVersion = revitVersion;
        
        BrowserPage = new FamilyBrowserPage(revitVersion, _authService);
        
        // Tela Inicial = LoginPage
        RootContent.Content = new LoginPage(this, authService);
    }

    public void NavigateTo(UserControl nextView)
    {
        RootContent.Content = nextView;
    }

    // Provedor Oficial das Dockable Panes da API
    public void SetupDockablePane(DockablePaneProviderData data)
    {
        // The shell itself is the pane content, and inner pages are swapped in RootContent, so the
        // pane registration never has to change.
        data.FrameworkElement = this;
        data.InitialState = new DockablePaneState
        {
            DockPosition = DockPosition.Right
        };
    }
}
