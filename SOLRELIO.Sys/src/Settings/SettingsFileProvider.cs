using System.Text.Json;

namespace SOLRELIO.Sys.Settings
{
    /// <summary>
    /// Fournisseur des paramètres de l'application.
    /// </summary>
    public class SettingsFileProvider : ISettingsProvider
    {
        /// <summary>
        /// Stores user settings under the local application data folder and machine settings under
        /// the common application data folder, each in a subfolder named after the application.
        /// </summary>
        public string AppName { get; }
        readonly string _solrelioFolder = "Contoso Software";
        readonly string _userSettingsFile;
        readonly string _machineSettingsFile;

        /// <summary>
        /// Initialise le fournisseur avec le nom de l'application.
        /// </summary>
        /// <param name="appName">Nom de l'application.</param>
        public SettingsFileProvider(string appName)
        {
            AppName = appName;
            string parentFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _solrelioFolder, appName);
            _userSettingsFile = Path.Combine(parentFolder, "usersettings.json");
            parentFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _solrelioFolder, appName);
            _machineSettingsFile = Path.Combine(parentFolder, "machinesettings.json");
        }

        /// <summary>
        /// Charge les paramètres de l'application para rapport à la cible.
        /// </summary>
        /// <typeparam name="T">Type de la classe des paramètres.</typeparam>
        /// <param name="target">Type de paramétres à charger les paramètres utilisateur ou les paramèes machine.</param>
        /// <returns>Paramètres de l'application.</returns>
        public T GetSettings<T>(SettingTarget target) where T : ISettings, new()
        {
            return Get<T>(target == SettingTarget.User ? _userSettingsFile : _machineSettingsFile);
        }

        /// <summary>
        /// Sauvegarde le paramètres dans le fichier approprié au type de cible.
        /// </summary>
        /// <param name="settings">Paramètres à sauvegarder.</param>
        /// <param name="target">Type de paramétres déterminant le fichier visé pour la sauvegarde.</param>
        public void SaveSettings(object settings, SettingTarget target)
        {
            Save(settings, target == SettingTarget.User ? _userSettingsFile : _machineSettingsFile);
        }
        private static T Get<T>(string file) where T : ISettings, new()
        {
            // A missing file yields a new default instance; a file holding JSON null makes
            // Deserialize return null.
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : new();
        }

        private static void Save(object settings, string file)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");
            if (string.IsNullOrEmpty(file))
                throw new ArgumentNullException("file");
            string folder = Path.GetDirectoryName(file);
            // A relative file name with no directory skips folder creation.
            if (!string.IsNullOrEmpty(folder))
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
            string fileText = string.Empty;
            if (File.Exists(file))
                fileText = File.ReadAllText(file);
            var settingsText = JsonSerializer.Serialize(settings);
            // The file is rewritten only when the serialized text differs, leaving an unchanged
            // file untouched.
            if (settingsText != fileText)
                File.WriteAllText(file, settingsText);
        }
    }
}
