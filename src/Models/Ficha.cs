/*
 * Plain data classes with public get/set properties and no behaviour, validation or constructors,
 * so every string, object and collection starts as null and every int as 0 until a caller sets it.
 * Several types come in pairs: FichaASO, FichaPAT and Interaccion each have a "Simple" twin with
 * the same scalar properties under the same names and types, while the full class adds collections
 * or nested objects. The remaining types are a code/value pair, an auxiliary code/value record
 * with a tree variant, database metadata, and two status-and-message records.
 */
using System.Collections.Generic;
using static SQLite.SQLite3;

namespace BotPlusApp.Models
{
    /// <summary>
    /// Holds the same ten scalar properties as FichaASOSimple and adds the nested and collection
    /// data: Apartados, Pictogramas, EstadoAuto, PrincipiosActivos, DatosGrupos, the two
    /// ActividadFarmacologica lists and the two Psicotropo objects. None are initialised, so code
    /// reading them must allow for null as well as empty.
    /// </summary>
    public class FichaASO
    {
        public int Id { get; set; }
        public IEnumerable<Apartado> Apartados { get; set; }
        public IEnumerable<Pictograma> Pictogramas { get; set; }
        public string Codigo { get; set; }
        public string TipoPA { get; set; }
        public string NombreCompleto { get; set; }
        public int IdEstadoAuto { get; set; }
        /// <summary>
        /// Sits beside IdEstadoAuto, the same pairing of an int id with a richer value that this
        /// file uses elsewhere, but nothing here keeps the two in step.
        /// </summary>
        public EstadoAutorizacion EstadoAuto { get; set; }
        public string CodATC { get; set; }
        public string Dopaje { get; set; }
        public string Psicotropo { get; set; }

        public int CodPsicotropo { get; set; }
        public IEnumerable<FichaPASimple> PrincipiosActivos { get; set; }
        public FichaPA_Grupos DatosGrupos { get; set; }
        public IEnumerable<ActividadFarmacologica> ActividadesFarmacologicas { get; set; }
        /// <summary>
        /// Has the same element type as ActividadesFarmacologicas, so the two lists are told apart
        /// only by which property holds them.
        /// </summary>
        public IEnumerable<ActividadFarmacologica> CaracteristicasMetabolicas { get; set; }
        /// <summary>
        /// EstupefacientePsicotropo and DescripcionDopaje share the Psicotropo type; the string
        /// properties Psicotropo and Dopaje above are separate values that nothing here ties to
        /// them.
        /// </summary>
        public Psicotropo EstupefacientePsicotropo { get; set; }
        public Psicotropo DescripcionDopaje { get; set; }

        public string CodTipoRegistro { get; set; }
    }

    /// <summary>
    /// Scalar-only counterpart of FichaASO: every property here also appears in FichaASO with the
    /// same name and type, with no collections or nested objects.
    /// </summary>
    public class FichaASOSimple
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public string TipoPA { get; set; }
        public string NombreCompleto { get; set; }

        public int IdEstadoAuto { get; set; }

        public string CodATC { get; set; }
        public string Dopaje { get; set; }
        public string Psicotropo { get; set; }

        public int CodPsicotropo { get; set; }
        public string CodTipoRegistro { get; set; }
    }

	/// <summary>
	/// Holds the same nine scalar properties as FichaPATSimple and adds Apartados, DatosVideos,
	/// DatosInfoAdicional, Interferencias, Sinonimias, DatosJerarquia and DatosCIE.
	/// </summary>
	public class FichaPAT
	{
		public int Id { get; set; }
		public IEnumerable<Apartado> Apartados { get; set; }

		public string CodCIE { get; set; }
		public string DescripcionCIE { get; set; }
		public string TipoPat { get; set; }
		public string NombreCompleto { get; set; }
		public string Descripcion { get; set; }
		public string CodEspecialidadMedica { get; set; }
		public string EspecialidadMedica { get; set; }

		/// <summary>
		/// DatosVideos is a single DocumentosDeTipo while DatosInfoAdicional is a collection of the
		/// same type.
		/// </summary>
		public DocumentosDeTipo DatosVideos { get; set; }
		public IEnumerable<DocumentosDeTipo> DatosInfoAdicional { get; set; }
		public IEnumerable<Interferencia> Interferencias { get; set; }
		public IEnumerable<string> Sinonimias { get; set; }
		public JerarquiaInfo DatosJerarquia { get; set; }

        public string CodTipoRegistro { get; set; }
        /// <summary>
        /// Sits beside the single CodCIE and DescripcionCIE strings, so a FichaPAT can carry one
        /// code pair in those properties and any number of code/value pairs here.
        /// </summary>
        public IEnumerable<CodigoStrValor> DatosCIE { get; set; }
    }

    /// <summary>
    /// Scalar-only counterpart of FichaPAT with exactly its scalar properties.
    /// </summary>
    public class FichaPATSimple
    {
        public int Id { get; set; }
        public string CodCIE { get; set; }
        public string DescripcionCIE { get; set; }
        public string TipoPat { get; set; }
        public string NombreCompleto { get; set; }
        public string Descripcion { get; set; }
        public string CodEspecialidadMedica { get; set; }
        public string EspecialidadMedica { get; set; }

        public string CodTipoRegistro { get; set; }
    }

    /// <summary>
    /// Code/value pair in which both parts are strings; CodigoStrValorAux adds the Aux and AuxStr
    /// properties to the same two.
    /// </summary>
    public class CodigoStrValor
    {
        public string Codigo { get; set; }
        public string Valor { get; set; }
    }

    /// <summary>
    /// Holds two separate Patologia lists; neither list refers to the other, and either may be
    /// null.
    /// </summary>
    public class JerarquiaInfo
    {
        public IEnumerable<Patologia> NivelSuperior { get; set; }
        public IEnumerable<Patologia> NivelInferior { get; set; }
    }

    public class Interaccion
    {
        /// <summary>
        /// Id del tipo de semaforo en SQLite (revisar V_InfoTodas)
        /// </summary>
        public int IdSemaforo { get; set; }
        /// <summary>
        /// Descripción del tipo de semaforo (revisar V_InfoTodas)
        /// </summary>
        public string DesSemaforo { get; set; }
        /// <summary>
        /// Id del PA o de sustancia tipo 1 dentro SQLite (revisar V_InfoTodas)
        /// </summary>
        public int IdSel1 { get; set; }
        /// <summary>
        /// descripción del PA o de sustancia tipo 1 (revisar V_InfoTodas)
        /// </summary>
        public string TxtSel1 { get; set; }
        /// <summary>
        /// Código del tipo de registro de la sustancia tipo 1(revisar V_InfoTodas)
        /// </summary>
        public string CodTipoRegistro1 { get; set; }
        /// <summary>
        /// Descripción del tipo de registro de la sustancia tipo 1 (revisar V_InfoTodas)
        /// </summary>
        public string TipoRegistro1 { get; set; }
        /// <summary>
        /// Acrónimo del tipo de registro de la sustancia tipo 1(revisar V_InfoTodas)
        /// </summary>
        public string Tip1 { get; set; }
        /// <summary>
        /// IdPA1 and PA1 follow the same int-id-plus-text pattern as IdSel1 and TxtSel1.
        /// </summary>
        public int IdPA1 { get; set; }
        public string PA1 { get; set; }

        /// <summary>
        /// Id del PA o de sustancia tipo 2 dentro SQLite (revisar V_InfoTodas)
        /// </summary>
        public int IdSel2 { get; set; }
        /// <summary>
        /// descripción del PA o de sustancia tipo 2 (revisar V_InfoTodas)
        /// </summary>
        public string TxtSel2 { get; set; }
        /// <summary>
        /// Código del tipo de registro de la sustancia tipo 2(revisar V_InfoTodas)
        /// </summary>
        public string CodTipoRegistro2 { get; set; }
        /// <summary>
        /// Descripción del tipo de registro de la sustancia tipo 2 (revisar V_InfoTodas)
        /// </summary>
        public string TipoRegistro2 { get; set; }
        /// <summary>
        /// Acrónimo del tipo de registro de la sustancia tipo 2(revisar V_InfoTodas)
        /// </summary>
        public string Tip2 { get; set; }
        public int IdPA2 { get; set; }
        public string PA2 { get; set; }

        /// <summary>
        /// El texto del título de la interacción
        /// </summary>
        public string Titulo { get; set; }
        /// <summary>
        /// Sentido entre la relación entre ámbos componentes de la interacción
        /// </summary>
        public int Sentido { get; set; }

        /// <summary>
        /// Medidas, Naturaleza and Significacion each come as an int id with a string beside it.
        /// </summary>
        public int IdMedidas { get; set; }
        public string Medidas { get; set; }

        public int IdNaturaleza { get; set; }
        public string Naturaleza { get; set; }

        public int IdSignificacion { get; set; }
        public string Significacion { get; set; }

        /// <summary>
        /// These five ids have no string beside them; their names match the five string properties
        /// of TextosInteraccion, which Textos can carry.
        /// </summary>
        public int IdEfecto { get; set; }
        public int IdImportancia { get; set; }
        public int IdMecanismo { get; set; }
        public int IdEvidencias { get; set; }
        public int IdReferencias { get; set; }

        /// <summary>
        /// The only property Interaccion has that InteraccionSimple lacks; it stays null unless
        /// set.
        /// </summary>
        public TextosInteraccion Textos { get; set; }
    }

	/// <summary>
	/// Same properties with the same names and types as Interaccion except Textos, so it holds
	/// every id and short text but none of the TextosInteraccion strings.
	/// </summary>
	public class InteraccionSimple
	{
		public int IdSemaforo { get; set; }
		public string DesSemaforo { get; set; }

		public int IdSel1 { get; set; }
		public string TxtSel1 { get; set; }
		public string CodTipoRegistro1 { get; set; }
		public string TipoRegistro1 { get; set; }
		public string Tip1 { get; set; }
		public int IdPA1 { get; set; }
		public string PA1 { get; set; }

		public int IdSel2 { get; set; }
		public string TxtSel2 { get; set; }
		public string CodTipoRegistro2 { get; set; }
		public string TipoRegistro2 { get; set; }
		public string Tip2 { get; set; }
		public int IdPA2 { get; set; }
		public string PA2 { get; set; }

		public string Titulo { get; set; }

		public int Sentido { get; set; }

		public int IdMedidas { get; set; }
		public string Medidas { get; set; }

		public int IdNaturaleza { get; set; }
		public string Naturaleza { get; set; }

		public int IdSignificacion { get; set; }
		public string Significacion { get; set; }

		public int IdEfecto { get; set; }
		public int IdImportancia { get; set; }
		public int IdMecanismo { get; set; }
		public int IdEvidencias { get; set; }
		public int IdReferencias { get; set; }

	}

	/// <summary>
	/// Five strings named after the IdEfecto, IdImportancia, IdMecanismo, IdEvidencias and
	/// IdReferencias properties of the interaction classes.
	/// </summary>
	public class TextosInteraccion
    {
        public string Efecto { get; set; }
        public string Importancia { get; set; }
        public string Mecanismo { get; set; }
        public string Evidencias { get; set; }
        public string Referencias { get; set; }
    }

	public class CodigoStrValorAux
	{
		public string Codigo { get; set; }
		public string Valor { get; set; }
		public int Aux { get; set; }
        public string AuxStr { get; set; }
	}

	/// <summary>
	/// Adds hijos to the four CodigoStrValorAux properties, so each node can hold child nodes of
	/// its own type and build a tree of any depth; a node with no children can have hijos null or
	/// an empty list, and code walking the tree must handle both.
	/// </summary>
	public class ArbolCodigoStrValorAux
	{
		public string Codigo { get; set; }
		public string Valor { get; set; }
		public int Aux { get; set; }
        public string AuxStr { get; set; }
        public List<ArbolCodigoStrValorAux> hijos { get; set; }
	}

    public class DatabaseInfo
    {
        public string URL { get; set; }
        /// <summary>
        /// Timestamp is a long while Fecha is a string, and nothing here keeps the two in
        /// agreement.
        /// </summary>
        public long Timestamp { get; set; }
        public string Fecha { get; set; }

        /// <summary>
        /// Both sizes are int, so each can hold values up to 2,147,483,647.
        /// </summary>
        public int DatabaseSize { get; set; }
        public int ZipSize { get; set; }

        /// <summary>
        /// Nullable, so it has three states: null, true and false, with null distinct from false;
        /// UrlLogDescarga is a separate string that nothing here ties to it.
        /// </summary>
        public bool? LogDescarga { get; set; }
        public string UrlLogDescarga { get; set; }
    }
    /// <summary>
    /// Status record made of an int Estado and two strings; Problema repeats Estado and Mensaje and
    /// adds its other fields.
    /// </summary>
    public class BotPlusAppCheckDeviceResponse
    {
        public int Estado { get; set; }
        public string Mensaje { get; set; }
        public string Info { get; set; }
    }
    /// <summary>
    /// Adds to Estado and Mensaje the strings Donde, Detalle, Usuario, Plataforma, Fabricante,
    /// Modelo and Nombre, all null until set.
    /// </summary>
    public class Problema
    {
        public int Estado { get; set; }
        public string Donde { get; set; }
        public string Mensaje { get; set; }
        public string Detalle { get; set; }
        public string Usuario { get; set; }
        public string Plataforma { get; set; }
        public string Fabricante { get; set; }
        public string Modelo { get; set; }
        public string Nombre { get; set; }
    }
}
