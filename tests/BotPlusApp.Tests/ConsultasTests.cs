/*
 * Drives the app's page to run searches and list queries against the sample databases that
 * AppConBase installs, and checks the JSON sets that come back. Every test in the class shares one
 * running app, so page state such as the search option or the stored province carries over from
 * one test to the next. For that reason each test stores the province it needs, and the search
 * test sets the option back to 1 when it finishes. The Collection attribute groups these tests
 * with the other app tests, so xUnit does not run them in parallel.
 */
using System.Text.Json;
using Xunit;

namespace BotPlusApp.Tests;

/// <summary>One app with the server's sample databases installed, for the query jobs.</summary>
public sealed class AppConBase : IAsyncLifetime
{
	public App App { get; private set; }
	/// <summary>
	/// xUnit calls this once before the class's first test. The data folder is built before the
	/// host starts, so the app launches with a database already installed.
	/// </summary>
	public async Task InitializeAsync() => App = await App.Inicia(datos: App.DatosConBase());
	/// <summary>
	/// App.Dispose stops the host and deletes its data folder, so the databases built for this
	/// fixture go with it.
	/// </summary>
	public Task DisposeAsync() { App.Dispose(); return Task.CompletedTask; }
}

[Collection("app")]
public class ConsultasTests : IClassFixture<AppConBase>
{
	readonly App app;
	public ConsultasTests(AppConBase fixture) => app = fixture.App;

	/// <summary>
	/// Both helpers read the Resultados array of a query's set. GetProperty throws if an entry
	/// lacks the property, and that fails the test.
	/// </summary>
	static List<string> Nombres(JsonElement conj) =>
		conj.GetProperty("Resultados").EnumerateArray().Select(r => r.GetProperty("NombreCompleto").GetString()).ToList();

	static List<string> Tipos(JsonElement conj) =>
		conj.GetProperty("Resultados").EnumerateArray().Select(r => r.GetProperty("CodTipoRegistro").GetString()).ToList();


	[Fact]
	public async Task Busqueda_PorNombreCodigoYRegistro()
	{
		var res = await app.Busca("ibuprofeno");
		Assert.Contains(Nombres(res), n => n.StartsWith("IBUPROFENO CINFA 600 mg"));
		Assert.Contains("PAH", Tipos(res));
		Assert.Contains("ASOH", Tipos(res));
		// Picks the entry of type PAH with Id 1 from the mixed results. First throws if nothing
		// matches, so a missing entry fails the test.
		var pa = res.GetProperty("Resultados").EnumerateArray().First(r => r.GetProperty("CodTipoRegistro").GetString() == "PAH" && r.GetProperty("Id").GetInt64() == 1);
		Assert.Equal(new[] { 1 }, pa.GetProperty("ListaIntolerancias").EnumerateArray().Select(i => i.GetInt32()));
		Assert.Contains("Dolor", Nombres(await app.Busca("dolor")));

		// Numeric input: this one must return Id 101 and nothing else. The two below must still
		// bring back the product whose name starts with the given text.
		Assert.Equal(new[] { 101L }, (await app.Busca("654321")).GetProperty("Resultados").EnumerateArray().Select(r => r.GetProperty("Id").GetInt64()));
		Assert.Contains(Nombres(await app.Busca("6543210")), n => n.StartsWith("IBUPROFENO CINFA"));
		Assert.Contains(Nombres(await app.Busca("63451")), n => n.StartsWith("IBUPROFENO CINFA"));

		// Option 1 finds a word inside another; option 2 only at its start.
		Assert.Contains("Úlcera péptica", Nombres(await app.Busca("cera")));
		await app.Pagina.SelectOptionAsync("#opcionBusqueda", "2");
		// Selecting the option only changes the control. Waiting until window.user shows the new
		// value keeps the next search from running under the old option.
		await app.Pagina.WaitForFunctionAsync("() => window.user.OpcionBusqueda === 2");
		Assert.DoesNotContain("Úlcera péptica", Nombres(await app.Busca("cera")));
		// Option 1 is restored because the app is shared and the other tests search with it.
		await app.Pagina.SelectOptionAsync("#opcionBusqueda", "1");
		await app.Pagina.WaitForFunctionAsync("() => window.user.OpcionBusqueda === 1");
	}

	[Theory]
	[InlineData("MedsFormaFarma", "1")]
	[InlineData("MedsLaboratorio", "1")]
	[InlineData("MedsAgrupacionNac", "AH1001")]
	[InlineData("PActivosAF", "201")]
	[InlineData("MedsAnalisis", "401")]
	[InlineData("MedsConPA", "1")]
	[InlineData("MedsConAso", "501")]
	[InlineData("MedsIndicados", "301")]
	[InlineData("MedsContraindicados", "303")]
	[InlineData("MedsPrecaucion", "304")]
	[InlineData("MedsRAdversa", "305")]
	[InlineData("MedsGT", "M01AE01")]
	[InlineData("MedsGTVMP", "VMP-IBU600")]
	[InlineData("FormulasMag", "")]
	[InlineData("Enfermedades", "")]
	public async Task ListasPorCriterio_DanUnConjuntoConTitulo(string fn, string args)
	{
		// Stores province 28 so every case runs under the same province, whatever an earlier test
		// left. Each InlineData pair is a query name and its argument string, which is empty when
		// the query takes none.
		await app.Provincia(28);
		var conj = await app.Consulta(fn, args);
		// Only the shape is checked here: a non-blank title and at least one result.
		Assert.False(string.IsNullOrWhiteSpace(conj.GetProperty("Titulo").GetString()));
		Assert.NotEmpty(conj.GetProperty("Resultados").EnumerateArray());
	}

	[Fact]
	public async Task AgrupacionAutonomica_ReglasDePrecioDeCadaRegion()
	{
		// Cantabria: its lowest price moves to PVPMenor and the lowest comes from level 106.
		await app.Provincia(39);
		var conj = await app.Consulta("MedsAgrupacionAuto", "AH1001");
		Assert.Equal("Agrupación homogénea Cantabria IBUPROFENO 600 MG 40 COMPRIMIDOS", conj.GetProperty("Titulo").GetString());
		// Compared to 2 decimal places, so any value that rounds to 2.19 or 2.35 passes.
		Assert.Equal(2.19, conj.GetProperty("AuxDbl").GetDouble(), 2);
		Assert.Equal(2.35, conj.GetProperty("AuxDbl2").GetDouble(), 2);

		// Canarias: the lowest comes from level 105, PVPMenor stays its own.
		await app.Provincia(35);
		conj = await app.Consulta("MedsAgrupacionAuto", "AH1001");
		Assert.Equal(2.40, conj.GetProperty("AuxDbl").GetDouble(), 2);
		Assert.Equal(2.30, conj.GetProperty("AuxDbl2").GetDouble(), 2);

		// Comunidad Valenciana: level 110 gives PVPMenor only to the three named substances.
		await app.Provincia(46);
		conj = await app.Consulta("MedsAgrupacionAuto", "AH1005");
		Assert.Equal(24.50, conj.GetProperty("AuxDbl").GetDouble(), 2);
		conj = await app.Consulta("MedsAgrupacionAuto", "AH1001");
		Assert.Equal(2.44, conj.GetProperty("AuxDbl").GetDouble(), 2);

		// No province: the groupings without region, and no region in the title.
		await app.Provincia(0);
		conj = await app.Consulta("MedsAgrupacionAuto", "AH1001");
		Assert.Equal("Agrupación homogénea IBUPROFENO 600 MG 40 COMPRIMIDOS", conj.GetProperty("Titulo").GetString());
	}

	[Fact]
	public async Task AgrupacionNacional_SinIvaSoloEnCanariasCeutaYMelilla()
	{
		// Local helper: it stores the province, runs the national grouping query and returns
		// AuxDbl of the entry with Id 101. Each call stores its own province again because the app
		// is shared.
		async Task<double> Precio101(int provincia)
		{
			await app.Provincia(provincia);
			var conj = await app.Consulta("MedsAgrupacionNac", "AH1001");
			return conj.GetProperty("Resultados").EnumerateArray().First(r => r.GetProperty("Id").GetInt64() == 101).GetProperty("AuxDbl").GetDouble();
		}
		// Province 28 gives 2.50, while 35, 51 and 52 all give the lower 2.40.
		Assert.Equal(2.50, await Precio101(28), 2);
		Assert.Equal(2.40, await Precio101(35), 2);
		Assert.Equal(2.40, await Precio101(51), 2);
		Assert.Equal(2.40, await Precio101(52), 2);
	}
}
