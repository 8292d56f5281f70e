/*
 * Builds the app's shell and registers the download page as a navigation route.
 */
namespace BotPlusApp;

public partial class AppShell : Shell
{
	public AppShell()
	{
		InitializeComponent();
		// The route name is the class name, so navigating to "DownloadPage" opens this page.
		Routing.RegisterRoute(nameof(DownloadPage), typeof(DownloadPage));
	}
}
