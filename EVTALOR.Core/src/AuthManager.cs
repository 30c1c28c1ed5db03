/*
 * Gates access in three steps. A remembered positive answer returns at once; otherwise the stored
 * license is checked for expiry and machine match, then checked online. Any failed check deletes
 * the license and opens the modal login window. A positive result is kept in a static flag for the
 * life of the process.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace EVTALOR.Core
{
    public static class AuthManager
    {
        /// <summary>
        /// Nothing here sets this back to false, so a license that expires during a session goes
        /// unnoticed until the process restarts.
        /// </summary>
        private static bool _isAuthenticated = false;

        public static bool CheckAccess()
        {
            if (_isAuthenticated) return true;

            // 1. Tenta carregar licença local
            var license = LicenseStorage.LoadLicense();

            if (license == null)
            {
                return PromptLogin("Nenhuma licença encontrada. Faça login.");
            }

            // 2. Verifica validade local (Data)
            if (license.ExpirationDate < DateTime.Now)
            {
                LicenseStorage.DeleteLicense();
                return PromptLogin("Sua licença expirou. Faça login para renovar.");
            }

            // 3. Verifica HardwareID (Anti-piratas)
            string currentHwId = HardwareInfo.GetHardwareId();
            // The hash is recomputed on every check, so a replaced CPU or board counts as a
            // different machine and forces a new login.
            if (license.HardwareId != currentHwId)
            {
                LicenseStorage.DeleteLicense();
                return PromptLogin("Licença inválida para esta máquina.");
            }

            // 4. Validação Online
            try
            {
                // Task.Run moves the await onto the thread pool, so blocking on .Result from the
                // UI thread does not deadlock on its synchronization context.
                var result = Task.Run(async () => await ApiService.CheckStatusAsync(license.Email)).Result;
                if (!result.Success)
                {
                    // Se o servidor diz que não tá ok (ex: bloqueado), força logout
                    LicenseStorage.DeleteLicense();
                    return PromptLogin($"Acesso negado: {result.Message}");
                }
            }
            catch
            {
                // Se não tiver internet, deixa passar com base no cache local (Offline Mode)
            }

            _isAuthenticated = true;
            return true;
        }

        private static bool PromptLogin(string message)
        {
            if (!string.IsNullOrEmpty(message))
                MessageBox.Show(message, "EVTALOR - Aviso", MessageBoxButton.OK, MessageBoxImage.Warning);

            LoginWindow login = new LoginWindow();
            // ShowDialog blocks until the window closes. Closing it without a successful login
            // yields false, so only a successful login returns true here.
            bool? res = login.ShowDialog();

            if (res == true)
            {
                _isAuthenticated = true;
                return true;
            }
            return false;
        }
    }
}
