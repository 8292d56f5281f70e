/*
 * Declares search result shapes. ResultadoBusquedaBoPlusApp is one result row. ConjuntoResultados
 * wraps a set of rows with a title, a count, a completion flag and a message, and
 * ConjuntoResultadosDocs does the same for Documento items. The other two classes are small
 * holders.
 */
using Newtonsoft.Json;

namespace BotPlusApp.Models
{
    public class ResultadoBusquedaBoPlusApp
    {
        /// <summary>
        /// Both flags start as "N", so a row whose producer never sets them reads as "N" rather
        /// than null.
        /// </summary>
        public string AmbitoHospitalario { get; set; } = "N";
        public string Notificado { get; set; } = "N";
        public long Id { get; set; }
        public string Codigo { get; set; }
        public string NumRegistro { get; set; }
        public string NombreCompleto { get; set; }
        public string CodTipoRegistro { get; set; }
        public string TipoRegistro { get; set; }
        public float PVPIVA { get; set; }
        public float PVPsinIVA { get; set; }
        public float PFacturacion { get; set; }
        public float PVL { get; set; }
        public int IdEstadoAutorizacion { get; set; }
        public string EstadoAutorizacion { get; set; }
        public int IdLaboratorio { get; set; }
        public string Laboratorio { get; set; }
        public DateTime FechaAlta { get; set; }
        public string Financiado { get; set; }
        public string Receta { get; set; }
        public string ProblemaSuministro { get; set; }
        public string UrlImagenEnvase { get; set; }
        public int AuxInt { get; set; }
        public string AuxStr { get; set; }
        public string AuxStr2 { get; set; }
        public double AuxDbl { get; set; }
        public List<int> ListaIntolerancias { get; set; }
    }

    public class ConjuntoResultados
    {
        /// <summary>
        /// Titulo is a public field, not a property like the rest of the class, so tools that
        /// inspect only properties will not see it.
        /// </summary>
        public string Titulo;
        public IEnumerable<ResultadoBusquedaBoPlusApp> Resultados { get; set; }
        public bool Completo { get; set; }
        public int Total { get; set; }
        public int IdBusqueda { get; set; }
        /// <summary>
        /// AuxDbl is a float here but a double on the row type, so copying a row's value into this
        /// set narrows it.
        /// </summary>
        public float AuxDbl { get; set; }
        public float AuxDbl2 { get; set; }
        public string AuxStr { get; set; }
        public string AuxStr2 { get; set; }
        public string Mensaje { get; set; }
    }

    public class ConjuntoResultadosDocs
    {
        public string Titulo;
        public IEnumerable<Documento> Resultados { get; set; }
    }

    public class DatosFormAC
    {
        public IEnumerable<CodigoValor> Laboratorios { get; set; }
        public IEnumerable<CodigoValor> PrincipiosActivos { get; set; }
    }

    public class IndicePalabras
    {
        public int IDPALABRA { get; set; }
        public int ESPEUNIC { get; set; }
    }

}
