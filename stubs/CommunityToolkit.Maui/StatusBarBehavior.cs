// Stand-in for CommunityToolkit.Maui, which the NuGet registry here does not serve. It holds only
// what the app calls: the status bar behaviour of MainPage.xaml and UseMauiCommunityToolkit().
// There is no status bar here, so the behaviour only keeps its values.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Core
{
	public enum StatusBarStyle { Default, LightContent, DarkContent }
}

namespace CommunityToolkit.Maui.Behaviors
{
	using CommunityToolkit.Maui.Core;

	public class StatusBarBehavior : Behavior<Page>
	{
		public static readonly BindableProperty StatusBarColorProperty =
			BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);

		public static readonly BindableProperty StatusBarStyleProperty =
			BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior), StatusBarStyle.Default);

		public Color StatusBarColor
		{
			get => (Color)GetValue(StatusBarColorProperty);
			set => SetValue(StatusBarColorProperty, value);
		}

		public StatusBarStyle StatusBarStyle
		{
			get => (StatusBarStyle)GetValue(StatusBarStyleProperty);
			set => SetValue(StatusBarStyleProperty, value);
		}
	}
}

namespace CommunityToolkit.Maui
{
	public static class AppBuilderExtensions
	{
		public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
	}
}
