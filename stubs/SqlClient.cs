// Substitut de System.Data.SqlClient (stand-in), compilé seulement hors Windows.
// Le SQL est confié à Microsoft.Data.Sqlite ; le « Data Source » de la chaîne de connexion
// est le fichier de la base du dossier (créée à partir de stubs/dossier.sql).
// Ce que SQL Server fait et que SQLite ne fait pas, le substitut le fait :
// - un lot peut enchaîner plusieurs instructions sans ';' (une par ligne de début) ;
// - chaque valeur a le type .NET que SQL Server donne au type déclaré de la colonne.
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

    public SqlDataReader ExecuteReader() => new(_command.ExecuteReader());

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
            if (!inString && depth == 0 && StatementVerbs.Contains(FirstWord(line)) && text.Length > 0 && !text.EndsWith(';')
                && !ContinuingWords.Contains(previous) && first != "INSERT" && first != "WITH")
            {
                result.Append(text).Append(";\n");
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
}

internal sealed class SqlParameterCollection(SqliteParameterCollection parameters)
{
    private readonly SqliteParameterCollection _parameters = parameters;

    public void AddWithValue(string parameterName, object? value) => _parameters.AddWithValue(parameterName, value);
}

internal sealed class SqlDataReader(SqliteDataReader reader) : IDisposable
{
    private readonly SqliteDataReader _reader = reader;

    public int FieldCount => _reader.FieldCount;

    public bool Read() => _reader.Read();

    public bool NextResult() => _reader.NextResult();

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
    /// Le type .NET de SQL Server pour le type déclaré de la colonne (sans sa taille), ou null.
    /// Une expression sans type déclaré prend la classe de stockage SQLite de sa valeur.
    /// </summary>
    private Type? DeclaredType(int i)
    {
        var name = _reader.GetDataTypeName(i).Split('(')[0].Trim().ToUpperInvariant();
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
