using System.Globalization;
using SOLRELIO.DFReportsCore.DAL;
using SOLRELIO.DFReportsCore.Entities;

namespace SOLRELIO.DFReportsCore.Tests;

/// <summary>
/// Each test writes its definition files into a fresh temporary directory of its own, so GetList
/// sees only the files that test wrote.
/// </summary>
public sealed class ReportDefTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("dfr-defs").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private string Write(string name, string xml)
    {
        var file = Path.Combine(_dir, name + ".xml");
        File.WriteAllText(file, xml);
        return file;
    }

    /// <summary>
    /// Name and Title both get the title; passing "" as sql leaves out the SqlCommand element.
    /// </summary>
    private string Def(string title, string parameters, string sql = "<SqlCommand>SELECT 1</SqlCommand>") =>
        $"<ReportDef><Name>{title}</Name><Title>{title}</Title><Parameters>{parameters}</Parameters>{sql}</ReportDef>";

    [Fact]
    public void GetReportDef_ReadsEachParameterType()
    {
        // Type names are matched without case ("String", "datetime"), and initial values are read
        // with the invariant culture and group separators: "1,234.5" gives 1234.5.
        var file = Write("types", Def("Types", """
            <Client Label="Client" Type="String" InitialValue="Dupont" Description="Nom" />
            <Debut Label="Du" Type="datetime" Format="dd/MM/yyyy" InitialValue="2026-2-31" />
            <Nombre Label="Nombre" Type="int" Format="D5" InitialValue="42" />
            <Taux Label="Taux" Type="number" Format="0.00" InitialValue="1,234.5" />
            <Actif Label="Actif" Type="bool" InitialValue="1" />
            <Statut Label="Statut" Type="options" InitialValue="1">
              <Options><Option Label="Non payé" Value="0" /><Option Label="Payé" Value="1" /></Options>
            </Statut>
            """));

        var def = ReportDefDao.GetReportDef(file);

        // Id holds the file path, so only its file name is compared.
        Assert.Equal(("types", "Types", "SELECT 1"), (Path.GetFileNameWithoutExtension(def.Id), def.Title, def.SqlCommand));
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, def.Parameters.Select(p => p.Index));
        var client = Assert.IsType<ReportParamString>(def.Parameters[0]);
        Assert.Equal(("Client", "Client", "Nom", "Dupont"), (client.Name, client.Label, client.Description, client.Value));
        var debut = Assert.IsType<ReportParamDate>(def.Parameters[1]);
        // An impossible day is clamped to the last day of the month: day 31 of February gives the
        // 28th.
        Assert.Equal(new DateTime(2026, 2, 28), debut.Value);
        Assert.Equal("dd/MM/yyyy", debut.Format);
        Assert.Equal(42L, Assert.IsType<ReportParamInt>(def.Parameters[2]).Value);
        Assert.Equal(1234.5, Assert.IsType<ReportParamNumber>(def.Parameters[3]).Value);
        Assert.True(Assert.IsType<ReportParamBoolean>(def.Parameters[4]).Value);
        var statut = Assert.IsType<ReportParamOptions>(def.Parameters[5]);
        Assert.Equal(new[] { false, true }, statut.Options.Select(o => o.IsChecked));
        Assert.Equal(1, statut.Value);
        // Each option keeps a reference to the parameter that owns it.
        Assert.Same(statut, statut.Options[0].Param);
    }

    /// <summary>
    /// y, m and d stand for today's year, month and day; an l prefix takes one less and an n prefix
    /// one more.
    /// </summary>
    public static TheoryData<string, int, int, int> DateModifiers => new()
    {
        { "y-m-d", 0, 0, 0 }, { "ly-lm-ld", -1, -1, -1 }, { "ny-nm-nd", 1, 1, 1 },
    };

    [Theory]
    [MemberData(nameof(DateModifiers))]
    public void GetReportDef_AppliesDateModifiersToToday(string initialValue, int years, int months, int days)
    {
        var file = Write("date", Def("Date", $"""<Jour Type="datetime" InitialValue="{initialValue}" />"""));
        var today = DateTime.Today;
        // Le mois voisin de janvier ou de décembre est dans l'année voisine, le jour voisin du
        // premier ou du dernier jour dans le mois voisin.
        var month = new DateTime(today.Year + years, today.Month, 1).AddMonths(months);
        // A day before the first becomes day 0, which AddDays turns into the last day of the
        // previous month, and one past the last day spills into the next month. Any other day is
        // clamped to the target month, so on 31 March "ly-lm-ld" expects the 28th of February when
        // that year is not a leap year.
        var day = Math.Min(today.Day + days, DateTime.DaysInMonth(month.Year, month.Month) + Math.Max(days, 0));
        var value = ReportDefDao.GetReportDef(file).Parameters[0].Value;
        Assert.Equal(month.AddDays(day - 1), value);
    }

    [Theory]
    [InlineData("""<P Type="decimal" />""", "Le type du paramètre est incorrect.")]
    [InlineData("""<P Type="string" Format="N2" />""", "Le format 'string' n'est pas autorisé.")]
    [InlineData("""<P Type="bool" Format="N2" />""", "Le format 'bool' n'est pas autorisé.")]
    [InlineData("""<P Type="options" Format="N2" InitialValue="0"><Options /></P>""", "Le format 'options' n'est pas autorisé.")]
    [InlineData("""<P Type="int"><Options /></P>""", "La valeur spécifié «int» n'est pas autorisée. La valeur doit être 'Oui' ou 'Non' (ordre libre).")]
    [InlineData("""<P Type="options" InitialValue="0" />""", "Impossible de récupérer la valeur initiale du paramètre 'P'.")]
    [InlineData("""<P Type="datetime" InitialValue="2026-01" />""", "Impossible de récupérer la valeur initiale du paramètre 'P'.")]
    [InlineData("""<P Type="bool" InitialValue="oui" />""", "Impossible de récupérer la valeur initiale du paramètre 'P'.")]
    public void GetReportDef_RejectsBadParameters(string parameter, string message)
    {
        var file = Write("bad", Def("Bad", parameter));
        var ex = Assert.Throws<ApplicationException>(() => ReportDefDao.GetReportDef(file));
        // The outer message only names the file; the cause is in the inner exception.
        Assert.Equal($"Impossible d'ouvrir le fichier \"{file}\".", ex.Message);
        Assert.Equal(message, ex.InnerException!.Message);
    }

    [Fact]
    public void GetReportDef_RejectsMissingElements()
    {
        var noSql = Write("nosql", Def("NoSql", "", ""));
        Assert.Equal("L'élément 'SqlCommand' est manquant.", Assert.Throws<ApplicationException>(() => ReportDefDao.GetReportDef(noSql)).InnerException!.Message);
        var noParams = Write("noparams", "<ReportDef><Name>N</Name><Title>T</Title><SqlCommand>SELECT 1</SqlCommand></ReportDef>");
        Assert.IsType<NullReferenceException>(Assert.Throws<ApplicationException>(() => ReportDefDao.GetReportDef(noParams)).InnerException);
        var badRoot = Write("badroot", "<Report><Name>N</Name></Report>");
        Assert.Equal("L'élément 'ReportDef' est manquant.", Assert.Throws<ApplicationException>(() => ReportDefDao.GetReportDef(badRoot)).InnerException!.Message);
    }

    [Fact]
    public void GetList_SortsByTitleAndListsBrokenFiles()
    {
        Write("b", Def("Zèbre", ""));
        Write("a", Def("Abeille", ""));
        // This file has no Title, so it is listed as broken rather than skipped.
        Write("c", "<ReportDef><Name>SansTitre</Name><Parameters /></ReportDef>");

        var list = ReportDefDao.GetList(_dir);

        // The broken file is titled by its file name. Lowercase "c" sorting between the two shows
        // the comparison is not ordinal, which would put it last.
        Assert.Equal(new[] { "Abeille", "c", "Zèbre" }, list.Select(r => r.Title));
        Assert.Equal(new[] { true, false, true }, list.Select(r => r.IsValid));
        Assert.Contains("L'élément 'Title' est manquant.", list[1].Description);
        // A missing directory gives an empty list instead of an exception.
        Assert.Empty(ReportDefDao.GetList(Path.Combine(_dir, "absent")));
    }

    [Fact]
    public void ParameterValues_FormatPerType()
    {
        // Culture is per thread and shared with the other tests, so both values are saved and
        // restored in finally.
        var (culture, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        CultureInfo.CurrentCulture = new CultureInfo("fr-BE");
        try
        {
            var options = new ReportParamOptions(0, "Statut", "Statut", "0", "",
                [new ReportParamOptionsItem("Non payé", "0", true), new ReportParamOptionsItem("Payé", "1", false)]);
            // Setting Value moves the check mark to the option holding that value.
            options.Value = 1;
            Assert.Equal(new[] { false, true }, options.Options.Select(o => o.IsChecked));
            Assert.Equal("Statut : Payé", options.ToNameValueString());
            Assert.Equal("1", options.ToStringInvariant());

            var date = new ReportParamDate(1, "Du", "Du", "dd/MM/yyyy", "2026-3-4", "");
            // The display text follows Format and the current culture, while the invariant text
            // uses month/day/year order with the time.
            Assert.Equal(("Du : 04/03/2026", "03/04/2026 00:00:00"), (date.ToNameValueString(), date.ToStringInvariant()));
            var number = new ReportParamNumber(2, "Taux", "Taux", "0.00", "1.5", "");
            Assert.Equal(("Taux : 1,50", "1.5"), (number.ToNameValueString(), number.ToStringInvariant()));
            var integer = new ReportParamInt(3, "Nb", "", "D5", "42", "");
            // With an empty label the display text is the formatted value alone.
            Assert.Equal(("00042", "42"), (integer.ToNameValueString(), integer.ToStringInvariant()));
            var boolean = new ReportParamBoolean(4, "Actif", "Actif", "true", "");
            Assert.Equal(("Actif : Oui", "True"), (boolean.ToNameValueString(), boolean.ToStringInvariant()));
            var text = new ReportParamString(5, "Client", "Client", "", "");
            // With an empty value the display text is the label alone, without " : ".
            Assert.Equal("Client", text.ToNameValueString());

            var badFormat = new ReportParamInt(6, "Nb", "Nb", "Z", "1", "");
            // An invalid format is only detected when formatting, and the error names the
            // parameter.
            Assert.Equal("Impossible de formater la valeur du paramètre 'Nb'.", Assert.Throws<FormatException>(() => badFormat.ToString()).Message);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
        }
    }
}
