/*
 * Code-behind for the About window. The constructor loads the XAML and clears the grid background.
 * Pressing the left mouse button drags the window, and a button closes it. Each link handler
 * passes a fixed web or mail target to one helper, which hands it to the operating system.
 */
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

namespace EVTALOR.CalteLin.UI
{
    public partial class AboutWindow : System.Windows.Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            // Desativa o plano de fundo do #MainGrid para expor a transparência do .xaml
            MainGrid.Background = null;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Any exception from the shell-execute attempt triggers a second plain attempt. An
        /// exception from that second attempt is not caught here and reaches the click handler.
        /// </summary>
        private void AbrirNavegador(string url)
        {
            try
            {
                // UseShellExecute lets the OS default handler open web and mailto targets instead
                // of treating them as executables.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch 
            {
                Process.Start(url);
            }
        }

        private void LinkPlugins_Click(object sender, MouseButtonEventArgs e)
        {
            AbrirNavegador("https://exampleco.example/plugins/");
        }

        private void LinkWebsite_Click(object sender, MouseButtonEventArgs e)
        {
            AbrirNavegador("https://exampleco.example/");
        }

        private void LinkLinkedIn_Click(object sender, MouseButtonEventArgs e)
        {
            AbrirNavegador("https://br.linkedin.com/company/exampleco");
        }

        private void LinkEmail_Click(object sender, MouseButtonEventArgs e)
        {
            // A mailto target opens the default mail client rather than a browser.
            AbrirNavegador("mailto:inovação@exampleco.example");
        }

        private void LinkInstagram_Click(object sender, MouseButtonEventArgs e)
        {
            AbrirNavegador("https://www.instagram.com/exampleco/");
        }

        private void LinkTikTok_Click(object sender, MouseButtonEventArgs e)
        {
            AbrirNavegador("https://www.tiktok.com/@exampleco_digital");
        }
    }
}
