namespace BotPlusApp.Models
{
    /// <summary>
    /// Epigraph ids as the texts tables number them. Indications are epigraph 3.
    /// </summary>
    public enum enumTipoEpigrafe
    {
        Indicaciones = 3
    }
}
