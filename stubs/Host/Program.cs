// Stand-in for the MAUI platform and the device (see README). Starts the app from
// MauiProgram.CreateMauiApp(), creates its window, gives its pages stand-in handlers, and runs one
// main-thread loop. Options: --data DIR (preferences, app data and cache; default ~/.botplus-host),
// --offline (no Internet), --debug-port N (Chromium's remote debugging on 127.0.0.1),
// --chromium PATH. Console commands: back, rotate [landscape|portrait], tap, screenshot FILE, quit.
using System.Reflection;
using BotPlusApp;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Platform;

namespace BotPlusHost;

public static class Programa
{
	static HiloPrincipal hilo;
	static MauiContext contexto;

	public static int Main(string[] args)
	{
		string carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".botplus-host");
		string chromium = "/usr/bin/chromium";
		bool sinInternet = false;
		int puerto = 0;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--data": carpeta = Path.GetFullPath(args[++i]); break;
				case "--offline": sinInternet = true; break;
				case "--debug-port": puerto = int.Parse(args[++i]); break;
				case "--chromium": chromium = args[++i]; break;
				default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
			}
		}

		var consola = new Consola();
		Dispositivo.Instala(carpeta, sinInternet, consola);
		hilo = new HiloPrincipal();
		DispatcherProvider.SetCurrent(hilo);
		Navegador.Inicia(hilo, chromium, puerto).GetAwaiter().GetResult();
		consola.Comando = linea => hilo.EnHilo(async () => { await Ejecuta(linea); return 0; });
		consola.Lee();
		Consola.Escribe($"HOST: data {carpeta}");
		hilo.Ejecuta(() => Arranca(consola));
		return 0;
	}

	static void Arranca(Consola consola)
	{
		DependencyService.RegisterSingleton<IFontNamedSizeService>(new TamanosFuente());
		var mauiApp = MauiProgram.CreateMauiApp();
		var servicios = new ServiciosHost(mauiApp.Services, hilo, consola);
		var app = servicios.GetRequiredService<IApplication>();
		app.ToHandler(new MauiContext(servicios));
		contexto = new MauiContext(new ServiciosHost(mauiApp.Services.CreateScope().ServiceProvider, hilo, consola));
		var ventana = app.CreateWindow(new ActivationState(contexto));
		ventana.ToHandler(contexto);
		ventana.Created();
		ventana.Activated();

		// A platform subscribes the window to alerts when the window's page gets its handler; the
		// Shell has none here, so the window is subscribed as a platform does.
		var alertas = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(ventana);
		alertas.GetType().GetMethod("Subscribe", Type.EmptyTypes)!.Invoke(alertas, null);
		var shell = (Shell)((Window)ventana).Page;
		shell.DescendantAdded += (_, e) => DaManejador(e.Element as Page);
		shell.Navigated += (_, _) =>
		{
			DaManejador(shell.CurrentPage);
			Consola.Escribe("NAVIGATED: " + shell.CurrentPage?.GetType().Name);
		};
		// The Shell has no handler here to build its first page, so the current ShellContent's
		// page is created and given a handler by hand.
		var contenido = ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
		DaManejador(contenido);
		Consola.Escribe("HOST: started");
	}

	static void DaManejador(Page pagina)
	{
		if (pagina != null && pagina.Handler == null)
		{
			pagina.ToHandler(contexto);
			Consola.Escribe("PAGE: " + pagina.GetType().Name);
		}
	}

	static async Task Ejecuta(string linea)
	{
		string[] partes = linea.Split(' ', 2);
		switch (partes[0])
		{
			case "back":
				Shell.Current?.SendBackButtonPressed();
				break;
			case "rotate":
				var actual = Dispositivo.Pantalla.MainDisplayInfo.Orientation;
				var nueva = partes.Length > 1
					? (partes[1] == "landscape" ? DisplayOrientation.Landscape : DisplayOrientation.Portrait)
					: (actual == DisplayOrientation.Landscape ? DisplayOrientation.Portrait : DisplayOrientation.Landscape);
				Dispositivo.Pantalla.Gira(nueva);
				Consola.Escribe("ROTATED: " + nueva);
				var barra = Shell.Current?.CurrentPage?.Behaviors.OfType<CommunityToolkit.Maui.Behaviors.StatusBarBehavior>().FirstOrDefault();
				if (barra != null)
					Consola.Escribe("STATUSBAR: " + (barra.StatusBarColor?.ToArgbHex() ?? "none"));
				break;
			case "tap":
				var boton = Shell.Current?.CurrentPage?.GetVisualTreeDescendants().OfType<ImageButton>().FirstOrDefault();
				// A tap clicks the first ImageButton in the current page's visual tree, wherever
				// it sits, unlike a touch screen, where a tap hits only the button under the
				// finger.
				if (boton != null) ((IButton)boton).Clicked();
				else Consola.Escribe("HOST: nothing to tap");
				break;
			case "screenshot":
				await Navegador.Actual.Captura(partes.Length > 1 ? partes[1] : "screenshot.png");
				Consola.Escribe("SCREENSHOT: " + (partes.Length > 1 ? partes[1] : "screenshot.png"));
				break;
			case "quit":
				Termina(0);
				break;
			default:
				Consola.Escribe("HOST: commands: back, rotate [landscape|portrait], tap, screenshot FILE, quit");
				break;
		}
	}

	public static void Termina(int codigo)
	{
		Navegador.Actual?.Cierra();
		Environment.Exit(codigo);
	}
}
