/*
 * The first screen in the shell. On load it checks the network, tries an automatic sign-in through
 * SupabaseManager, and then either navigates to the shell's BrowserPage or shows the manual login
 * form. Three panels, for loading, the form and offline, are switched so that the flows below
 * leave one visible. Buttons handle manual login, retrying the connection check, guest entry and
 * opening web pages in the browser.
 */
namespace EVTALOR.CalteLin.UI;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Net.NetworkInformation;
using EVTALOR.CalteLin.Core;

public partial class LoginPage : UserControl
{
    /// <summary>
    /// Kept only to navigate to the shell's BrowserPage after login or guest entry.
    /// </summary>
    private MainBrowserShell _shell;

    public LoginPage(MainBrowserShell shell, ILoginService authService)
    {
        InitializeComponent();
        _shell = shell;
    }

    /// <summary>
    /// Starts with only the loading panel visible while the checks run.
    /// </summary>
    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Inicia em modo invisível/carregando até sabermos se há conexão
        PanelLoading.Visibility = Visibility.Visible;
        PanelOnlineForm.Visibility = Visibility.Collapsed;
        PanelOffline.Visibility = Visibility.Collapsed;

        // GetIsNetworkAvailable only reports that some network interface is up, not that the
        // service is reachable; when it is false, no automatic login is attempted.
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            PanelLoading.Visibility = Visibility.Collapsed;
            PanelOffline.Visibility = Visibility.Visible;
            return;
        }

        bool autoLoginSuccess = await SupabaseManager.TryAutoLoginAsync();
        if (autoLoginSuccess)
        {
            // On success the page is replaced, so the loading panel is never hidden here.
            _shell.NavigateTo(_shell.BrowserPage);
        }
        else
        {
            // Mostra o formulário para login manual
            PanelLoading.Visibility = Visibility.Collapsed;
            PanelOnlineForm.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Shows the form or the offline panel depending on the network state. It does not touch the
    /// loading panel and does not retry automatic login.
    /// </summary>
    private void CheckInternetConnection()
    {
        bool hasInternet = NetworkInterface.GetIsNetworkAvailable();
        
        PanelOnlineForm.Visibility = hasInternet ? Visibility.Visible : Visibility.Collapsed;
        PanelOffline.Visibility = hasInternet ? Visibility.Collapsed : Visibility.Visible;
        
        if (hasInternet)
        {
            // Limpa mensagens de erro ao recuperar a conexão
            TxtError.Visibility = Visibility.Collapsed;
        }
    }

    private void BtnRetryConnection_Click(object sender, RoutedEventArgs e)
    {
        CheckInternetConnection();
    }

    /// <summary>
    /// The button is disabled and relabelled during the attempt; the finally block restores it on
    /// every path, including the early returns.
    /// </summary>
    private async void BtnLogin_Click(object sender, RoutedEventArgs e)
    {
        TxtError.Visibility = Visibility.Collapsed;
        BtnLogin.Content = "A verificar...";
        BtnLogin.IsEnabled = false;

        try 
        {
            // 1. Check Proativo de Internet
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                CheckInternetConnection();
                return;
            }

            string email = TxtEmail.Text.Trim();
            string password = TxtPassword.Password;

            // The email is trimmed but the password is taken exactly as typed.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                TxtError.Text = "Preencha todos os campos.";
                TxtError.Visibility = Visibility.Visible;
                return;
            }

            bool success = await SupabaseManager.LoginAsync(email, password);
            
            if (success)
            {
                _shell.NavigateTo(_shell.BrowserPage);
            }
            else
            {
                // Falls back to the wrong-credentials message unless LastSessionError contains
                // "email_not_confirmed" or "429", which choose more specific messages.
                string errMsg = "E-mail ou senha incorretos.";
                if (SupabaseManager.LastSessionError != null)
                {
                    if (SupabaseManager.LastSessionError.Contains("email_not_confirmed"))
                        errMsg = "Confirme seu e-mail antes de entrar. Verifique sua caixa de entrada.";
                    else if (SupabaseManager.LastSessionError.Contains("429"))
                        errMsg = "Muitas tentativas. Aguarde alguns minutos e tente novamente.";
                }
                TxtError.Text = errMsg;
                TxtError.Visibility = Visibility.Visible;
            }
        }
        catch (Exception ex)
        {
            // Any exception from the login call is shown with its message instead of escaping the
            // async void handler.
            TxtError.Text = $"Erro de conexão: {ex.Message}";
            TxtError.Visibility = Visibility.Visible;
        }
        finally
        {
            BtnLogin.Content = "Entrar";
            BtnLogin.IsEnabled = true;
        }
    }

    private void BtnGuest_Click(object sender, RoutedEventArgs e)
    {
        // Guest entry goes straight to the browser page without any login.
        _shell.NavigateTo(_shell.BrowserPage);
    }

    private void BtnCreateAccount_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // If the browser cannot be started, an error is shown in the same text block used for
            // login errors.
            Process.Start(new ProcessStartInfo("https://library.example/cadastro") { UseShellExecute = true });
        }
        catch
        {
            TxtError.Text = "Erro ao abrir o navegador.";
            TxtError.Visibility = Visibility.Visible;
        }
    }

    private void BtnForgotPassword_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            Process.Start(new ProcessStartInfo("https://library.example/recuperar-senha") { UseShellExecute = true });
        }
        catch
        {
            TxtError.Text = "Erro ao abrir o navegador.";
            TxtError.Visibility = Visibility.Visible;
        }
    }
}
