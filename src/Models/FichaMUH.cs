/*
 * Declares the data shapes for a detailed record keyed by a long Id, plus the smaller classes it
 * is built from; none has behaviour beyond auto-properties. FichaMUH nests whole objects such as
 * the laboratory, the form and the states next to their Id or code fields. FichaSimpleMUH keeps
 * those Id fields and scalar values but drops the nested objects and collections. Sections such as
 * composition, groups, texts, identification, alerts and supply problems get their own wrapper
 * types, each holding collections of the small classes below. FichaPA and its companions repeat
 * the same pattern for a record keyed by an int Id.
 */
namespace BotPlusApp.Models
{
    /// <summary>
    /// The full record. Each related entity appears twice, as a scalar key (IdFormaFarma,
    /// IdLaboratorio, IdEstadoAuto, IdEstadoNom, CodCjtoRef) and as the matching object. Nothing in
    /// the class keeps the two in step, so code that changes one must also change the other.
    /// </summary>
    public class FichaMUH
    {
        public long Id { get; set; }
        /// <summary>
        /// The collection is not sorted here; each Apartado carries its own Orden value, and
        /// enumeration follows whatever order the producer supplied.
        /// </summary>
        public IEnumerable<Apartado> Apartados { get; set; }
        public string UrlFichaTecnica { get; set; }
        public string UrlProspecto { get; set; }
        public string UrlImagenEnvase { get; set; }
        public string UrlImagenFormaF { get; set; }
        public IEnumerable<Pictograma> Pictogramas { get; set; }
        public string Codigo { get; set; }
        public string NombreCompleto { get; set; }
        public string CodEAN13 { get; set; }
        /// <summary>
        /// Three groupings share the AgrupacionHomogenea type. Each grouping also carries its own
        /// IdCCAA, separate from the record's IdCCAA further down.
        /// </summary>
        public AgrupacionHomogenea AgrupacionCCAA { get; set; }
        public AgrupacionHomogenea AgrupacionNacional { get; set; }
        public AgrupacionHomogenea AgrupacionExtra { get; set; }
        public int IdCCAA { get; set; }
        public string CCAA { get; set; }
        /// <summary>
        /// Prices are float, which holds about seven significant digits, so a value such as 3.10 is
        /// stored as the nearest binary fraction; round to two decimals before display or equality
        /// checks.
        /// </summary>
        public float PVPIVA { get; set; }
        public float PFact { get; set; }
        public float IVA { get; set; }
        public float PVPsinIVA { get; set; }
        public float PVL { get; set; }
        public float PRef { get; set; }
        public float PVLRef { get; set; }
        public float PVPRef { get; set; }
        /// <summary>
        /// DatosF is a List, so entries can be added in place. DatosAuto and DatosNac are exposed
        /// only as IEnumerable, which offers no Add, so changing them means assigning a new
        /// sequence.
        /// </summary>
        public List<DatoFarmaceutico> DatosF { get; set; }
        public IEnumerable<DatoFarmaceutico> DatosAuto { get; set; }
        public IEnumerable<DatoFarmaceutico> DatosNac { get; set; }
        /// <summary>
        /// These flags are plain strings, not bools; their allowed values are set by whoever fills
        /// them, not by this class.
        /// </summary>
        public string Financiado { get; set; }
        public string ShortFinanciado { get; set; }
        public string Receta { get; set; }
        public string Dispensable { get; set; }
        public string TipoAportacion { get; set; }
        public string Visado { get; set; }
        public string Sustituible { get; set; }
        public string NumRegistro { get; set; }
        public string MaxEnvReceta { get; set; }
        public int IdFormaFarma { get; set; }
        public FormaFarmaceutica FormaFarma { get; set; }
        public int IdLaboratorio { get; set; }
        public Laboratorio Laboratorio { get; set; }
        public int IdEstadoAuto { get; set; }
        public EstadoAutorizacion EstadoAuto { get; set; }
        /// <summary>
        /// IdEstadoNom is a string that matches EstadoNomenclator.CodEstado, whereas IdEstadoAuto
        /// is an int that matches EstadoAutorizacion.IdEstado, so the two state keys cannot be
        /// handled the same way.
        /// </summary>
        public string IdEstadoNom { get; set; }
        public EstadoNomenclator EstadoNom { get; set; }
        public string CodCjtoRef { get; set; }
        public ConjuntoReferencia CjtoRef { get; set; }
        /// <summary>
        /// The dates are non-nullable DateTime, so a date that is never set reads as
        /// DateTime.MinValue. Test for that value rather than for null.
        /// </summary>
        public DateTime FechaAutorizacion { get; set; }
        public DateTime FechaComercializacion { get; set; }
        public DateTime FechaBaja { get; set; }
        public DateTime FechaInclusionSNS { get; set; }
        public DateTime FechaBajaInclusionFinanIndiv { get; set; }
        public DateTime FechaExclusionSNS { get; set; }
        /// <summary>
        /// Only ATC levels 3 to 5 are kept as codes here; FichaMUH_Grupos carries GrupoATC objects
        /// for levels 1 to 5.
        /// </summary>
        public string CodATCN3 { get; set; }
        public string CodATCN4 { get; set; }
        public string CodATCN5 { get; set; }
        public string CodVMPP { get; set; }
        /// <summary>
        /// Reuses InfoMedicamento, the same type FichaPA uses for DatosDopaje, so changing that
        /// type affects both records.
        /// </summary>
        public InfoMedicamento DatosAdvertencias { get; set; }
        public int IdComposicionPor { get; set; }
        public IEnumerable<Emergente> MensajesEmergentes { get; set; }
        public string CodTipoRegistro { get; set; }
    }
    /// <summary>
    /// Flat counterpart of FichaMUH. Every scalar member matches FichaMUH by name and type, so
    /// values copy across member by member in either direction. Apartados, Pictogramas, the three
    /// groupings, the three DatoFarmaceutico collections, the nested entity objects,
    /// DatosAdvertencias and MensajesEmergentes are absent; only their keys travel.
    /// </summary>
    public class FichaSimpleMUH
    {
        public long Id { get; set; }
        public string UrlFichaTecnica { get; set; }
        public string UrlProspecto { get; set; }
        public string UrlImagenEnvase { get; set; }
        public string UrlImagenFormaF { get; set; }
        public string Codigo { get; set; }
        public string NombreCompleto { get; set; }
        public string CodEAN13 { get; set; }
        public int IdCCAA { get; set; }
        public string CCAA { get; set; }
        public float PVPIVA { get; set; }
        public float PFact { get; set; }
        public float IVA { get; set; }
        public float PVPsinIVA { get; set; }
        public float PVL { get; set; }
        public float PRef { get; set; }
        public float PVLRef { get; set; }
        public float PVPRef { get; set; }
        public string Financiado { get; set; }
        public string ShortFinanciado { get; set; }
        public string Receta { get; set; }
        public string Dispensable { get; set; }
        public string TipoAportacion { get; set; }
        public string Visado { get; set; }
        public string Sustituible { get; set; }
        public string NumRegistro { get; set; }
        public string MaxEnvReceta { get; set; }
        public int IdFormaFarma { get; set; }
        public int IdLaboratorio { get; set; }
        public int IdEstadoAuto { get; set; }
        public string IdEstadoNom { get; set; }
        public string CodCjtoRef { get; set; }
        public DateTime FechaAutorizacion { get; set; }
        public DateTime FechaComercializacion { get; set; }
        public DateTime FechaBaja { get; set; }
        public DateTime FechaInclusionSNS { get; set; }
        public DateTime FechaBajaInclusionFinanIndiv { get; set; }
        public DateTime FechaExclusionSNS { get; set; }
        public string CodATCN3 { get; set; }
        public string CodATCN4 { get; set; }
        public string CodATCN5 { get; set; }
        public string CodVMPP { get; set; }
        public int IdComposicionPor { get; set; }
        public string CodTipoRegistro { get; set; }
    }

    /// <summary>
    /// The six date names of FichaMUH, held as strings under the same long Id. A string can be null
    /// or use any format, so moving values to or from the DateTime fields needs explicit parsing
    /// and formatting with a chosen format.
    /// </summary>
    public class FichaFechasMUH
    {
        public long Id { get; set; }
        public string FechaAutorizacion { get; set; }
        public string FechaComercializacion { get; set; }
        public string FechaBaja { get; set; }
        public string FechaInclusionSNS { get; set; }
        public string FechaBajaInclusionFinanIndiv { get; set; }
        public string FechaExclusionSNS { get; set; }
    }

    /// <summary>
    /// Holds two float prices, PVPMasBajo and PVPMenor, each with a text field (LiteralPMasBajo,
    /// LiteralPMenor). The class does not derive either text from its number.
    /// </summary>
    public class AgrupacionHomogenea
    {
        public int IdAgrup { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public int IdCCAA { get; set; }
        public float PVPMasBajo { get; set; }
        public float PVPMenor { get; set; }
        public string LiteralPMenor { get; set; }
        public string LiteralPMasBajo { get; set; }
    }

    public class LiteralCampo
    {
        public string Literal { get; set; }
    }

    public class Pictograma
    {
        public int IdPictograma { get; set; }
        public string Archivo { get; set; }
        public string Texto { get; set; }
    }

    /// <summary>
    /// A code and value pair with an optional Archivo string. FichaMUH's DatosF, DatosAuto and
    /// DatosNac all hold this type.
    /// </summary>
    public class DatoFarmaceutico
    {
        public string CodigoDato { get; set; }
        public string Dato { get; set; }
        public string Archivo { get; set; }
    }

    public class Laboratorio
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string NombreLargo { get; set; }
        /// <summary>
        /// CodigoSanidad is an int, while CodigoPostal is a string. A code written as 01234 keeps
        /// its leading zero as text, but an int would store 1234.
        /// </summary>
        public int CodigoSanidad { get; set; }
        public string Direccion { get; set; }
        public string Localidad { get; set; }
        public string Provincia { get; set; }
        public string CodigoPostal { get; set; }
        public int IdPais { get; set; }
        public string Pais { get; set; }
        public string Telefono { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Observaciones { get; set; }
        public string Tipo { get; set; }
    }

    public class FormaFarmaceutica
    {
        public int Id { get; set; }
        /// <summary>
        /// The property name differs from the class name only in letter case. C# forbids a member
        /// whose name is exactly that of its enclosing type, so renaming it to match would not
        /// compile.
        /// </summary>
        public string Formafarmaceutica { get; set; }
        public int IdVia { get; set; }
        public string Via { get; set; }
        public string Tipo { get; set; }
        public string TipoIdentificacion { get; set; }
    }
    public class EstadoAutorizacion
    {
        public int IdEstado { get; set; }
        public string Descripcion { get; set; }
    }
    public class EstadoNomenclator
    {
        public string CodEstado { get; set; }
        public string Descripcion { get; set; }
    }
    /// <summary>
    /// Keyed by the string Codigo, which is the value FichaMUH.CodCjtoRef holds.
    /// </summary>
    public class ConjuntoReferencia
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Each popup entry has an id, a title, a text and a URL; FichaMUH holds a collection of them
    /// in MensajesEmergentes.
    /// </summary>
    public class Emergente
    {
        public int Id { get; set; }
        public string Titulo { get; set; }
        public string Texto { get; set; }
        public string URL { get; set; }
    }

    public class Apartado
    {
        public string Ancla { get; set; }
        public string Titulo { get; set; }
        public int Orden { get; set; }
        /// <summary>
        /// Both values start at their defaults. A new section reads as cargado false until
        /// something sets it, and sections whose Orden is never set all tie at 0.
        /// </summary>
        public bool cargado { get; set; }
    }

    public class FichaMUH_Composicion
    {
        /// <summary>
        /// A string label here. FichaMUH.IdComposicionPor and the ComposicionPor class's
        /// IdComposPor are ints, so this text cannot be compared directly with those keys.
        /// </summary>
        public string ComposicionPor { get; set; }
        public bool UnicoPA { get; set; }
        public IEnumerable<Composicion> Composiciones { get; set; }
    }

    public class Composicion
    {
        public int IdCompos { get; set; }
        public string Nombre { get; set; }
        public string NombreExcipientes { get; set; }
        public string NombreExcipientesB { get; set; }
        /// <summary>
        /// All three collections use the same Componente type, so an entry's place in one of them
        /// is the only thing that separates them.
        /// </summary>
        public IEnumerable<Componente> Componentes { get; set; }
        public IEnumerable<Componente> Excipientes { get; set; }
        public IEnumerable<Componente> ExcipientesB { get; set; }
    }

    public class Componente
    {
        public int IdPrincipioActivo { get; set; }
        public string PrincipioActivo { get; set; }
        /// <summary>
        /// IdSal and Cantidad are nullable, so a component without them holds null rather than 0.
        /// IdPrincipioActivo is not nullable and defaults to 0 when unset.
        /// </summary>
        public int? IdSal { get; set; }
        public string Sal { get; set; }
        public float? Cantidad { get; set; }
        public string CodUnidad { get; set; }
        public string Unidad { get; set; }
        public string Info { get; set; }
    }

    public class ComposicionPor
    {
        public int IdComposPor { get; set; }
        public string Nombre { get; set; }
    }

    public class GrupoExcipientes
    {
        public int IdGrupo { get; set; }
        public string Titulo { get; set; }
    }

    public class FichaMUH_Grupos
    {
        /// <summary>
        /// Eight GrupoATC slots: five numbered levels and three more (GVTM, GVMP, GVMPP) of the
        /// same type. Each GrupoATC also carries its own Nivel, and nothing here checks that it
        /// matches the slot that holds it.
        /// </summary>
        public GrupoATC GATCNivel5 { get; set; }
        public GrupoATC GATCNivel4 { get; set; }
        public GrupoATC GATCNivel3 { get; set; }
        public GrupoATC GATCNivel2 { get; set; }
        public GrupoATC GATCNivel1 { get; set; }

        public GrupoATC GVTM { get; set; }
        public GrupoATC GVMP { get; set; }
        public GrupoATC GVMPP { get; set; }
    }

    public class GrupoATC
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Padre is held as a string, not as a nested GrupoATC, so any link to another group has to
        /// be found by matching codes.
        /// </summary>
        public string Padre { get; set; }
        public string Tipo { get; set; }
        public int Nivel { get; set; }
    }

    /// <summary>
    /// The four Patologia collections share one type, so an entry's meaning comes only from the
    /// collection it sits in.
    /// </summary>
    public class FichaMUH_Textos
    {
        public IEnumerable<EpigrafeTexto> Epigrafes { get; set; }
        public IEnumerable<Patologia> PatologiasIndicadas { get; set; }
        public IEnumerable<Patologia> PatologiasContraindicadas { get; set; }
        public IEnumerable<Patologia> PatologiasPrecaucion { get; set; }
        public IEnumerable<Patologia> EfectosAdversos { get; set; }
    }

    public class EpigrafeTexto
    {
        public int IdEpigrafe { get; set; }
        public string Epigrafe { get; set; }
        public string Texto { get; set; }
        /// <summary>
        /// Holds both a single IdTexto and the list IdsTextos. The class does not require IdTexto
        /// to appear in the list. IdsTextos is a List, so ids can be appended in place.
        /// </summary>
        public int IdTexto { get; set; }
        public List<int> IdsTextos { get; set; }
    }

    public class Patologia
    {
        public int Id { get; set; }
        public string CIE { get; set; }
        public string Enfermedad { get; set; }
    }

    public class TrozoTexto
    {
        public string Texto { get; set; }
        public string Subtitulo { get; set; }
    }

    public class InfoMedicamento
    {
        public string Descripcion { get; set; }
        public List<EpigrafeTexto> Textos { get; set; }
        /// <summary>
        /// Advertencias groups messages by type through MensajesDeTipo, and InfoAdicional groups
        /// documents by type through DocumentosDeTipo. Textos, by contrast, is a flat List.
        /// </summary>
        public IEnumerable<MensajesDeTipo> Advertencias { get; set; }
        public IEnumerable<DocumentosDeTipo> InfoAdicional { get; set; }
    }

    public class MensajesDeTipo
    {
        public int IdTipo { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// A URLPictograma sits on the group and again on each MensajesConPicto, and the class sets
        /// no rule for which one applies.
        /// </summary>
        public string URLPictograma { get; set; }
        public IEnumerable<MensajesConPicto> Mensajes { get; set; }
        /// <summary>
        /// The group's own position value; the collections holding groups are not sorted by it
        /// here.
        /// </summary>
        public int Orden { get; set; }
    }
    public class MensajesConPicto
    {
        public int IdMensaje { get; set; }
        public string Mensaje { get; set; }
        public string URLPictograma { get; set; }
    }

    public class DocumentosDeTipo
    {
        public int IdTipo { get; set; }
        public string Tipo { get; set; }
        public IEnumerable<Documento> Documentos { get; set; }
    }

    /// <summary>
    /// Repeats IdTipo and Tipo even when it sits inside a DocumentosDeTipo that already has them,
    /// so the two can disagree. Fecha is a string, not a DateTime.
    /// </summary>
    public class Documento
    {
        public int IdDocumento { get; set; }
        public string Titulo { get; set; }
        public int IdTipo { get; set; }
        public string Tipo { get; set; }
        public string URL { get; set; }
        public int OrdenTipo { get; set; }
        public int idAux { get; set; }
        public string Fecha { get; set; }
    }

    /// <summary>
    /// An int key with a string value. DatosFormAC in the search models uses it for its
    /// Laboratorios and PrincipiosActivos lists.
    /// </summary>
    public class CodigoValor
    {
        public int Codigo { get; set; }
        public string Valor { get; set; }
    }
    public class CodigoCodigo
    {
        public int CodigoX { get; set; }
        public int CodigoY { get; set; }
    }

    /// <summary>
    /// Two id and text pairs, IdCausa with Causa and IdAnalisis with Analisis, plus the free-text
    /// Lugar, Efecto and Observaciones.
    /// </summary>
    public class Interferencia
    {
        public int IdCausa { get; set; }
        public string Causa { get; set; }
        public int IdAnalisis { get; set; }
        public string Analisis { get; set; }
        public string Lugar { get; set; }
        public string Efecto { get; set; }
        public string Observaciones { get; set; }
    }

    public class Biomarcador
    {
        public int IdBiomarcador { get; set; }
        public string Nombre { get; set; }
        public int IdTipo { get; set; }
        public string Tipo { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// The nesting runs from FarmacogeneticaPA to Biomarcador to GrupoPolimorfismos, and ends
        /// in string collections.
        /// </summary>
        public IEnumerable<GrupoPolimorfismos> Polimorfismos { get; set; }
    }
    public class GrupoPolimorfismos
    {
        /// <summary>
        /// Polimorfismos and RecomendacionesTerapeuticas hold plain strings. Unlike
        /// ClasePolimorfismo and RecomendacionTerapeutica, no id travels with each entry.
        /// </summary>
        public IEnumerable<string> Polimorfismos { get; set; }
        public int IdGrupo { get; set; }
        public int IdEfecto { get; set; }
        public string Efecto { get; set; }
        public int IdFenotipo { get; set; }
        public string DesFenotipo { get; set; }
        public string Observaciones { get; set; }
        public IEnumerable<string> RecomendacionesTerapeuticas { get; set; }
    }
    public class RecomendacionTerapeutica
    {
        public int IdRecomendacion { get; set; }
        public string Recomendacion { get; set; }
    }
    public class ClasePolimorfismo
    {
        public int IdPolimorfismo { get; set; }
        public string Polimorfismo { get; set; }
    }


    public class FarmacogeneticaPA
    {
        public int IdPrincipioActivo { get; set; }
        public string PrincipioActivo { get; set; }
        public IEnumerable<Biomarcador> Biomarcadores { get; set; }
    }

    public class FechasHistorico
    {
        public string Fecha { get; set; }
        /// <summary>
        /// Groups CambioHistorico entries under one Fecha string. PreAnterior is a float, with the
        /// same precision limits as the prices in FichaMUH.
        /// </summary>
        public IEnumerable<CambioHistorico> Cambios { get; set; }
    }
    public class CambioHistorico
    {
        public string Tipo { get; set; }
        public string LabAnterior { get; set; }
        public string NomAnterior { get; set; }
        public float PreAnterior { get; set; }
        public string Observaciones { get; set; }
    }

    public class FichaMUH_Identificacion
    {
        /// <summary>
        /// Titulos and each DatosIdentificacion.Valores are both string lists, and nothing here
        /// ties their lengths together.
        /// </summary>
        public List<string> Titulos { get; set; }
        public List<DatosIdentificacion> Identificaciones { get; set; }
    }
    public class DatosIdentificacion
    {
        public string URLForma { get; set; }
        public List<string> Valores { get; set; }
    }
    /// <summary>
    /// Two colour pairs (NombreColor1 with ClaroOscuro1, NombreColor2 with ClaroOscuro2), two
    /// inscription strings and a float Longitud. Of these members, only URLForma also appears in
    /// DatosIdentificacion.
    /// </summary>
    public class RegistroIdentificacion
    {
        public string NombreForma { get; set; }
        public string URLForma { get; set; }
        public string NombreColor1 { get; set; }
        public string ClaroOscuro1 { get; set; }
        public string Ranura { get; set; }
        public float Longitud { get; set; }
        public string InscripcionA { get; set; }
        public string InscripcionB { get; set; }
        public string NombreColor2 { get; set; }
        public string ClaroOscuro2 { get; set; }
        public string Dibujo { get; set; }
        public string NombreSabor { get; set; }
    }
    /// <summary>
    /// Same shape as FichaMUH_ProblemasS: a collection of items plus InfoAdicional documents
    /// grouped by type.
    /// </summary>
    public class FichaMUH_Alertas
    {
        public IEnumerable<Alerta> Alertas { get; set; }
        public IEnumerable<DocumentosDeTipo> InfoAdicional { get; set; }
    }
    public class FichaMUH_ProblemasS
    {
        public IEnumerable<ProblemaSuministro> Problemas { get; set; }
        public IEnumerable<DocumentosDeTipo> InfoAdicional { get; set; }
    }
    public class Alerta
    {
        public int IdAlerta { get; set; }
        public string NumAlerta { get; set; }
        public string FechaAlerta { get; set; }
        public string Descripcion { get; set; }
        public string Observaciones { get; set; }
        public List<Lote> LotesAfectados { get; set; }
        public bool Todos { get; set; }
        public int IdTipo { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// A single DocumentosDeTipo here, whereas FichaMUH_Alertas holds a collection of them.
        /// </summary>
        public DocumentosDeTipo InfoAdicional { get; set; }
    }
    public class Lote
    {
        public string NumLote { get; set; }
        /// <summary>
        /// Expiry is held as a string, so it cannot be compared or sorted as a date without
        /// parsing.
        /// </summary>
        public string FechaCaducidad { get; set; }
    }
    public class ProblemaSuministro
    {
        public int Id { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// Both dates are nullable, so either end can be absent as null. FechasProblemaSuministro
        /// carries the same two dates as strings under an int Id.
        /// </summary>
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public string Observaciones { get; set; }
    }
    public class FechasProblemaSuministro
    {
        public int Id { get; set; }
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
    }
    /// <summary>
    /// FichaPA uses this type for both ActividadesFarmacologicas and CaracteristicasMetabolicas;
    /// Tipo is a string.
    /// </summary>
    public class ActividadFarmacologica
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
        public string Tipo { get; set; }
    }


    /// <summary>
    /// Keyed by an int Id, unlike FichaMUH's long. Dopaje and Psicotropo appear as a string with an
    /// int code (CodDopaje, CodPsicotropo) and again as Psicotropo objects. DatosDopaje reuses
    /// InfoMedicamento.
    /// </summary>
    public class FichaPA
    {
        public int Id { get; set; }
        public IEnumerable<Apartado> Apartados { get; set; }
        public string UrlImagen { get; set; }
        public IEnumerable<Pictograma> Pictogramas { get; set; }
        public string Codigo { get; set; }
        public string TipoPA { get; set; }
        public string NombreCompleto { get; set; }
        public string CodCAS { get; set; }
        public string FormulaEmpirica { get; set; }
        /// <summary>
        /// A double, unlike the float prices elsewhere, so it keeps about 15 significant digits
        /// rather than about seven.
        /// </summary>
        public double PesoMolecular { get; set; }
        public int IdEstadoAuto { get; set; }
        public EstadoAutorizacion EstadoAuto { get; set; }
        public string CodATC { get; set; }
        public string Dopaje { get; set; }
        public int CodDopaje { get; set; }
        public string Psicotropo { get; set; }
        public int CodPsicotropo { get; set; }
        public string Excipiente { get; set; }
        public FichaPA_Grupos DatosGrupos { get; set; }
        public IEnumerable<ActividadFarmacologica> ActividadesFarmacologicas { get; set; }
        public IEnumerable<ActividadFarmacologica> CaracteristicasMetabolicas { get; set; }
        public Psicotropo EstupefacientePsicotropo { get; set; }
        public Psicotropo DescripcionDopaje { get; set; }
        public InfoMedicamento DatosDopaje { get; set; }
        public IEnumerable<string> Sinonimias { get; set; }
        public string CodTipoRegistro { get; set; }
        public string TipoRegistro { get; set; }
        public int IdImgFG { get; set; }
    }
    /// <summary>
    /// Flat counterpart of FichaPA, in the same way FichaSimpleMUH relates to FichaMUH. It keeps
    /// only scalar members and drops every nested object and collection. TipoRegistro is not
    /// carried here, only CodTipoRegistro.
    /// </summary>
    public class FichaPASimple
    {
        public int Id { get; set; }
        public string UrlImagen { get; set; }
        public string Codigo { get; set; }
        public string TipoPA { get; set; }
        public string NombreCompleto { get; set; }
        public string CodCAS { get; set; }
        public string FormulaEmpirica { get; set; }
        public double PesoMolecular { get; set; }
        public int IdEstadoAuto { get; set; }
        public string CodATC { get; set; }
        public string Dopaje { get; set; }
        public int CodDopaje { get; set; }
        public string Psicotropo { get; set; }
        public int CodPsicotropo { get; set; }
        public string Excipiente { get; set; }
        public string CodTipoRegistro { get; set; }
        public int IdImgFG { get; set; }
    }
    /// <summary>
    /// An Id with one description string. FichaPA uses this type for both EstupefacientePsicotropo
    /// and DescripcionDopaje.
    /// </summary>
    public class Psicotropo
    {
        public int Id { get; set; }
        public string DescripcionPsicotropo { get; set; }

    }

    /// <summary>
    /// The five numbered level slots of FichaMUH_Grupos, without GVTM, GVMP and GVMPP.
    /// </summary>
    public class FichaPA_Grupos
    {
        public GrupoATC GATCNivel5 { get; set; }
        public GrupoATC GATCNivel4 { get; set; }
        public GrupoATC GATCNivel3 { get; set; }
        public GrupoATC GATCNivel2 { get; set; }
        public GrupoATC GATCNivel1 { get; set; }
    }
}
