using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.Playwright;

namespace BotPlusApp.Tests;

/// <summary>A program of the repo (host or server stand-in) run as a user runs it, with its output kept.</summary>
public class Proceso : IDisposable
{
	readonly Process proceso;
	readonly List<string> lineas = new();
	int leidas;

	public Proceso(string proyecto, string dll, string argumentos, Dictionary<string, string> entorno = null)
	{
		string config = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
		string ruta = Path.Combine(Raiz, "stubs", proyecto, "bin", config, "net10.0", dll);
		var info = new ProcessStartInfo("dotnet", $"\"{ruta}\" {argumentos}")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
		};
		foreach (var e in entorno ?? new())
			info.Environment[e.Key] = e.Value;
		proceso = Process.Start(info)!;
		proceso.OutputDataReceived += (_, e) => { if (e.Data != null) lock (lineas) { lineas.Add(e.Data); Monitor.PulseAll(lineas); } };
		proceso.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (lineas) lineas.Add("STDERR: " + e.Data); };
		proceso.BeginOutputReadLine();
		proceso.BeginErrorReadLine();
	}

	public static string Raiz
	{
		get
		{
			var d = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(d!.FullName, "BotPlusApp.sln"))) d = d.Parent;
			return d.FullName;
		}
	}

	public static int PuertoLibre()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	public string Salida { get { lock (lineas) return string.Join("\n", lineas); } }

	/// <summary>Waits for the next output line (after the last one waited for) that contains texto.</summary>
	public string Espera(string texto, int segundos = 30)
	{
		var fin = DateTime.UtcNow.AddSeconds(segundos);
		bool terminado = false;
		while (true)
		{
			lock (lineas)
			{
				for (; leidas < lineas.Count; leidas++)
					if (lineas[leidas].Contains(texto))
						return lineas[leidas++];
				if (terminado || DateTime.UtcNow >= fin)
					throw new TimeoutException($"'{texto}' not seen. Output:\n{string.Join("\n", lineas)}");
				if (!proceso.HasExited)
				{
					Monitor.Wait(lineas, TimeSpan.FromMilliseconds(200));
					continue;
				}
			}
			// The program has ended: its last lines may still be on their way.
			proceso.WaitForExit();
			terminado = true;
		}
	}

	public void Envia(string linea)
	{
		proceso.StandardInput.WriteLine(linea);
		proceso.StandardInput.Flush();
	}

	public bool Termino(int segundos) => proceso.WaitForExit(segundos * 1000);

	public virtual void Dispose()
	{
		try { if (!proceso.HasExited) proceso.Kill(true); } catch { }
		proceso.Dispose();
	}
}

/// <summary>The server stand-in on a free port of this machine.</summary>
public sealed class Servidor : Proceso
{
	public string Url { get; }

	Servidor(int puerto, string argumentos)
		: base("Server", "BotPlusServer.dll", $"--port {puerto} --devices \"{Path.Combine(Path.GetTempPath(), $"botplus-test-{puerto}.json")}\" {argumentos}")
	{
		Url = $"http://127.0.0.1:{puerto}/api/botplusapi/login/";
	}

	public static Servidor Inicia(string argumentos = "--user ana:secreto")
	{
		var s = new Servidor(PuertoLibre(), argumentos);
		s.Espera("SERVER: listening");
		return s;
	}
}

/// <summary>The app on the host stand-in, with its page driven over Chromium's debugging port.</summary>
public sealed class App : Proceso
{
	public string Datos { get; }
	public IPage Pagina { get; private set; }
	IPlaywright playwright;
	Microsoft.Playwright.IBrowser navegador;

	App(string datos, int puerto, string argumentos, string urlServicio)
		: base("Host", "BotPlusHost.dll", $"--data \"{datos}\" --debug-port {puerto} {argumentos}",
			new() { ["BOTPLUS_URL_AUTENTICACION"] = urlServicio, ["DISPLAY"] = "" })
	{
		Datos = datos;
	}

	/// <summary>Starts the app with these stored preferences and, if given, the database zip installed.</summary>
	public static async Task<App> Inicia(Dictionary<string, string> preferencias = null, string urlServicio = null,
		string argumentos = "", string datos = null)
	{
		datos ??= Directory.CreateTempSubdirectory("botplus-test-").FullName;
		if (preferencias != null)
			File.WriteAllText(Path.Combine(datos, "preferences.json"), JsonSerializer.Serialize(preferencias));
		int puerto = PuertoLibre();
		var app = new App(datos, puerto, argumentos, urlServicio ?? $"http://127.0.0.1:{PuertoLibre()}/api/botplusapi/login/");
		app.Espera("HOST: started");
		app.playwright = await Microsoft.Playwright.Playwright.CreateAsync();
		app.navegador = await app.playwright.Chromium.ConnectOverCDPAsync($"http://127.0.0.1:{puerto}");
		app.Pagina = app.navegador.Contexts[0].Pages[0];
		// The page asks for the user state once loaded; its answer is the last one of the start.
		for (int i = 0; i < 300 && !app.Salida.Contains("botplusapp/checkUser"); i++)
			await Task.Delay(100);
		await app.Pagina.WaitForFunctionAsync("() => location.pathname === '/build/index.html' && window.user !== undefined");
		await Task.Delay(300);
		return app;
	}

	/// <summary>A data folder with the server's databases installed, as a download leaves it.</summary>
	public static string DatosConBase(long timestamp = 1, string fecha = "01/11/2026")
	{
		string datos = Directory.CreateTempSubdirectory("botplus-test-").FullName;
		string appData = Path.Combine(datos, "appdata");
		BotPlusServer.BaseDatos.Construye(Path.Combine(Raiz, "stubs", "Server", "sql"), Path.Combine(appData, "db"));
		File.WriteAllText(Path.Combine(appData, "bbddinfo.json"), JsonSerializer.Serialize(new { Timestamp = timestamp, Fecha = fecha }));
		return datos;
	}

	/// <summary>Does what a user does on the page and waits for the app's answer to query fn.</summary>
	public async Task<JsonElement> Respuesta(string fn, Func<Task> accion)
	{
		await Pagina.EvaluateAsync("() => { window.ultimaRespuesta = null; }");
		await accion();
		await Pagina.WaitForFunctionAsync($"() => window.ultimaRespuesta && window.ultimaRespuesta.fn === '{fn}'");
		return await Pagina.EvaluateAsync("() => window.ultimaRespuesta.datos") ?? default;
	}

	/// <summary>Does what a user does on the page and waits for the app to send the user state again.</summary>
	public async Task EstadoUsuario(Func<Task> accion)
	{
		await Pagina.EvaluateAsync("() => { window.user = undefined; }");
		await accion();
		await Pagina.WaitForFunctionAsync("() => window.user !== undefined");
	}

	/// <summary>Sends a query from the page as its controls do, and waits for its answer.</summary>
	public Task<JsonElement> Consulta(string fn, string args = "") => Respuesta(fn, async () =>
	{
		await Pagina.SelectOptionAsync("#fn", fn);
		await Pagina.FillAsync("#args", args);
		await Pagina.ClickAsync("#consultar");
	});

	/// <summary>Searches by name or code from the page.</summary>
	public Task<JsonElement> Busca(string texto) => Respuesta("MedsByName", async () =>
	{
		await Pagina.FillAsync("#texto", texto);
		await Pagina.ClickAsync("#buscar");
	});

	/// <summary>Stores the province from the page's settings.</summary>
	public async Task Provincia(int id)
	{
		await Pagina.FillAsync("#idProv", id.ToString());
		await Pagina.ClickAsync("#guardaProv");
		await Pagina.WaitForFunctionAsync($"() => window.user.botPlusUser.idProvincia === {id}");
	}

	public override void Dispose()
	{
		try { navegador?.CloseAsync().Wait(2000); } catch { }
		playwright?.Dispose();
		base.Dispose();
		try { Directory.Delete(Datos, true); } catch { }
	}
}
