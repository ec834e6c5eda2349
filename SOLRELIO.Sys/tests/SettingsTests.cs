/*
 * Tests a save, reload and reset cycle of two-level application settings, with one object per user
 * and one per machine, each stored as a JSON file.
 */
using SOLRELIO.Sys.Settings;

namespace SOLRELIO.Sys.Tests;

/// <summary>
/// Property initialisers give the values Reset returns to.
/// </summary>
public class UserPrefs : ISettings
{
    public string Name { get; set; } = "défaut";
}

public class MachinePrefs : ISettings
{
    public int Port { get; set; } = 80;
}

public class SettingsTests
{
    [Fact]
    public void AppSettings_SavesReloadsAndResets()
    {
        // A fresh GUID in the name keeps runs apart and lets finally delete only this test's
        // folders.
        string appName = "SOLRELIO.Tests." + Guid.NewGuid().ToString("N");
        string userDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Contoso Software", appName);
        string machineDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Software", appName);
        try
        {
            var settings = new AppSettings<UserPrefs, MachinePrefs>(appName);
            Assert.Equal("défaut", settings.User.Name);
            settings.User.Name = "Marie";
            settings.Machine.Port = 8080;
            settings.Save();
            Assert.True(File.Exists(Path.Combine(userDir, "usersettings.json")));
            Assert.True(File.Exists(Path.Combine(machineDir, "machinesettings.json")));

            // A second instance reads back from disk what the first one saved.
            var other = new AppSettings<UserPrefs, MachinePrefs>(appName);
            Assert.Equal("Marie", other.User.Name);
            Assert.Equal(8080, other.Machine.Port);

            // Reset only changes the objects in memory: Reload afterwards still finds the saved
            // name.
            other.Reset();
            Assert.Equal("défaut", other.User.Name);
            Assert.Equal(80, other.Machine.Port);
            other.Reload();
            Assert.Equal("Marie", ((UserPrefs)((IAppSettings)other).User).Name);
        }
        finally
        {
            if (Directory.Exists(userDir)) Directory.Delete(userDir, true);
            if (Directory.Exists(machineDir)) Directory.Delete(machineDir, true);
        }
    }
}
