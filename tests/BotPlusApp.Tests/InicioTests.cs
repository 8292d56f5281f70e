/*
 * Starts the app with a stored user, province, search option and database date, and checks that
 * the bundled index page shows them once loaded. Province 28 shows as Madrid in both the province
 * and region fields, and option 2 shows as Empieza por.
 */
using Xunit;

namespace BotPlusApp.Tests;

[Collection("app")]
public class InicioTests
{
	[Fact]
	public async Task Inicio_LlevaElUsuarioGuardadoALaPagina()
	{
		using var app = await App.Inicia(new()
		{
			["Username"] = "ana", ["Token"] = "t0k", ["idProvincia"] = "28", ["OpcionBusqueda"] = "2", ["DateDB"] = "01/11/2026",
		});
		app.Espera("NAVIGATING: http://app.botplus.local/build/index.html");
		await app.Pagina.WaitForFunctionAsync("() => document.getElementById('fechaBBDD').textContent === '01/11/2026'");
		Assert.Equal("ana", await app.Pagina.TextContentAsync("#usuario"));
		Assert.Equal("Madrid", await app.Pagina.TextContentAsync("#provincia"));
		Assert.Equal("Madrid", await app.Pagina.TextContentAsync("#ccaa"));
		Assert.Equal("Empieza por", await app.Pagina.TextContentAsync("#opcion"));
		Assert.Equal("t0k", await app.Pagina.EvaluateAsync<string>("() => window.user.Token"));
	}
}
