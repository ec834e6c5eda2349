// Substitut de System.Data.SqlClient (stand-in), compilé seulement hors Windows.
// Le SQL est confié à Microsoft.Data.Sqlite ; le « Data Source » de la chaîne de connexion
// est le fichier de la base du dossier (créée à partir de stubs/dossier.sql).
// Ce que SQL Server fait et que SQLite ne fait pas, le substitut le fait :
// - un lot peut enchaîner plusieurs instructions sans ';' (une par ligne de début) ;
// - chaque valeur a le type .NET que SQL Server donne au type déclaré de la colonne, ou, pour une
//   colonne CAST(expr AS type) du premier SELECT de l'instruction, à ce type.
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient;

internal sealed class SqlConnection : IDisposable
{
    private readonly SqliteConnection _connection;

    public SqlConnection(string connectionString)
    {
        var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
        var file = builder.TryGetValue("Data Source", out var source) ? Convert.ToString(source) : null;
        _connection = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = file ?? string.Empty,
            Mode = SqliteOpenMode.ReadWrite
        }.ToString());
    }

    public void Open() => _connection.Open();

    public SqlCommand CreateCommand() => new(_connection.CreateCommand());

    public void Dispose() => _connection.Dispose();
}

internal sealed class SqlCommand(SqliteCommand command) : IDisposable
{
    private readonly SqliteCommand _command = command;

    public string CommandText
    {
        get => _command.CommandText;
        set => _command.CommandText = SeparateStatements(value);
    }

    public int CommandTimeout
    {
        get => _command.CommandTimeout;
        set => _command.CommandTimeout = value;
    }

    public SqlParameterCollection Parameters => new(_command.Parameters);

    public SqlDataReader ExecuteReader() => new(_command.ExecuteReader(), CastTypes(_command.CommandText));

    public object? ExecuteScalar()
    {
        using var reader = ExecuteReader();
        return reader.Read() ? reader[0] : null;
    }

    public void Dispose() => _command.Dispose();

    private static readonly string[] StatementVerbs = ["SELECT", "INSERT", "UPDATE", "DELETE"];
    private static readonly string[] ContinuingWords = ["UNION", "ALL", "EXCEPT", "INTERSECT"];

    /// <summary>
    /// Ajoute le ';' que SQL Server n'exige pas : une ligne qui commence par SELECT, INSERT,
    /// UPDATE ou DELETE hors de toute parenthèse ouvre une nouvelle instruction, sauf après
    /// UNION, ALL, EXCEPT ou INTERSECT, ou dans un INSERT ou un WITH.
    /// </summary>
    private static string SeparateStatements(string sql)
    {
        var result = new StringBuilder();
        var statement = new StringBuilder();
        int depth = 0;
        bool inString = false;
        foreach (var line in sql.Split('\n'))
        {
            var text = statement.ToString().TrimEnd();
            var previous = Regex.Match(text, @"[A-Za-z_]+$").Value.ToUpperInvariant();
            var first = FirstWord(text);
            if (!inString && depth == 0 && StatementVerbs.Contains(FirstWord(line)) && text.Length > 0 && (text.EndsWith(';')
                || !ContinuingWords.Contains(previous) && first != "INSERT" && first != "WITH"))
            {
                result.Append(text.TrimEnd(';')).Append(";\n");
                statement.Clear();
            }
            foreach (var c in line)
            {
                if (c == '\'') inString = !inString;
                else if (!inString && c == '(') depth++;
                else if (!inString && c == ')') depth--;
            }
            statement.Append(line).Append('\n');
        }
        return result.Append(statement.ToString().TrimEnd('\n')).ToString();
    }

    private static string FirstWord(string text) => Regex.Match(text, @"^\s*([A-Za-z_]+)").Groups[1].Value.ToUpperInvariant();

    /// <summary>
    /// Pour chaque instruction qui rend des lignes, le type de SQL Server de chaque colonne
    /// CAST(expr AS type) de son premier SELECT (null pour les autres colonnes).
    /// </summary>
    private static List<Type?[]> CastTypes(string sql)
    {
        var result = new List<Type?[]>();
        var masked = Mask(sql);
        int start = 0;
        foreach (var part in masked.Split(';'))
        {
            var select = Regex.Match(part, @"\b(SELECT|INSERT|UPDATE|DELETE)\b(\s+(DISTINCT|ALL)\b)?", RegexOptions.IgnoreCase);
            if (select.Success && select.Groups[1].Value.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                var list = select.Index + select.Length;
                var end = Regex.Match(part[list..], @"\b(FROM|WHERE|GROUP|ORDER|UNION|EXCEPT|INTERSECT|LIMIT)\b", RegexOptions.IgnoreCase);
                var types = new List<Type?>();
                int column = list;
                foreach (var item in part[list..(end.Success ? list + end.Index : part.Length)].Split(','))
                {
                    var cast = Regex.Match(sql.Substring(start + column, item.Length),
                        @"^\s*CAST\s*\(.*\s+AS\s+([A-Za-z_0-9]+)\s*(\([^)]*\))?\s*\)\s*((AS\s+)?(\[[^\]]*\]|\w+))?\s*$",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    types.Add(cast.Success ? SqlDataReader.SqlServerType(cast.Groups[1].Value) : null);
                    column += item.Length + 1;
                }
                result.Add([.. types]);
            }
            start += part.Length + 1;
        }
        return result;
    }

    /// <summary>Le texte, où les chaînes, les noms entre crochets et le contenu des parenthèses sont effacés.</summary>
    private static string Mask(string sql)
    {
        var masked = new StringBuilder(sql.Length);
        int depth = 0;
        char quote = '\0';
        foreach (var c in sql)
        {
            if (quote != '\0') { if (c == quote) quote = '\0'; }
            else if (c is '\'' or '"') quote = c;
            else if (c == '[') quote = ']';
            else if (c == '(') depth++;
            else if (c == ')') depth--;
            masked.Append(quote == '\0' && depth == 0 && c != ')' ? c : ' ');
        }
        return masked.ToString();
    }
}

internal sealed class SqlParameterCollection(SqliteParameterCollection parameters)
{
    private readonly SqliteParameterCollection _parameters = parameters;

    public void AddWithValue(string parameterName, object? value) => _parameters.AddWithValue(parameterName, value);
}

internal sealed class SqlDataReader(SqliteDataReader reader, List<Type?[]> castTypes) : IDisposable
{
    private readonly SqliteDataReader _reader = reader;
    private readonly List<Type?[]> _castTypes = castTypes;
    private int _result;

    public int FieldCount => _reader.FieldCount;

    public bool Read() => _reader.Read();

    public bool NextResult()
    {
        _result++;
        return _reader.NextResult();
    }

    public string GetName(int i) => _reader.GetName(i);

    public Type GetFieldType(int i) => DeclaredType(i) ?? _reader.GetFieldType(i);

    public object this[string name] => this[_reader.GetOrdinal(name)];

    public object this[int i]
    {
        get
        {
            var value = _reader.GetValue(i);
            var type = DeclaredType(i);
            if (value is DBNull || type == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(bool)) return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            if (type == typeof(DateTime) && value is string text) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    public void Dispose() => _reader.Dispose();

    /// <summary>
    /// Le type .NET de SQL Server pour le type d'une colonne CAST(expr AS type) ou pour le type déclaré
    /// de la colonne, ou null : une autre expression prend la classe de stockage SQLite de sa valeur.
    /// </summary>
    private Type? DeclaredType(int i)
    {
        var casts = _result < _castTypes.Count ? _castTypes[_result] : [];
        return (casts.Length == FieldCount ? casts[i] : null) ?? SqlServerType(_reader.GetDataTypeName(i));
    }

    /// <summary>Le type .NET de SQL Server pour un type SQL (sans sa taille), ou null.</summary>
    internal static Type? SqlServerType(string typeName)
    {
        var name = typeName.Split('(')[0].Trim().ToUpperInvariant();
        return name switch
        {
            "BIT" => typeof(bool),
            "TINYINT" => typeof(byte),
            "SMALLINT" => typeof(short),
            "INT" or "INTEGER" => typeof(int),
            "BIGINT" => typeof(long),
            "REAL" or "FLOAT" => typeof(double),
            "DECIMAL" or "NUMERIC" or "MONEY" or "SMALLMONEY" => typeof(decimal),
            "DATE" or "DATETIME" or "DATETIME2" or "SMALLDATETIME" => typeof(DateTime),
            "BINARY" or "VARBINARY" or "IMAGE" or "BLOB" => typeof(byte[]),
            "CHAR" or "VARCHAR" or "NCHAR" or "NVARCHAR" or "TEXT" or "NTEXT" => typeof(string),
            _ => null
        };
    }
}
