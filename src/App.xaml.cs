/*
 * Starts the app by loading its XAML markup, then showing an AppShell as the root page.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;
namespace BotPlusApp
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        private const int WindowWidth = 1012;
        private const int WindowHeight = 862;

        public App()
        {
            // Runs before MainPage is set, so resources declared in App.xaml exist when the shell
            // is built.
            InitializeComponent();
            MainPage = new AppShell();
        }
    }
}
