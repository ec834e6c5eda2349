namespace SOLRELIO.Sys.Settings
{
    /// <summary>
    /// Encapsule les deux json de configuration de l'application.
    /// <para>Le fichier <c>usersettings.json</c> est dédié aux utilisateurs.</para>
    /// <para>Le fichier <c>machinesettings.json</c> est dédié à tous les utilisateurs de la machine.</para>
    /// </summary>
    public class AppSettings<U, M> : IAppSettings
        where U : ISettings, new()
        where M : ISettings, new()
    {
        /// <summary>
        /// Pairs a user settings object of type U with a machine settings object of type M stored
        /// through one provider.
        /// </summary>
        readonly ISettingsProvider _provider;

        public U User { get; private set; } = new();
        public M Machine { get; private set; } = new();
        ISettings IAppSettings.User => User;
        ISettings IAppSettings.Machine => Machine;

        /// <summary>
        /// Initialise les deux fichiers de configuration <c>usersettings.json</c> et <c>machinesettings.json</c>.
        /// </summary>
        /// <param name="appName">Nom de l'application. il sert de nom de dossier pour nommer le fichier de configuration.</param>
        public AppSettings(string appName)
        {
            _provider = new SettingsFileProvider(appName);
            // Settings are loaded at construction, so missing files give new default instances.
            Reload();
        }

        public AppSettings(ISettingsProvider provider)
        {
            _provider = provider;
            Reload();
        }

        /// <summary>
        /// Remet dans leur état par défaut les paramètres de l'utilisateur et de la machine. 
        /// <para>Les nouvelles instances HAVE NO BACKUP !</para>
        /// </summary>
        public void Reset()
        {
            // Only replaces the objects in memory; nothing is written until Save is called.
            User = new();
            Machine = new();
        }

        /// <summary>
        /// Charge les paramètres de l'utilisateur et de la machine à partir de leurs fichiers.
        /// </summary>
        public void Reload()
        {
            // Both objects are replaced, so references taken earlier keep the old values.
            User = _provider.GetSettings<U>(SettingTarget.User);
            Machine = _provider.GetSettings<M>(SettingTarget.Machine);
        }

        /// <summary>
        /// Sauvegarde les paramètres de l'utilisateur et de la machine dans leur fichier respectif.
        /// </summary>
        public void Save()
        {
            // User settings are written before machine settings; a failure on the user file leaves
            // the machine file untouched.
            _provider.SaveSettings(User, SettingTarget.User);
            _provider.SaveSettings(Machine, SettingTarget.Machine);
        }
    }
}
