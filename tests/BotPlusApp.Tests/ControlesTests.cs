/*
 * Checks that the page's controls reach the host and that its answers come back: saved settings,
 * the database date, document links, rotation, back and quit. Each test starts its own app, so the
 * settings it stores stay out of other tests. Many checks read host output lines such as BROWSER:,
 * ALERT:, STATUSBAR: and QUIT through Espera, which consumes lines in the order they were printed.
 */
using Xunit;

namespace BotPlusApp.Tests;

[Collection("app")]
public class ControlesTests
{
	/// <summary>
	/// Clears window.user before the click and waits for it to come back. The asserts that follow
	/// then read the state the host sent for this click, not for an earlier one.
	/// </summary>
	static Task Recibe(App app, string boton) => app.EstadoUsuario(() => app.Pagina.ClickAsync(boton));

	[Fact]
	public async Task Ajustes_GuardanProvinciaYOpcion_YUnNoNumeroNoCambiaNada()
	{
		using var app = await App.Inicia();
		await app.Pagina.FillAsync("#idProv", "6");
		await Recibe(app, "#guardaProv");
		Assert.Equal("Badajoz", await app.Pagina.TextContentAsync("#provincia"));
		Assert.Equal("Extremadura", await app.Pagina.TextContentAsync("#ccaa"));
		Assert.Equal(11, await app.Pagina.EvaluateAsync<int>("() => window.user.botPlusUser.idCCAA"));

		// A non-numeric id still gets a user-state answer, but the stored province stays 6.
		await app.Pagina.FillAsync("#idProv", "abc");
		await Recibe(app, "#guardaProv");
		Assert.Equal(6, await app.Pagina.EvaluateAsync<int>("() => window.user.botPlusUser.idProvincia"));

		await app.EstadoUsuario(() => app.Pagina.SelectOptionAsync("#opcionBusqueda", "2"));
		Assert.Equal(2, await app.Pagina.EvaluateAsync<int>("() => window.user.OpcionBusqueda"));
		// The choice is written to preferences.json in the data folder, with the option stored as
		// a string.
		Assert.Contains("\"OpcionBusqueda\":\"2\"", File.ReadAllText(Path.Combine(app.Datos, "preferences.json")));

		// Ids outside 1..52 reach the page as no province.
		await app.Pagina.FillAsync("#idProv", "60");
		await Recibe(app, "#guardaProv");
		Assert.Equal(0, await app.Pagina.EvaluateAsync<int>("() => window.user.botPlusUser.idProvincia"));
		Assert.Equal("", await app.Pagina.TextContentAsync("#provincia"));
	}

	[Fact]
	public async Task FechaDeLaBase_LlegaALaPagina()
	{
		using var app = await App.Inicia(new() { ["DateDB"] = "05/12/2026" });
		// Blanks the date on the page first, so the wait below ends only once the click has
		// brought the date back from the host.
		await app.Pagina.EvaluateAsync("() => { window.dataBaseDate = ''; document.getElementById('fechaBBDD').textContent = ''; }");
		await app.Pagina.ClickAsync("#fechaDB");
		await app.Pagina.WaitForFunctionAsync("() => document.getElementById('fechaBBDD').textContent === '05/12/2026'");
		Assert.Equal("05/12/2026", await app.Pagina.EvaluateAsync<string>("() => window.dataBaseDate"));
	}

	static async Task PulsaEnlace(App app, string url)
	{
		// Uses the page's muestraJson to show a response holding only a Documento link, then
		// clicks that link inside #respuesta.
		await app.Pagina.EvaluateAsync("u => muestraJson({ Documento: u })", url);
		await app.Pagina.ClickAsync($"#respuesta a");
	}

	[Fact]
	public async Task AbrirDocumento_ImagenesAEMPSYDatacomAbrenSuCopiaFull()
	{
		using var app = await App.Inicia();
		await PulsaEnlace(app, "https://app.example/Datacom/fotos/caja 1.JPG");
		// An image under this path opens from its full subfolder, with the space percent-encoded.
		// The other two links below reach the browser unchanged.
		Assert.Equal("BROWSER: https://app.example/Datacom/fotos/full/caja%201.JPG", app.Espera("BROWSER:"));
		await PulsaEnlace(app, "https://app.example/AEMPS/ft/ficha.pdf");
		Assert.Equal("BROWSER: https://app.example/AEMPS/ft/ficha.pdf", app.Espera("BROWSER:"));
		await PulsaEnlace(app, "https://otro.example/img/x.png");
		Assert.Equal("BROWSER: https://otro.example/img/x.png", app.Espera("BROWSER:"));
	}

	[Fact]
	public async Task AbrirDocumento_SinInternet_Avisa()
	{
		using var app = await App.Inicia(argumentos: "--offline");
		await PulsaEnlace(app, "https://app.example/AEMPS/ft/ficha.pdf");
		Assert.Contains("Sin acceso a Internet | Para visualizar el documento", app.Espera("ALERT:"));
		// Espera returns on the alert line, so a Salida without any BROWSER: line means no browser
		// was opened up to that point.
		Assert.DoesNotContain("BROWSER:", app.Salida);
	}

	[Fact]
	public async Task GirarAtrasYSalir_LleganALaPagina()
	{
		using var app = await App.Inicia();
		app.Envia("rotate landscape");
		// Landscape hides the status bar and portrait sets its colour again. window.vecesGiro
		// counts the rotations the page was told about.
		Assert.Equal("STATUSBAR: none", app.Espera("STATUSBAR:"));
		await app.Pagina.WaitForFunctionAsync("() => window.vecesGiro === 1");
		app.Envia("rotate portrait");
		Assert.Equal("STATUSBAR: #81509A", app.Espera("STATUSBAR:"));
		await app.Pagina.WaitForFunctionAsync("() => window.vecesGiro === 2");

		await app.Pagina.EvaluateAsync("() => muestraJson({ a: 1 })");
		app.Envia("back");
		// Back clears the shown response and is counted in window.vecesAtras.
		await app.Pagina.WaitForFunctionAsync("() => window.vecesAtras === 1 && document.getElementById('respuesta').textContent === ''");

		await app.Pagina.ClickAsync("#quit");
		app.Espera("QUIT");
		// After QUIT, the host process must exit within ten seconds.
		Assert.True(app.Termino(10));
	}
}
