/*
 * Covers how the database is downloaded and installed between the app and a local test server:
 * first install, update offers, device checks, a pause in the network, failed downloads, and a
 * manual install from a picked zip. The host prints its dialogs and steps as lines (ALERT:, PAGE:,
 * PICK:, CLIPBOARD:), and the test answers by writing a line to its standard input, either an
 * option number or a file path. Espera reads the output strictly in order, so each wait must
 * follow the order in which the host prints.
 */
using System.Text.Json;
using Xunit;

namespace BotPlusApp.Tests;

[Collection("app")]
public class DescargaTests
{
	/// <summary>
	/// Signs in from the page with the credentials the server was given through --user.
	/// </summary>
	static async Task Entra(App app)
	{
		await app.Pagina.FillAsync("#login", "ana");
		await app.Pagina.FillAsync("#pass", "secreto");
		await app.Pagina.ClickAsync("#entrar");
	}

	[Fact]
	public async Task PrimeraInstalacion_DescargaDescomprimeYVuelve()
	{
		// The server is started with the user plus the timestamp and date to report. The checks on
		// bbddinfo.json below expect those same values back.
		using var servidor = Servidor.Inicia("--user ana:secreto --timestamp 7 --fecha 02/12/2026");
		using var app = await App.Inicia(urlServicio: servidor.Url);
		await Entra(app);
		app.Espera("ALERT: ¿Descargar la BBDD de BOTPLUS App ahora?");
		app.Envia("1");
		app.Espera("PAGE: DownloadPage");
		app.Espera("PROGRESS: 100 %");
		app.Espera("NAVIGATED: MainPage");
		// The server must print this line, showing that it received a report of a successful
		// download.
		servidor.Espera("PROBLEMA: 0 Proceso de descarga: Descarga correcta");

		string appData = Path.Combine(app.Datos, "appdata");
		Assert.True(File.Exists(Path.Combine(appData, "db", "MedicamentosDB.db")));
		// The downloaded zip is gone once it has been unpacked into db.
		Assert.False(File.Exists(Path.Combine(appData, "zipddbb.zip")));
		var info = JsonDocument.Parse(File.ReadAllText(Path.Combine(appData, "bbddinfo.json"))).RootElement;
		Assert.Equal(7, info.GetProperty("Timestamp").GetInt64());
		Assert.Equal("02/12/2026", info.GetProperty("Fecha").GetString());

		// A query right after the install shows that the unpacked database answers.
		var res = await app.Consulta("MedsByName", "ibuprofeno cinfa");
		Assert.Contains("IBUPROFENO CINFA 600 mg", res.GetProperty("Resultados")[0].GetProperty("NombreCompleto").GetString());
	}

	/// <summary>
	/// A service that tells of a database at urlZip (its own zip when null) and sends that zip in
	/// two parts, with pausa seconds between them.
	/// </summary>
	sealed class ServicioLento : IDisposable
	{
		readonly System.Net.HttpListener oyente = new();
		public string Url { get; }

		public ServicioLento(int pausa, string urlZip = null)
		{
			// Listens on a free loopback port, and Url copies the login path the app uses. One
			// listener answers both the last-database request and the zip download.
			string raiz = $"http://127.0.0.1:{Proceso.PuertoLibre()}/";
			Url = raiz + "api/botplusapi/login/";
			string zip = Path.Combine(Path.GetTempPath(), $"botplus-test-{Guid.NewGuid():N}.zip");
			// The zip is built from the same SQL as the test server's databases and read into
			// memory, and the temporary file is then deleted.
			BotPlusServer.BaseDatos.ConstruyeZip(Path.Combine(Proceso.Raiz, "stubs", "Server", "sql"), zip);
			byte[] datos = File.ReadAllBytes(zip);
			File.Delete(zip);
			oyente.Prefixes.Add(raiz);
			oyente.Start();
			Task.Run(async () =>
			{
				while (oyente.IsListening)
				{
					var c = await oyente.GetContextAsync();
					// Each request gets its own task, so a paused transfer does not hold up the
					// accept loop.
					_ = Task.Run(async () =>
					{
						if (c.Request.Url.AbsolutePath.EndsWith("BotPlusAppLastDatabase"))
						{
							// A path ending in BotPlusAppLastDatabase gets this JSON, and every
							// other path is sent the zip.
							byte[] json = JsonSerializer.SerializeToUtf8Bytes(new { URL = urlZip ?? raiz + "bbdd.zip", Timestamp = 3, Fecha = "04/12/2026", LogDescarga = false });
							await c.Response.OutputStream.WriteAsync(json);
						}
						else
						{
							// The full length is set before the first write. With 300 bytes, the
							// first write sends 100, then after the pause the second write sends
							// the other 200.
							c.Response.ContentLength64 = datos.Length;
							await c.Response.OutputStream.WriteAsync(datos.AsMemory(0, datos.Length / 3));
							await c.Response.OutputStream.FlushAsync();
							await Task.Delay(pausa * 1000);
							await c.Response.OutputStream.WriteAsync(datos.AsMemory(datos.Length / 3));
						}
						c.Response.Close();
					});
				}
			});
		}

		/// <summary>
		/// Closing the listener stops it serving, and the loop checks IsListening before each wait.
		/// </summary>
		public void Dispose() => oyente.Close();
	}

	[Fact]
	public async Task Descarga_UnaPausaDeLaRedNoLaDaPorTerminada()
	{
		// A four-second pause partway through the transfer must not end the download as finished
		// or failed.
		using var servicio = new ServicioLento(4);
		using var app = await AceptaDescarga(servicio.Url);
		app.Espera("NAVIGATED: MainPage");
		Assert.DoesNotContain("Ha habido un problema", app.Salida);
		Assert.True(File.Exists(Path.Combine(app.Datos, "appdata", "db", "MedicamentosDB.db")));
		Assert.Contains("\"Timestamp\":3", File.ReadAllText(Path.Combine(app.Datos, "appdata", "bbddinfo.json")));
	}

	[Fact]
	public async Task Descarga_QueFallaDosVeces_AvisaYVuelve()
	{
		// The zip URL points at a second free port with nothing listening on it, so every attempt
		// to fetch the zip fails.
		using var servicio = new ServicioLento(0, $"http://127.0.0.1:{Proceso.PuertoLibre()}/bbdd.zip");
		using var app = await AceptaDescarga(servicio.Url);
		app.Espera("ALERT: No se ha podido descargar la BBDD");
		app.Envia("1");
		app.Espera("NAVIGATED: MainPage");
		// With no bbddinfo.json, nothing is recorded as installed.
		Assert.False(File.Exists(Path.Combine(app.Datos, "appdata", "bbddinfo.json")));
	}

	[Fact]
	public async Task BaseNueva_DispositivoRegistrado_OfreceActualizar()
	{
		using var servidor = Servidor.Inicia("--user ana:secreto --timestamp 5");
		// The installed database has timestamp 1 and the server reports 5, so the server's
		// database is newer.
		using var app = await App.Inicia(urlServicio: servidor.Url, datos: App.DatosConBase(timestamp: 1));
		await Entra(app);
		servidor.Espera("CHECKDEVICE: ana ok");
		app.Espera("ALERT: ¿Actualizar la BBDD de BOTPLUS App ahora?");
		// Answering 2 turns the update down, and no DownloadPage line may have appeared.
		app.Envia("2");
		Assert.DoesNotContain("PAGE: DownloadPage", app.Salida);
	}

	[Fact]
	public async Task BaseNueva_DispositivoNoRegistrado_DaElMensajeDelServicio()
	{
		using var servidor = Servidor.Inicia("--user ana:secreto --timestamp 5");
		// The stored token is not the one the server knows for this user, so the device check
		// fails and the service's own message is shown.
		using var app = await App.Inicia(new() { ["Username"] = "ana", ["Token"] = "otro" }, servidor.Url, datos: App.DatosConBase(timestamp: 1));
		Assert.Contains("No se puede actualizar la Base de datos | Este dispositivo no está registrado para el usuario.", app.Espera("ALERT:"));
	}

	[Fact]
	public async Task SinBaseYSinInternet_AvisaYSale()
	{
		// The app is signed in but has no database and no connection, so it can only warn;
		// accepting the alert makes it quit.
		using var app = await App.Inicia(new() { ["Username"] = "ana", ["Token"] = "t" }, argumentos: "--offline");
		Assert.Contains("Sin acceso a Internet", app.Espera("ALERT:"));
		app.Envia("1");
		app.Espera("QUIT");
	}

	/// <summary>Starts a signed-in app with no database and accepts the download it offers.</summary>
	static async Task<App> AceptaDescarga(string urlServicio)
	{
		// The preferences already hold a user and token, so the app offers the download at start
		// with no sign-in.
		var app = await App.Inicia(new() { ["Username"] = "ana", ["Token"] = "t" }, urlServicio);
		app.Espera("ALERT: ¿Descargar la BBDD");
		app.Envia("1");
		app.Espera("PAGE: DownloadPage");
		return app;
	}

	static async Task<App> AbreDescarga(Servidor servidor)
	{
		var app = await AceptaDescarga(servidor.Url);
		// Sending tap while on the download page must bring up the dialog for when the database
		// cannot be downloaded.
		app.Envia("tap");
		app.Espera("ALERT: ¿No puede descargar la BBDD?");
		return app;
	}

	[Fact]
	public async Task Logo_DescargaManual_CopiaLaUrlAbreElNavegadorYSale()
	{
		using var servidor = Servidor.Inicia();
		using var app = await AbreDescarga(servidor);
		app.Envia("1");
		// Strips the prefix to get the copied URL, which must also be the one opened in the
		// browser.
		string url = app.Espera("CLIPBOARD:").Substring("CLIPBOARD: ".Length);
		Assert.EndsWith("/descargas/bbdd.zip", url);
		Assert.Equal("BROWSER: " + url, app.Espera("BROWSER:"));
		app.Espera("QUIT");
	}

	[Fact]
	public async Task Logo_Continuar_InstalaElZipElegido()
	{
		using var servidor = Servidor.Inicia("--timestamp 9 --fecha 03/12/2026");
		string zip = Path.Combine(Path.GetTempPath(), $"botplus-test-{Guid.NewGuid():N}.zip");
		// The zip is built from the same SQL as the server's databases, and it is picked by
		// sending its path as the answer to PICK:.
		BotPlusServer.BaseDatos.ConstruyeZip(Path.Combine(Proceso.Raiz, "stubs", "Server", "sql"), zip);
		using var app = await AbreDescarga(servidor);
		app.Envia("2");
		app.Espera("PICK:");
		app.Envia(zip);
		app.Espera("ALERT: BBDD instalada correctamente");
		app.Envia("1");
		app.Espera("NAVIGATED: MainPage");
		Assert.True(File.Exists(Path.Combine(app.Datos, "appdata", "db", "PActivosDB.db")));
		// Installing from a picked zip leaves the chosen file in place.
		Assert.True(File.Exists(zip));
		// The recorded timestamp matches the 9 the server was started with.
		Assert.Contains("\"Timestamp\":9", File.ReadAllText(Path.Combine(app.Datos, "appdata", "bbddinfo.json")));
		File.Delete(zip);
	}

	[Fact]
	public async Task Logo_Continuar_UnArchivoQueNoEsZipAvisa()
	{
		using var servidor = Servidor.Inicia();
		string archivo = Path.Combine(Path.GetTempPath(), $"botplus-test-{Guid.NewGuid():N}.zip");
		// The file has a .zip name but holds plain text.
		File.WriteAllText(archivo, "no es un zip");
		using var app = await AbreDescarga(servidor);
		app.Envia("2");
		app.Espera("PICK:");
		app.Envia(archivo);
		app.Espera("ALERT: No se ha podido instalar la BBDD");
		Assert.False(File.Exists(Path.Combine(app.Datos, "appdata", "bbddinfo.json")));
		File.Delete(archivo);
	}
}
