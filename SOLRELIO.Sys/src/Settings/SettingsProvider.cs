namespace SOLRELIO.Sys.Settings
{
    /// <summary>
    /// Selects which file the provider reads or writes.
    /// </summary>
    public enum SettingTarget { User, Machine };

    /// <summary>
    /// Fournit les paramètres de l'application.
    /// </summary>
    public interface ISettingsProvider
    {
        /// <summary>
        /// Nom de l'application.
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// Charge les paramètres de l'application.
        /// </summary>
        /// <typeparam name="T">Classe d'accès aux paramètres.</typeparam>
        /// <param name="target">Paramètres de l'utilisateur ou paramètres de la mchine.</param>
        /// <returns>Paramètres</returns>
        T GetSettings<T>(SettingTarget target) where T : ISettings, new();

        /// <summary>
        /// Ecrit la configuration des paramètres.
        /// </summary>
        /// <param name="target">Paramètres de l'utilisateur ou paramètres de la mchine.</param>
        /// <param name="settings">Paramètres</param>
        void SaveSettings(object settings, SettingTarget target);
    }
}
