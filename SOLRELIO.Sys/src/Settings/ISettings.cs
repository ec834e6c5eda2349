namespace SOLRELIO.Sys.Settings
{
    /// <summary>
    /// Marque une classe de paramètres gérée par AppSettings et les fournisseurs de paramètres.
    /// </summary>
    public interface ISettings
    {
    }
}
