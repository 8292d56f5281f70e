// Stand-in for the MAUI platform's WebView (see README): Debian's Chromium, driven by Playwright.
// The app's HTML is loaded at a fixed local origin whose files are the app's raw resources. Every
// top-level navigation first goes through the WebView's Navigating; a cancelled one is aborted, so
// the page stays as it was.
using Microsoft.Maui;
using Microsoft.Playwright;

namespace BotPlusHost;

public sealed class Navegador
{
	public const string Origen = "http://app.botplus.local/";

	public static Navegador Actual { get; private set; }

	IPlaywright playwright;
	Microsoft.Playwright.IBrowser navegador;
	public IPage Pagina { get; private set; }
	public IWebView WebView { get; set; }
	HiloPrincipal hilo;
	string htmlInicio;

	public static async Task<Navegador> Inicia(HiloPrincipal hilo, string chromium, int puertoDepuracion)
	{
		var n = new Navegador { hilo = hilo };
		n.playwright = await Microsoft.Playwright.Playwright.CreateAsync();
		var argumentos = new List<string> { "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
			"--disable-background-networking", "--disable-component-update", "--disable-sync" };
		if (puertoDepuracion > 0)
			argumentos.AddRange(new[] { $"--remote-debugging-port={puertoDepuracion}", "--remote-debugging-address=127.0.0.1" });
		n.navegador = await n.playwright.Chromium.LaunchAsync(new()
		{
			ExecutablePath = chromium,
			Headless = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")),
			Args = argumentos,
		});
		n.Pagina = await n.navegador.NewPageAsync(new() { ViewportSize = new() { Width = 412, Height = 800 } });
		n.Pagina.Console += (_, m) => Consola.Escribe("CONSOLE: " + m.Text);
		await n.Pagina.RouteAsync("**", n.Ruta);
		Actual = n;
		return n;
	}

	public Task CargaHtml(string html)
	{
		htmlInicio = html;
		return Task.Run(() => Pagina.GotoAsync(Origen));
	}

	public Task CargaUrl(string url) => Task.Run(() => Pagina.GotoAsync(new Uri(new Uri(Origen), url).AbsoluteUri));

	async Task Ruta(IRoute ruta)
	{
		var peticion = ruta.Request;
		string url = peticion.Url;
		if (peticion.IsNavigationRequest && peticion.Frame.ParentFrame == null && url != Origen)
		{
			Consola.Escribe("NAVIGATING: " + url);
			bool cancelada = WebView != null && await hilo.EnHilo(() => Task.FromResult(WebView.Navigating(WebNavigationEvent.NewPage, url)));
			if (cancelada)
			{
				await ruta.AbortAsync("aborted");
				return;
			}
		}
		if (!url.StartsWith(Origen))
		{
			await ruta.ContinueAsync();
			return;
		}
		string camino = Uri.UnescapeDataString(new Uri(url).AbsolutePath.TrimStart('/'));
		string archivo = SistemaArchivosHost.Paquete(camino);
		if (camino == "")
			await ruta.FulfillAsync(new() { ContentType = "text/html", Body = htmlInicio ?? "" });
		else if (File.Exists(archivo))
			await ruta.FulfillAsync(new() { Path = archivo });
		else
			await ruta.FulfillAsync(new() { Status = 404, Body = "" });
	}

	/// <summary>Runs a script in the page and returns its value as text (null when it fails).</summary>
	public Task<string> Evalua(string script) => Task.Run(async () =>
	{
		try
		{
			var valor = await Pagina.EvaluateAsync(script);
			return valor?.ValueKind == System.Text.Json.JsonValueKind.String ? valor.Value.GetString() : valor?.GetRawText();
		}
		catch (Exception ex)
		{
			Consola.Escribe("SCRIPT ERROR: " + ex.Message.Split('\n')[0]);
			return null;
		}
	});

	public Task Captura(string archivo) => Task.Run(() => Pagina.ScreenshotAsync(new() { Path = archivo, FullPage = true }));

	public void Cierra()
	{
		try { Task.Run(() => navegador.CloseAsync()).Wait(3000); } catch { }
	}
}
