/*
 * Reads the per-user registry settings under the base key and turns them into SQL Server access
 * for a chosen dossier. The constructor opens the base key and its Connections subkey and throws
 * if either is missing, so the other members can rely on both fields. Dossier names are the value
 * names under Connections. GetConnectionString looks one up and strips OLE DB-only keywords; Login
 * and outside callers then pass the result to SqlConnection. GetDFReportPath reads the dossier's
 * Settings subtree separately.
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Reflection;
using Microsoft.Win32;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.DAL;

public class DaoContext
{
    public const string DPIFAC_BASE_KEY = "Software\\Northwind Software\\SOLRELIOFac";
    private readonly RegistryKey _dfKey;
    private readonly RegistryKey _connectionsKey; 
    
    public DaoContext()
    {
        // Both keys are opened read-only, and the same resource message is used whichever key is
        // missing.
        _dfKey = Registry.CurrentUser.OpenSubKey(DPIFAC_BASE_KEY)
                 ?? throw new EntryPointNotFoundException(Resources.SOLRELIOFacNotConfigured);
        _connectionsKey = _dfKey.OpenSubKey("Connections")
                          ?? throw new EntryPointNotFoundException(Resources.SOLRELIOFacNotConfigured);
    }

    public string[] GetDossierRegNames()
    {
        // Sorted with the default culture-aware string comparer; an empty Connections key gives an
        // empty array.
        return _connectionsKey.GetValueNames().OrderBy(m => m).ToArray();
    }

    public bool Login(string dossierRegName, string username, string password)
    {
        using (var conn = new SqlConnection(GetConnectionString(dossierRegName)))
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText =
                    @"SELECT MotDePasse FROM Utilisateurs WHERE Utilisateur = @Username
";
                cmd.Parameters.AddWithValue("Username", username);
                conn.Open();
                // ExecuteScalar returns the first column of the first row. A missing row, NULL or
                // non-string value becomes an empty string, which is then compared ordinally and
                // case-sensitively with the given password.
                var pwd = cmd.ExecuteScalar() as string ?? string.Empty;
                return pwd == password;
            }
        }
    }
    
    public string GetDFReportPath(string dossierRegName)
    {
        using var settingsKey = _dfKey.OpenSubKey($"Settings\\{dossierRegName}\\Options\\");
        var userReportsPath = (string?)settingsKey?.GetValue("UserReportsPath");
        // Without a UserReportsPath the folder sits beside the assembly that called this method;
        // reached through ParamSocDao.Get, that is the assembly holding ParamSocDao.
        if (string.IsNullOrEmpty(userReportsPath)) return Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) ?? string.Empty, "DFReports");
        return Path.Combine(userReportsPath, "DFReports");
    }

    public string GetConnectionString(string dossierRegName)
    {
        var connectionString = (string?)_connectionsKey.GetValue(dossierRegName);
        // An unknown dossier name throws here, before any connection is attempted.
        if (connectionString == null) throw new NullReferenceException("connectionString");
        return RemoveProvider(connectionString);
    }

    private static string RemoveProvider(string connectionString)
    {
        if (string.IsNullOrEmpty(connectionString)) return string.Empty;
        // Parsing with the OLE DB builder lets the stored string lose its Provider and
        // DataTypeCompatibility keywords, which SqlConnection does not accept; removal ignores
        // case and absent keys.
        var builder = new OleDbConnectionStringBuilder(connectionString);
        builder.Remove("provider");
        builder.Remove("datatypecompatibility");
        return builder.ConnectionString;
    }
}
