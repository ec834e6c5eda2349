/*
 * Exports the result of a SQL query to a spreadsheet file. Execute writes the title and parameter
 * lines, binds the parameters into the query text, then walks each result set. CreateColumns
 * writes a header row and WriteRow writes each data row. The two helpers share the subtotal column
 * index and the sheet column count, so a header must be written before the rows it describes.
 */
using SOLRELIO.DFReportsCore.Entities;
using SOLRELIO.DFReportsCore.Properties;
using System.Data.SqlClient;

namespace SOLRELIO.DFReportsCore;

public class ReportBuilder
{
    #region Properties

    public ParamSoc ParamSoc { get; set; } = null!;

    public IEnumerable<IReportParam> Parameters { get; set; }

    public string Title { get; set; } = string.Empty;

    public string SqlCommand { get; set; } = string.Empty;

    #endregion

    #region Fields


    /// <summary>
    /// Position of the IsSubTot column in the current result set, or -1 when the set has none; that
    /// column is never written to the sheet.
    /// </summary>
    private int _isSubTotColIndex = -1;
    /// <summary>
    /// Number of columns already added to the sheet; it only grows during a call, so the sheet ends
    /// up as wide as the widest header.
    /// </summary>
    private int _columnCount = 0;

    #endregion

    #region Constructors

    public ReportBuilder()
    {
        Parameters = [];
    }

    #endregion

    #region Methods

    public void Execute(string connectionString, string fileName)
    {
        // Each call writes a new sheet, which has no columns yet.
        _columnCount = 0;
        using (var writer = new XlsWriter(fileName))
        {
            using (var connection = new SqlConnection(connectionString))
            {
                bool isEmpty = true;
                writer.WriteText(ParamSoc.FullName +"   -   "+ Title, XlsStyles.GroupTitleText);
                writer.NewLine();
                writer.NewLine();

                foreach (var param in Parameters)
                {
                    writer.WriteText(param.ToNameValueString(), XlsStyles.Normal);
                    writer.NewLine();
                }
                connection.Open();
                using (SqlCommand command = connection.CreateCommand())
                {
                    // 900 seconds, that is 15 minutes.
                    command.CommandTimeout = 15 * 60; //secondes
                    var cmdText = SqlCommand;
                    foreach(var param in Parameters)
                    {
                        command.Parameters.AddWithValue(param.Name, param.Value);
                        var placeholder = "{" + param.Name + "}";
                        var paramRef = param.Name.StartsWith('@') ? param.Name : "@" + param.Name;
                        // Quoted forms are replaced before the bare placeholder so the quotes
                        // disappear with it. Example: for Name "Year", N'{Year}', '{Year}' and
                        // {Year} all become @Year; replacing the bare form first would leave
                        // '@Year' as a string literal.
                        cmdText = cmdText
                            .Replace("N'" + placeholder + "'", paramRef)
                            .Replace("'" + placeholder + "'", paramRef)
                            .Replace(placeholder, paramRef);
                    }

                    command.CommandText = cmdText;

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // loop starts false, so the first result set is always read; it turns true
                        // once NextResult reports no further set. A blank line follows each set,
                        // even a set with no rows.
                        for (bool loop = false; !loop; loop = !reader.NextResult())
                        {
                            bool createcol = true;
                            while (reader.Read())
                            {
                                // A header is written before the first row of a set and again
                                // after each subtotal row, so every block gets its own header.
                                if (createcol)
                                {
                                    writer.NewLine();
                                    CreateColumns(reader, writer);
                                    createcol = false;
                                    isEmpty = false;
                                }
                                // The IsSubTot value is cast directly to bool, so the column must
                                // hold non-null booleans when present.
                                bool isSubTot = _isSubTotColIndex >= 0 && (bool)reader[_isSubTotColIndex];
                                WriteRow(reader, writer, isSubTot);

                                if (isSubTot) { createcol = true; };
                            }//while
                            writer.NewLine();
                        }//for
                    }//reader
                }//command
                // No result set returned any row, so a single column with a notice replaces the
                // data.
                if (isEmpty)
                {
                    writer.AddColumn(10.71);
                    writer.WriteText(Resources.NothingDoDisplay, XlsStyles.Normal);
                }

                writer.Save();

            }//using (connection)
        }//using (writer)
    }


    private void CreateColumns(SqlDataReader reader, XlsWriter writer)
    {
        _isSubTotColIndex = -1;
        int j = 0;
        // Example: a first set with 3 visible columns adds 3 sheet columns; a later set with 5
        // adds only 2 more, and one with 2 adds none.
        for (int i = 0; i < reader.FieldCount; i++)
        {
            if (reader.GetName(i)== "IsSubTot") 
            {
                _isSubTotColIndex = i;
            }
            else
            {
                j++;
                if (j> _columnCount )
                {
                    writer.AddColumn(10.71);
                    _columnCount = j;
                }
                
                writer.WriteText(reader.GetName(i), XlsStyles.HeaderText);
            }
        }
    }

    private void WriteRow(SqlDataReader reader, XlsWriter writer, bool isSubTot)
    {
        writer.NewLine();
        for (var i = 0; i < reader.FieldCount; i++)
        {
            if (i == _isSubTotColIndex) continue;

            // The cell style depends on the column's .NET type and on whether the row is a
            // subtotal; booleans are written as integers.
            var typeCode = Type.GetTypeCode(reader.GetFieldType(i));
            var obj = reader[i];
            switch (typeCode)
            {
                case TypeCode.Char:
                case TypeCode.String:
                    // A DBNull value is passed on as null, because the as cast fails on it.
                    writer.WriteText(obj as string, isSubTot ? XlsStyles.FooterText : XlsStyles.Normal);
                    break;
                case TypeCode.DateTime:
                    writer.WriteDate(obj as DateTime?,isSubTot? XlsStyles.FooterDate : XlsStyles.NormalDate);
                    break;
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    writer.WriteNumber(obj,isSubTot ? XlsStyles.FooterInt : XlsStyles.NormalInt);
                    break;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    writer.WriteNumber(obj,isSubTot ? XlsStyles.FooterNumber: XlsStyles.NormalNumber);
                    break;
                case TypeCode.Object:
                    // Binary values are written as images; any other Object-typed value is
                    // skipped.
                    if(obj is byte[] bytes)
                    {
                        writer.WriteImage(bytes);
                    }
                    break;
                default:
                    break;
            }
            
        }
        // The extra line after a subtotal separates it from the header that Execute writes for the
        // next block.
        if (isSubTot)
        {
            writer.NewLine();
        }
    }

    
    #endregion 
}
