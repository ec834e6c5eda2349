// Substitut de System.Data.OleDb (stand-in), compilé seulement hors Windows :
// OLE DB n'existe que sous Windows, seul le découpage de la chaîne de connexion sert ici.
using System.Data.Common;

namespace System.Data.OleDb;

internal sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
{
    public OleDbConnectionStringBuilder(string connectionString)
    {
        ConnectionString = connectionString;
    }
}
