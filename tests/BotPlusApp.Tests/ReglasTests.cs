/*
 * Tests three static helpers of DBClass with xUnit: splitting text into words, copying property
 * values between objects of different types, and building a tree from a flat coded list. Each test
 * calls the helper directly and compares its result with fixed expected values.
 */
using BotPlusApp.AccesoDB;
using Xunit;

namespace BotPlusApp.Tests;

public class ReglasTests
{
	[Fact]
	public void SeparaPalabras_CambiaSignosPorEspaciosYQuitaRepetidas()
	{
		// The hyphen and comma become separators, and the second "ácido" is dropped, so the words
		// keep the order of their first appearance.
		Assert.Equal(new[] { "ácido", "acetil" }, DBClass.SeparaPalabras("ácido-acetil, ácido"));
		// The comparison is case-sensitive, so "Ácido" and "ácido" both stay.
		Assert.Equal(new[] { "Ácido", "ácido" }, DBClass.SeparaPalabras("Ácido (ácido)"));
	}
}

public class ReglasDeCopiaYArbolTests
{
	class Origen { public string Nombre { get; set; } public int IdLaboratorio { get; set; } public bool Financiado { get; set; } public float PVL { get; set; } public string SoloEnOrigen { get; set; } }
	class Destino { public string Nombre { get; set; } public int IdLaboratorio { get; set; } public bool Financiado { get; set; } public float PVL { get; set; } }

	[Fact]
	public void CopyValues_NoCopiaNulosNiValoresPorDefectoNiLoQueElDestinoNoTiene()
	{
		var destino = new Destino { Nombre = "antes", IdLaboratorio = 7, Financiado = true, PVL = 1.5f };
		// The null name, the zero laboratory id and the false flag are skipped, so the destination
		// keeps its earlier values. Only PVL 2.25 is copied, and SoloEnOrigen has no matching
		// property in Destino.
		DBClass.CopyValues(destino, new Origen { Nombre = null, IdLaboratorio = 0, Financiado = false, PVL = 2.25f, SoloEnOrigen = "x" });
		Assert.Equal("antes", destino.Nombre);
		Assert.Equal(7, destino.IdLaboratorio);
		Assert.True(destino.Financiado);
		Assert.Equal(2.25f, destino.PVL);
	}

	[Fact]
	public void GetTreeFromList_ColocaHijosListadosAntesQueSuPadre()
	{
		// AuxStr holds the parent's code, and an empty one marks a root. M01 comes before its
		// parent M but must still end up as M's only child.
		var lista = new List<Models.CodigoStrValorAux>
		{
			new() { Codigo = "M01", Valor = "ANTIINFLAMATORIOS", AuxStr = "M" },
			new() { Codigo = "M", Valor = "MUSCULOESQUELETICO", AuxStr = "" },
			new() { Codigo = "N", Valor = "SISTEMA NERVIOSO", AuxStr = "" },
		};
		var arbol = DBClass.GetTreeFromList(lista, true).ToList();
		Assert.Equal(new[] { "M", "N" }, arbol.Select(h => h.Codigo));
		Assert.Equal("M01", Assert.Single(arbol[0].hijos).Codigo);
	}
}
