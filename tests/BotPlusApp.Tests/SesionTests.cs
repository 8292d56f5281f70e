/*
 * Drives the running app's page through the App and Servidor helpers to log in and log out. Each
 * test then reads window.user and page elements to check the session state. Entra fills the login
 * form and clicks the button through EstadoUsuario. The "app" collection keeps these tests from
 * running in parallel with one another.
 */
using Xunit;

namespace BotPlusApp.Tests;

[Collection("app")]
public class SesionTests
{
	static async Task Entra(App app, string usuario, string clave)
	{
		await app.Pagina.FillAsync("#login", usuario);
		await app.Pagina.FillAsync("#pass", clave);
		await app.EstadoUsuario(() => app.Pagina.ClickAsync("#entrar"));
	}

	[Fact]
	public async Task Entrar_ConClaveBuenaMalaYSinServicio()
	{
		// The password contains an ampersand, and a later login succeeds with it, so it must reach
		// the service unchanged.
		using var servidor = Servidor.Inicia("--user ana:se&creto");
		using var app = await App.Inicia(urlServicio: servidor.Url);

		await Entra(app, "ana", "mala");
		// A wrong password gives a nonzero Status and leaves the username empty.
		Assert.NotEqual(0, await app.Pagina.EvaluateAsync<int>("() => window.user.Status"));
		Assert.Equal("Usuario o contraseña incorrectos", await app.Pagina.TextContentAsync("#mensaje"));
		Assert.Equal("", await app.Pagina.EvaluateAsync<string>("() => window.user.botPlusUser.Username"));

		await Entra(app, "ana", "se&creto");
		Assert.Equal(0, await app.Pagina.EvaluateAsync<int>("() => window.user.Status"));
		Assert.Equal("ana", await app.Pagina.TextContentAsync("#usuario"));
		Assert.NotEqual("", await app.Pagina.EvaluateAsync<string>("() => window.user.Token"));
		// The database check starts: with no database installed the download is offered.
		app.Espera("ALERT: ¿Descargar la BBDD de BOTPLUS App ahora?");
		// After the app answers "2" to the download question, it is expected to quit.
		app.Envia("2");
		app.Espera("QUIT");
	}

	[Fact]
	public async Task Entrar_SinServicio_DaErrorDeConexion()
	{
		// When no service URL is given, login fails with Status -1 and a connection error message.
		using var app = await App.Inicia();
		await Entra(app, "ana", "x");
		Assert.Equal(-1, await app.Pagina.EvaluateAsync<int>("() => window.user.Status"));
		Assert.StartsWith("Error de conexión", await app.Pagina.TextContentAsync("#mensaje"));
	}

	[Fact]
	public async Task SalirDeLaSesion_BorraUsuarioYToken()
	{
		// The app starts with a stored username and token and raises an alert at startup, which
		// the test answers with "1" before logging out.
		using var app = await App.Inicia(new() { ["Username"] = "ana", ["Token"] = "t0k", ["DateDB"] = "x" });
		app.Espera("ALERT:");
		app.Envia("1");
		await app.EstadoUsuario(() => app.Pagina.ClickAsync("#salir"));
		// Joining the username and token checks in one assertion that both are now empty.
		Assert.Equal("", await app.Pagina.EvaluateAsync<string>("() => window.user.botPlusUser.Username + window.user.Token"));
		Assert.Equal("", await app.Pagina.TextContentAsync("#usuario"));
	}
}
