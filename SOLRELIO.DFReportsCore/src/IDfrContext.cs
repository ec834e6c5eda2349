namespace SOLRELIO.DFReportsCore
{
    /// <summary>
    /// Session for one open dossier and its user.
    /// </summary>
    public interface IDfrContext
    {
        /// <summary>
        /// Dossier Name
        /// </summary>
        string RegName { get; }

        /// <summary>
        /// Connection string of the open dossier.
        /// </summary>
        string ConnectionString { get; }

        /// <summary>
        /// User name
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Registration names a user can pick from at login.
        /// </summary>
        string[] GetDossiersRegNames();

        /// <summary>
        /// Login and open dossier
        /// </summary>
        bool Login(string dossierRegName, string userName, string password);
    }
}
