using BotPlusApp.AccesoDB;
using Xunit;

namespace BotPlusApp.Tests;

public class ReglasTests
{
	[Fact]
	public void SeparaPalabras_CambiaSignosPorEspaciosYQuitaRepetidas()
	{
		Assert.Equal(new[] { "ácido", "acetil" }, DBClass.SeparaPalabras("ácido-acetil, ácido"));
		Assert.Equal(new[] { "Ácido", "ácido" }, DBClass.SeparaPalabras("Ácido (ácido)"));
	}
}
