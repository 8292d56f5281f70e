/*
 * Two plain data classes: one holds a user's profile, and the login result wraps that profile
 * together with a token, a status and optional message texts.
 */
namespace BotPlusApp.Models
{
    public class BotPlusUserResponse
    {
        public string Username { get; set; }
        public int idCCAA { get; set; }
        public string CCAA { get; set; }
        public int idProvincia { get; set; }
        public string Provincia { get; set; }
        public int SessionStatus { get; set; }
        public string Rol { get; set; }
        public bool HaAceptadoLicencia { get; set; }
        public string LicenciaAAceptar { get; set; }
        /// <summary>
        /// Nullable, so a user with no licence end date holds null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? LicenciaHasta { get; set; }
    }

    public class BotPlusUserLoginResponse
    {
        public BotPlusUserResponse botPlusUser { get; set; }
        public string Token { get; set; }
        public int Status { get; set; }
        public string? Mensaje { get; set; }
        public string? Info { get; set; }
    }
}
