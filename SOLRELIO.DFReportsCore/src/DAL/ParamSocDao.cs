/*
 * Loads the company parameters for one dossier. The report folder comes from the registry through
 * a new DaoContext, and the names, serial number, modules and decimal counts come from a
 * two-statement batch on the given connection. The first result set fills the identity fields and
 * the second fills the decimal counts.
 */
using System.Data.SqlClient;
using SOLRELIO.DFReportsCore.Entities;

namespace SOLRELIO.DFReportsCore.DAL;

/// <summary>
/// Requêtes SQL concernant les paramètres société.
/// </summary>
public static class ParamSocDao
{
    public static ParamSoc Get(string dossierRegName, string connectionString)
    {
        if (string.IsNullOrEmpty(dossierRegName)) throw new ArgumentNullException(nameof(dossierRegName));
        var daoContext = new DaoContext();
        var dfReportsPath = daoContext.GetDFReportPath(dossierRegName);
        using (var conn = new SqlConnection(connectionString))
        {
            conn.Open();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText =
                    @"SELECT NomAbrege, Denomination, NumSerie, ModulesActives FROM ParametresSociete WHERE Ide = 1
SELECT NombreDecimalesPU, NombreDecimalesQu, NombreDecimalesDeviseReference FROM Options WHERE Ide = 1";
                using (var reader = cmd.ExecuteReader())
                {
                    var entity = new ParamSoc();
                    // With no company row, the entity comes back with its defaults, including an
                    // empty DFReportPath, and the second result set is never read.
                    if (reader.Read())
                    {
                        // Direct casts need non-NULL columns of exactly string, int and short
                        // types; a NULL or other type throws InvalidCastException, which
                        // ParamSocRepository wraps.
                        entity.Name = (string)reader["NomAbrege"];
                        entity.FullName = (string)reader["Denomination"];
                        entity.NumSerie = (int)reader["NumSerie"];
                        entity.Modules = (string)reader["ModulesActives"];
                        entity.DFReportPath = dfReportsPath;
                        // NextResult moves to the Options query. Its short values widen into int
                        // properties, and they stay 0 if that row is missing.
                        if (reader.NextResult() && reader.Read())
                        {
                            entity.NombreDecimalesPU = (short)reader["NombreDecimalesPU"];
                            entity.NumbreDecimalesQu = (short)reader["NombreDecimalesQu"];
                            entity.NombreDecimalesDeviseReference = (short)reader["NombreDecimalesDeviseReference"];
                        }
                    }

                    return entity;
                }
            }
        }
    }
}
