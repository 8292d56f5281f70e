/*
 * Opens the app's cards for a medicine, an active ingredient, a combination, a disease and a
 * compounded formula, along with their sections. It also runs catalogue and date-range queries and
 * checks the JSON the host returns. Like the query tests, it shares one app with the sample
 * databases through AppConBase, so the province and page state carry over between tests.
 * AbreDesdeBusqueda and Secciones act as a user would, clicking a search result and then every
 * section button. Consulta sends a named query with its arguments straight from the page's form,
 * and Lleno is the shared check for a non-empty answer.
 */
using System.Text.Json;
using Xunit;

namespace BotPlusApp.Tests;

[Collection("app")]
public class FichasTests : IClassFixture<AppConBase>
{
	readonly App app;
	public FichasTests(AppConBase fixture) => app = fixture.App;

	/// <summary>Searches, clicks the result whose name starts with nombre, and returns the card shown.</summary>
	async Task<JsonElement> AbreDesdeBusqueda(string texto, string nombre, string fn)
	{
		await app.Busca(texto);
		// The pattern is anchored and escaped, so the item's text must start with nombre taken
		// literally. The first such item is clicked, and the answer to fn is awaited.
		return await app.Respuesta(fn, () => app.Pagina.Locator("#resultados li",
			new() { HasTextRegex = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(nombre)) }).First.ClickAsync());
	}

	/// <summary>Clicks each section button of the card shown and returns the answers by section.</summary>
	async Task<Dictionary<string, JsonElement>> Secciones()
	{
		var res = new Dictionary<string, JsonElement>();
		// The button labels are read once up front, and each label is also used as the query name
		// to await, so a section's label must equal its query name.
		foreach (var nombre in await app.Pagina.Locator("#secciones button").AllTextContentsAsync())
		{
			// A repeated label would overwrite the earlier entry in the dictionary.
			res[nombre] = await app.Respuesta(nombre, () => app.Pagina.Locator("#secciones button", new() { HasTextString = nombre }).First.ClickAsync());
		}
		return res;
	}

	static void Lleno(JsonElement e, string seccion)
	{
		Assert.True(e.ValueKind == JsonValueKind.Object || e.ValueKind == JsonValueKind.Array, seccion + ": " + e.ValueKind);
		// An object counts as filled when any property is not null, and an array when it has an
		// element. For example, {"a":null} fails and [0] passes.
		Assert.True(e.ValueKind == JsonValueKind.Object ? e.EnumerateObject().Any(p => p.Value.ValueKind != JsonValueKind.Null) : e.GetArrayLength() > 0, seccion + " empty");
	}

	[Fact]
	public async Task FichaMedicamento_ConPreciosAgrupacionesYSecciones()
	{
		await app.Provincia(28);
		var ficha = await AbreDesdeBusqueda("ibuprofeno cinfa", "IBUPROFENO CINFA", "GetFicha");
		Assert.Equal(101, ficha.GetProperty("Id").GetInt64());
		Assert.Equal("CINFA, S.A.", ficha.GetProperty("Laboratorio").GetProperty("Nombre").GetString());
		Assert.Equal("AH1001", ficha.GetProperty("AgrupacionNacional").GetProperty("Codigo").GetString());
		Assert.NotEqual(JsonValueKind.Null, ficha.GetProperty("FormaFarma").ValueKind);
		Assert.NotEqual(JsonValueKind.Null, ficha.GetProperty("EstadoAuto").ValueKind);
		// The national and regional pharmacy data are merged into DatosF.
		var datosF = ficha.GetProperty("DatosF").EnumerateArray().Select(d => d.GetProperty("CodigoDato").GetString()).ToList();
		foreach (var lista in new[] { "DatosNac", "DatosAuto" })
		{
			Assert.NotEmpty(ficha.GetProperty(lista).EnumerateArray());
			foreach (var d in ficha.GetProperty(lista).EnumerateArray())
				Assert.Contains(d.GetProperty("CodigoDato").GetString(), datosF);
		}
		// Pictogram paths are text, not numbers.
		foreach (var d in ficha.GetProperty("DatosNac").EnumerateArray().Concat(ficha.GetProperty("DatosAuto").EnumerateArray()))
			Assert.True(d.GetProperty("Archivo").ValueKind == JsonValueKind.Null || d.GetProperty("Archivo").GetString().StartsWith("./Pictogramas/"));
		Assert.Contains(ficha.GetProperty("MensajesEmergentes").EnumerateArray(), m => m.GetProperty("URL").GetString() == "./Pictogramas/alerta.png");
		Assert.NotNull(ficha.GetProperty("UrlFichaTecnica").GetString());
		Assert.NotNull(ficha.GetProperty("UrlProspecto").GetString());
		Assert.NotNull(ficha.GetProperty("UrlImagenFormaF").GetString());
		var secciones = await Secciones();
		// The medicine card must offer exactly 14 sections, and every one must be filled.
		Assert.Equal(14, secciones.Count);
		foreach (var s in secciones)
			Lleno(s.Value, s.Key);
		Assert.NotEmpty(secciones["GetPExtrema"].GetProperty("Advertencias").EnumerateArray());
		var grupos = secciones["GetGrupos"];
		Assert.Equal("M01AE01", grupos.GetProperty("GATCNivel5").GetProperty("Codigo").GetString());
		Assert.NotEqual(JsonValueKind.Null, grupos.GetProperty("GATCNivel1").ValueKind);
		Assert.NotEqual(JsonValueKind.Null, grupos.GetProperty("GVTM").ValueKind);
		var ident = secciones["GetIdentificacion"];
		// Each identification row holds one value per title, so the table has no ragged rows.
		foreach (var fila in ident.GetProperty("Identificaciones").EnumerateArray())
			Assert.Equal(ident.GetProperty("Titulos").GetArrayLength(), fila.GetProperty("Valores").GetArrayLength());
	}

	[Fact]
	public async Task Secciones_SinVideosNiObservaciones()
	{
		// Dexibuprofeno has no videos: the answer is null.
		Assert.Equal(JsonValueKind.Undefined, (await app.Consulta("GetVideosPA", "5")).ValueKind);
		// Assert.Single also fails on zero problems or on several. The one problem's Observaciones
		// must be JSON null.
		var problema = Assert.Single((await app.Consulta("GetPSuministro", "104")).GetProperty("Problemas").EnumerateArray());
		Assert.Equal(JsonValueKind.Null, problema.GetProperty("Observaciones").ValueKind);
	}

	[Fact]
	public async Task GruposATC_UnBucleDePadresSeCortaTrasCincoPasos()
	{
		// The call must return, with level 5 set and level 4 null.
		var grupos = await app.Consulta("GetGrupos", "ZCICLO&");
		Assert.Equal("ZCICLO", grupos.GetProperty("GATCNivel5").GetProperty("Codigo").GetString());
		Assert.Equal(JsonValueKind.Null, grupos.GetProperty("GATCNivel4").ValueKind);
	}

	[Fact]
	public async Task FichaPrincipioActivo_YSusSecciones()
	{
		// The type tag in brackets tells the ingredient's result apart from medicines whose names
		// start the same way.
		var ficha = await AbreDesdeBusqueda("ibuprofeno", "IBUPROFENO [PAH]", "GetFichaPA");
		Assert.Equal(1, ficha.GetProperty("Id").GetInt32());
		foreach (var s in await Secciones())
			Lleno(s.Value, s.Key);
	}

	[Fact]
	public async Task FichaAsociacion_YSusSecciones()
	{
		var ficha = await AbreDesdeBusqueda("ibuprofeno paracetamol", "IBUPROFENO + PARACETAMOL", "GetFichaASO");
		Assert.Equal(501, ficha.GetProperty("Id").GetInt32());
		var secciones = await Secciones();
		foreach (var s in secciones)
			Lleno(s.Value, s.Key);
		// The components' warnings: each type once, each message once, one message of types 102 and 103.
		var tipos = secciones["GetAdvertenciasASO"].EnumerateArray().ToList();
		// No IdTipo may repeat across the groups.
		Assert.Equal(tipos.Count, tipos.Select(t => t.GetProperty("IdTipo").GetInt32()).Distinct().Count());
		foreach (var t in tipos)
		{
			var mensajes = t.GetProperty("Mensajes").EnumerateArray().Select(m => m.GetProperty("IdMensaje").GetInt32()).ToList();
			Assert.Equal(mensajes.Count, mensajes.Distinct().Count());
			// Types 102 and 103 may carry only one message. Type 102 must be present, so this rule
			// is exercised at least once.
			if (t.GetProperty("IdTipo").GetInt32() is 102 or 103)
				Assert.Single(mensajes);
		}
		Assert.Contains(tipos, t => t.GetProperty("IdTipo").GetInt32() == 102);
		// A pictogram that both components have comes once, with its text once.
		var pictos = ficha.GetProperty("Pictogramas").EnumerateArray().ToList();
		// Pictogram ids must not repeat, and pictogram 1020 carries a single text.
		Assert.Equal(pictos.Count, pictos.Select(p => p.GetProperty("IdPictograma").GetInt32()).Distinct().Count());
		Assert.Equal("Consulte a su médico si está embarazada.", pictos.Single(p => p.GetProperty("IdPictograma").GetInt32() == 1020).GetProperty("Texto").GetString());
	}

	[Fact]
	public async Task FichaEnfermedad_ConSinonimosYNiveles()
	{
		var ficha = await AbreDesdeBusqueda("ulcera peptica", "Úlcera péptica", "GetFichaENF");
		Assert.Equal(303, ficha.GetProperty("Id").GetInt32());
		Assert.NotEmpty(ficha.GetProperty("Sinonimias").EnumerateArray());
		Assert.NotEmpty(ficha.GetProperty("DatosJerarquia").GetProperty("NivelSuperior").EnumerateArray());
		Assert.NotEmpty(ficha.GetProperty("DatosJerarquia").GetProperty("NivelInferior").EnumerateArray());
		foreach (var s in await Secciones())
			Lleno(s.Value, s.Key);
	}

	[Fact]
	public async Task FichaFormulaMagistral()
	{
		await app.Provincia(28);
		var conj = await app.Consulta("FormulasMag");
		Assert.Contains(conj.GetProperty("Resultados").EnumerateArray(), r => r.GetProperty("Id").GetInt64() == 901);
		// Clicks the item in the FormulasMag list just shown and waits for its card.
		var ficha = await app.Respuesta("GetFichaFM", () => app.Pagina.Locator("#resultados li", new() { HasTextString = "IBUPROFENO 5% GEL" }).First.ClickAsync());
		Assert.Equal(901, ficha.GetProperty("Id").GetInt64());
		Assert.Equal("FM", ficha.GetProperty("CodTipoRegistro").GetString());
		// The argument is two values joined by &, and this pair returns a record of type PO rather
		// than FM.
		Assert.Equal("PO", (await app.Consulta("GetFichaFM", "902&5")).GetProperty("CodTipoRegistro").GetString());
	}

	[Fact]
	public async Task Interacciones_EntreLosElegidos_CadaUnaUnaVez()
	{
		// The ids are comma-separated. The answer must cover levels 1 to 4 of IdSemaforo and list
		// each pair of ingredients once.
		var lista = (await app.Consulta("GetInteracciones", "1,2,3,7,8")).EnumerateArray().ToList();
		Assert.Equal(new[] { 1, 2, 3, 4 }, lista.Select(i => i.GetProperty("IdSemaforo").GetInt32()).Distinct().OrderBy(n => n));
		// Each pair is keyed with the smaller id first, so 2 and 1 give 1-2, the same key as 1 and
		// 2.
		var pares = lista.Select(i => string.Join("-", new[] { i.GetProperty("IdPA1").GetInt32(), i.GetProperty("IdPA2").GetInt32() }.OrderBy(n => n))).ToList();
		Assert.Equal(pares.Count, pares.Distinct().Count());
	}

	[Theory]
	[InlineData("GetLaboratorios")]
	[InlineData("GetAgrupacionesNacional")]
	[InlineData("GetAgrupacionesAuto")]
	[InlineData("GetFormasFarma")]
	[InlineData("GetActividadesF")]
	[InlineData("GetActividadesM")]
	[InlineData("GetListaAnalisis")]
	[InlineData("GetGruposATC")]
	[InlineData("GetMedicamentosYPAs")]
	[InlineData("GetDatosFormAC")]
	[InlineData("AlertasYNotas")]
	public async Task Catalogos_YAlertasYNotas(string fn)
	{
		// Stores province 28 before each catalogue, and only checks that the answer is filled.
		await app.Provincia(28);
		Lleno(await app.Consulta(fn), fn);
	}

	[Fact]
	public async Task AlertasYNotasPorFechas_IncluyeElDiaFinal()
	{
		// 20/11/2024 to 03/12/2024 (Unix seconds, UTC), any view.
		var conj = await app.Consulta("GetDocumentos", "1732060800&1733184000&0");
		var fechas = conj.GetProperty("Resultados").EnumerateArray().Select(d => d.GetProperty("Fecha").GetString()).ToList();
		// Dates come newest first as yyyyMMdd strings.
		Assert.Equal(new[] { "20241203", "20241120" }, fechas);
	}

	[Fact]
	public async Task MedicamentosConAlertasDeCalidad_SoloLotesVigentes()
	{
		// Six &-separated fields, all blank or 0, must bring back 101 but not 102.
		var conj = await app.Consulta("GetMedicamentosAC", "&&0&0&0&0");
		var ids = conj.GetProperty("Resultados").EnumerateArray().Select(r => r.GetProperty("Id").GetInt64()).ToList();
		Assert.Contains(101L, ids);
		Assert.DoesNotContain(102L, ids);
		// By active ingredient (2, paracetamol), not by laboratory 2.
		conj = await app.Consulta("GetMedicamentosAC", "&&2&0&0&0");
		// Only 103 matches, which shows that the third field filters by ingredient.
		Assert.Equal(new[] { 103L }, conj.GetProperty("Resultados").EnumerateArray().Select(r => r.GetProperty("Id").GetInt64()));
	}
}
