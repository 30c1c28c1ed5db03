/*
 * Code-behind for the modal login dialog. On success, the sign-in handler calls LoginAsync, saves
 * the license bound to this machine's hash and closes with DialogResult true. On failure it shows
 * the returned message and enables the button again. The close button sets DialogResult false,
 * which AuthManager reads as a refused login.
 */
using EVTALOR.Core.DTOs;
using System;
using System.Diagnostics;
using System.Windows;

namespace EVTALOR.Core
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        private async void BtnEntrar_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled during the request so a second click cannot start a parallel
            // login. It is enabled again only on failure, because success closes the window.
            BtnEntrar.IsEnabled = false;
            TxtStatus.Text = "Verificando licença...";

            string email = TxtEmail.Text;
            string pass = TxtSenha.Password;

            var response = await ApiService.LoginAsync(email, pass);

            if (response.Success)
            {
                // Recomputed here rather than taken from LoginAsync. Both calls query WMI the same
                // way, so the stored ID matches the one that was sent.
                string hwId = HardwareInfo.GetHardwareId();
                LicenseStorage.SaveLicense(response.Data, email, hwId);

                MessageBox.Show("Login realizado com sucesso!", "EVTALOR", MessageBoxButton.OK, MessageBoxImage.Information);
                // This value becomes the return value of ShowDialog in AuthManager.PromptLogin.
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                TxtStatus.Text = response.Message;
                BtnEntrar.IsEnabled = true;
            }
        }

        private void BtnFechar_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute hands the URL to the default browser. If that throws, the
                // message box below lets the user open the link by hand.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                e.Handled = true;
            }
            catch
            {
                MessageBox.Show("Copie e cole este link no navegador: " + e.Uri.AbsoluteUri);
            }
        }
    }
}
