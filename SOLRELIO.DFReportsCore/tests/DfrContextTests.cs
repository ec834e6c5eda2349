using System.Diagnostics;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using SOLRELIO.DFReportsCore.Interfaces;

namespace SOLRELIO.DFReportsCore.Tests;

/// <summary>
/// Les travaux de UseDFReports sur les substituts : registre en dossiers (REGISTRY_ROOT) et base
/// SQLite créée à partir de stubs/dossier.sql. REGISTRY_ROOT vaut pour tout le processus : ces tests
/// restent dans une seule classe.
/// </summary>
public sealed class DfrContextTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own temporary root.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("dfr-context").FullName;
    private readonly string _key;
    private readonly ServiceProvider _services;

    public DfrContextTests()
    {
        _key = Path.Combine(_root, "registry", "HKEY_CURRENT_USER", "Software", "Northwind Software", "SOLRELIOFac");
        Directory.CreateDirectory(Path.Combine(_key, "Connections"));
        var database = Path.Combine(_root, "demo.db");
        using (var connection = new SqliteConnection($"Data Source={database}"))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            // The whole script runs as one command. Microsoft.Data.Sqlite runs every statement in
            // it.
            command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dossier.sql"));
            command.ExecuteNonQuery();
        }
        // The DEMO value ends with a newline and AUTRE does not, so reading a connection must cope
        // with both. Both entries point at the same database.
        File.WriteAllText(Path.Combine(_key, "Connections", "DEMO"), $"Provider=SQLOLEDB.1;Data Source={database}\n");
        File.WriteAllText(Path.Combine(_key, "Connections", "AUTRE"), $"Provider=SQLOLEDB.1;Data Source={database}");
        Environment.SetEnvironmentVariable("REGISTRY_ROOT", Path.Combine(_root, "registry"));
        _services = new ServiceCollection().UseDFReports().BuildServiceProvider();
    }

    public void Dispose()
    {
        _services.Dispose();
        Environment.SetEnvironmentVariable("REGISTRY_ROOT", null);
        // Pooled connections keep the database file open, and Directory.Delete would fail on it.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_root, true);
    }

    private DfrContext Login()
    {
        var context = (DfrContext)_services.GetRequiredService<IDfrContext>();
        Assert.True(context.Login("DEMO", "demo", "demo"));
        return context;
    }

    private string WriteReport(string folder, string name, string sql)
    {
        Directory.CreateDirectory(folder);
        var file = Path.Combine(folder, name + ".xml");
        // The sql argument is inserted as a value, so its {Num} placeholder stays literal for the
        // report engine. InitialValue 1002 is the default value of Num. Neither name nor sql is
        // XML-escaped, so they must not contain '<' or '&'.
        File.WriteAllText(file, $"""
            <ReportDef><Name>{name}</Name><Title>{name}</Title>
            <Parameters><Num Label="Numéro" Type="int" InitialValue="1002" /></Parameters>
            <SqlCommand>{sql}</SqlCommand></ReportDef>
            """);
        return file;
    }

    private static List<List<(string Text, uint Style)>> ReadCells(string file)
    {
        using var doc = SpreadsheetDocument.Open(file, false);
        // XlsWriter writes no cell references, so list positions are the only column positions. A
        // missing value reads as "" and a missing style as 0.
        return doc.WorkbookPart!.WorksheetParts.Single().Worksheet!.Descendants<Row>()
            .Select(r => r.Elements<Cell>().Select(c => (c.CellValue?.Text ?? "", c.StyleIndex?.Value ?? 0)).ToList())
            .ToList();
    }

    [Fact]
    public void GetDossiersRegNames_ReadsTheRegistry()
    {
        Assert.Equal(new[] { "AUTRE", "DEMO" }, _services.GetRequiredService<IDfrContext>().GetDossiersRegNames());
    }

    [Fact]
    public void Login_ChecksThePassword()
    {
        var context = Login();
        Assert.True(context.IsAuthenticated);
        Assert.Equal(("DEMO", "demo"), (context.RegName, context.UserName));
        Assert.DoesNotContain("Provider", context.ConnectionString, StringComparison.OrdinalIgnoreCase);
        // A failed login also clears the earlier authentication.
        Assert.False(context.Login("DEMO", "demo", "faux"));
        Assert.False(context.IsAuthenticated);
    }

    [Fact]
    public void ParamSoc_ReadsBothResultSets()
    {
        Login();
        var paramSoc = _services.GetRequiredService<IParamSocRepository>().Get();
        Assert.Equal(("DEMO", "Démo SPRL", 123456, "FAC;STK"), (paramSoc.Name, paramSoc.FullName, paramSoc.NumSerie, paramSoc.Modules));
        Assert.Equal((4, 2, 2), (paramSoc.NombreDecimalesPU, paramSoc.NumbreDecimalesQu, paramSoc.NombreDecimalesDeviseReference));
    }

    [Fact]
    public void GetList_ReadsDefaultOrUserReportsFolder()
    {
        Login();
        var reports = _services.GetRequiredService<IReportRepository>();
        Assert.Equal(new[] { "Factures impayées par client", "Liste des factures" }, reports.GetList().Select(r => r.Title));
        Assert.All(reports.GetList(), r => Assert.True(r.IsValid, r.Description));

        var userPath = Path.Combine(_root, "user");
        WriteReport(Path.Combine(userPath, "DFReports"), "Personnel", "SELECT 1");
        // Once UserReportsPath is set, only the user folder is listed. The default reports no
        // longer appear.
        Directory.CreateDirectory(Path.Combine(_key, "Settings", "DEMO", "Options"));
        File.WriteAllText(Path.Combine(_key, "Settings", "DEMO", "Options", "UserReportsPath"), userPath);
        Assert.Equal("Personnel", Assert.Single(reports.GetList()).Title);
    }

    [Fact]
    public void BuildReport_WritesTitleParametersRowsAndSubtotals()
    {
        var context = Login();
        var reports = _services.GetRequiredService<IReportRepository>();
        var info = reports.GetList().Single(r => r.Title == "Factures impayées par client");
        var reportDef = reports.GetReportDef(info.Id);
        var file = reports.GetUniqueFilePathName(reportDef.Name, "xlsx");
        reports.BuildReport(reportDef, file, context.ConnectionString);

        var rows = ReadCells(file);
        Assert.Equal("Démo SPRL   -   Factures impayées par client", rows[0][0].Text);
        Assert.Equal("Du : 01/01/2020", rows[2][0].Text);
        string[] headers = ["Client", "Date", "Numero", "Montant HT"];
        Assert.Equal(headers, rows[5].Select(c => c.Text));
        // The date cell holds its OLE Automation serial: 46070 is 2026-02-17, as the next
        // assertion checks.
        Assert.Equal(new[] { "Dupont", "46070", "1003", "99.9" }, rows[6].Select(c => c.Text));
        Assert.Equal(new[] { XlsStyles.Normal, XlsStyles.NormalDate, XlsStyles.NormalInt, XlsStyles.NormalNumber }, rows[6].Select(c => (XlsStyles)c.Style));
        Assert.Equal(new DateTime(2026, 2, 17), DateTime.FromOADate(double.Parse(rows[6][1].Text)));
        Assert.Equal(new[] { "Dupont", "", "", "819.9" }, rows[8].Select(c => c.Text));
        Assert.Equal(new[] { XlsStyles.FooterText, XlsStyles.FooterDate, XlsStyles.FooterInt, XlsStyles.FooterNumber }, rows[8].Select(c => (XlsStyles)c.Style));
        // Rows 8 to 10 show one group ending: a subtotal row, an empty row, then repeated headers
        // before the next client.
        Assert.Empty(rows[9]);
        Assert.Equal(headers, rows[10].Select(c => c.Text));
        Assert.Equal("Lambert", rows[11][0].Text);
    }

    [Fact]
    public void BuildReport_ReadsACastBitSubtotalFlagAsBool()
    {
        var context = Login();
        var reports = _services.GetRequiredService<IReportRepository>();
        var reportDef = reports.GetReportDef(WriteReport(Path.Combine(_root, "defs"), "Calcul", """
            SELECT Client, MontantHT AS [Montant HT], CAST(0 AS BIT) AS IsSubTot FROM Factures WHERE Payee = 0 AND Numero > {Num}
            UNION ALL
            SELECT Client, SUM(MontantHT), CAST(1 AS BIT) FROM Factures WHERE Payee = 0 AND Numero > {Num} GROUP BY Client
            ORDER BY Client, IsSubTot
            """));
        var file = Path.Combine(_root, "calcul.xlsx");
        reports.BuildReport(reportDef, file, context.ConnectionString);
        var rows = ReadCells(file);
        Assert.Equal(new[] { "Dupont", "819.9" }, rows[7].Select(c => c.Text));
        Assert.Equal(new[] { XlsStyles.FooterText, XlsStyles.FooterNumber }, rows[7].Select(c => (XlsStyles)c.Style));
    }

    [Fact]
    public void BuildReport_WritesNothingToDisplayWithoutRows()
    {
        var context = Login();
        var reports = _services.GetRequiredService<IReportRepository>();
        var reportDef = reports.GetReportDef(WriteReport(Path.Combine(_root, "defs"), "Vide", "SELECT Client FROM Factures WHERE Numero = {Num} AND Payee = 1"));
        var file = Path.Combine(_root, "vide.xlsx");
        reports.BuildReport(reportDef, file, context.ConnectionString);
        var rows = ReadCells(file);
        Assert.Equal("Numéro : 1002", rows[2][0].Text);
        // The message is the last cell of the last row.
        Assert.Equal("Rien à afficher.", rows[^1][^1].Text);
    }

    [Fact]
    public void CopyToSpooler_NumbersCopies()
    {
        var reports = _services.GetRequiredService<IReportRepository>();
        var file = Path.Combine(_root, "etat.xlsx");
        File.WriteAllText(file, "x");
        var spooler = Directory.CreateDirectory(Path.Combine(_root, "spooler")).FullName;
        reports.CopyToSpooler(file, spooler);
        reports.CopyToSpooler(file, spooler);
        // The first copy keeps the file name. A later copy with the same name gets the "copie(n)"
        // suffix.
        Assert.Equal(new[] { "etat copie(2).xlsx", "etat.xlsx" }, Directory.GetFiles(spooler).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void ShellUri_HandsTheFileToTheDesktopOpener()
    {
        var bin = Directory.CreateDirectory(Path.Combine(_root, "bin")).FullName;
        var opened = Path.Combine(_root, "opened.txt");
        var opener = Path.Combine(bin, "xdg-open");
        // The script writes to a temporary file and then moves it, so the polling loop never reads
        // a partly written file.
        File.WriteAllText(opener, $"#!/bin/sh\necho \"$1\" > '{opened}.tmp' && mv '{opened}.tmp' '{opened}'\n");
        // SetUnixFileMode is not supported on Windows, so this test needs a Unix system.
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var file = Path.Combine(_root, "etat.xlsx");
        File.WriteAllText(file, "x");
        var path = Environment.GetEnvironmentVariable("PATH");
        // Putting bin first in PATH makes the fake xdg-open win over any real one.
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
        try
        {
            _services.GetRequiredService<IReportRepository>().ShellUri(file);
            var watch = Stopwatch.StartNew();
            while (!File.Exists(opened) && watch.Elapsed < TimeSpan.FromSeconds(10)) Thread.Sleep(50);
            Assert.Equal(file, File.ReadAllText(opened).Trim());
        }
        finally
        {
            // PATH is process-wide and must be restored even if an assertion fails.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void Errors_UnconfiguredRegistryAndListBeforeLogin()
    {
        var reports = _services.GetRequiredService<IReportRepository>();
        // Listing reports before any login fails.
        var ex = Assert.Throws<ApplicationException>(() => reports.GetList());
        Assert.Equal("Impossible d'ouvrir \"Liste des modèles d'états\".", ex.Message);

        // The variable is read again when the new provider resolves the context. An empty registry
        // root means no configuration is found.
        Environment.SetEnvironmentVariable("REGISTRY_ROOT", Directory.CreateDirectory(Path.Combine(_root, "vide")).FullName);
        using var services = new ServiceCollection().UseDFReports().BuildServiceProvider();
        var notConfigured = Assert.Throws<EntryPointNotFoundException>(() => services.GetRequiredService<IDfrContext>());
        Assert.Equal("Le logiciel n'est pas configuré.", notConfigured.Message);
    }
}
