using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SOLRELIO.DFReportsCore.Extenders;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace SOLRELIO.DFReportsCore.Tests;

/// <summary>
/// Each test writes its workbooks into its own temporary directory, removed on Dispose.
/// </summary>
public sealed class XlsWriterTests : IDisposable
{
    // Un PNG de 1 x 1 pixel, puis le début d'un JPEG.
    internal static readonly byte[] Png = Convert.FromHexString(
        "89504E470D0A1A0A0000000D4948445200000001000000010806000000" +
        "1F15C4890000000D49444154789C6360000002000154A24F5D0000000049454E44AE426082");
    internal static readonly byte[] Jpeg = Convert.FromHexString("FFD8FFE000104A46494600010100000100010000FFD9");

    private readonly string _dir = Directory.CreateTempSubdirectory("dfr-xls").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void Writer_WritesCellsLayoutAndImage()
    {
        var file = Path.Combine(_dir, "classeur.xlsx");
        // The writer is disposed before the file is reopened for reading below.
        using (var writer = new XlsWriter(file))
        {
            writer.AddColumn(12);
            writer.AddColumn(20);
            writer.Orientation = XlsOrientation.Landscape;
            // Setting FitToWidth also turns on FitToPage in the sheet properties, as asserted
            // further down.
            writer.FitToWidth = 1;
            writer.WriteText("Titre", XlsStyles.GroupTitleText);
            // WriteDateNormal stores the date as text, not as a date serial.
            writer.WriteDateNormal(new DateTime(2026, 3, 4), XlsStyles.Normal);
            writer.NewLine();
            writer.WriteNumber(12.5m, XlsStyles.NormalNumber);
            // DBNull gives a cell with no value that still takes its column.
            writer.WriteNumber(DBNull.Value, XlsStyles.NormalInt);
            // A real date is stored as its OLE Automation serial, 46085 here, and displayed
            // through the NormalDate style.
            writer.WriteDate(new DateTime(2026, 3, 4), XlsStyles.NormalDate);
            // The empty cell shifts the formula to the fifth column, whose cell reads as "" since
            // no cached value is stored.
            writer.WriteEmpty();
            writer.WriteFormula("SUM(A2:A2)");
            writer.NewLine();
            writer.WriteImage(Png);
            // The drawing ends up with a single image part, of PNG type, and a single anchor.
            writer.WriteImage(Jpeg);
            writer.Save();
        }

        using var doc = SpreadsheetDocument.Open(file, false);
        var sheetPart = doc.WorkbookPart!.WorksheetParts.Single();
        var worksheet = sheetPart.Worksheet!;
        // With no sheet name given, the sheet is named "Feuil1".
        Assert.Equal("Feuil1", doc.WorkbookPart.Workbook!.Descendants<Sheet>().Single().Name!.Value);
        Assert.Equal(new[] { 12.0, 20.0 }, worksheet.Descendants<Column>().Select(c => c.Width!.Value));
        Assert.Equal(OrientationValues.Landscape, worksheet.GetFirstChild<PageSetup>()!.Orientation!.Value);
        Assert.Equal(1U, worksheet.GetFirstChild<PageSetup>()!.FitToWidth!.Value);
        Assert.True(worksheet.SheetProperties!.PageSetupProperties!.FitToPage!.Value);

        var rows = worksheet.Descendants<Row>().Select(r => r.Elements<Cell>().ToList()).ToList();
        // The row opened by the last NewLine counts as the third row.
        Assert.Equal(3, rows.Count);
        Assert.Equal(("Titre", (uint)XlsStyles.GroupTitleText), (rows[0][0].CellValue!.Text, rows[0][0].StyleIndex!.Value));
        // Une date en texte est une cellule de type chaîne, sinon le classeur est refusé.
        Assert.Equal(("03/04/2026 00:00:00", CellValues.String), (rows[0][1].CellValue!.Text, rows[0][1].DataType?.Value));
        Assert.Equal(new[] { "12.5", "", "46085", "", "" }, rows[1].Select(c => c.CellValue?.Text ?? ""));
        Assert.Equal(new DateTime(2026, 3, 4), DateTime.FromOADate(double.Parse(rows[1][2].CellValue!.Text)));
        Assert.Equal((uint)XlsStyles.NormalDate, rows[1][2].StyleIndex!.Value);
        Assert.Equal("SUM(A2:A2)", rows[1][4].CellFormula!.Text);

        var drawing = sheetPart.DrawingsPart!;
        Assert.Equal("image/png", drawing.ImageParts.Single().ContentType);
        var anchor = drawing.WorksheetDrawing!.Elements<Xdr.TwoCellAnchor>().Single();
        // Drawing markers count from zero, so the image starts in row 3, column C, the row opened
        // by the last NewLine.
        Assert.Equal(("2", "2", "4", "4"), (anchor.FromMarker!.RowId!.Text, anchor.FromMarker.ColumnId!.Text, anchor.ToMarker!.RowId!.Text, anchor.ToMarker.ColumnId!.Text));
        Assert.NotNull(worksheet.GetFirstChild<Drawing>());
    }

    [Fact]
    public void Writers_EachGetTheirImage()
    {
        foreach (var (name, bytes, type) in new[] { ("png", Png, "image/png"), ("jpeg", Jpeg, "image/jpeg") })
        {
            var file = Path.Combine(_dir, name + ".xlsx");
            using (var writer = new XlsWriter(file, "Images"))
            {
                // An empty array adds no image part, as the Single below shows.
                writer.WriteImage([]);
                writer.WriteImage(bytes);
                writer.Save();
            }
            using var doc = SpreadsheetDocument.Open(file, false);
            Assert.Equal(type, doc.WorkbookPart!.WorksheetParts.Single().DrawingsPart!.ImageParts.Single().ContentType);
        }
    }

    [Fact]
    public void Extenders_ParseAndFormatInvariant()
    {
        // Leading spaces and case are ignored, and an empty text gives false; French words are
        // rejected.
        Assert.True(BoolExtender.ParseInvariant(" TRUE"));
        Assert.False(BoolExtender.ParseInvariant(""));
        // Format gives the display word, FormatInvariant a digit.
        Assert.Equal(("Oui", "0"), (true.Format(), false.FormatInvariant()));
        Assert.Equal("Le texte spécifé «oui» n'est pas formaté en booléen.", Assert.Throws<FormatException>(() => BoolExtender.ParseInvariant("oui")).Message);

        Assert.Equal(new DateTime(2026, 3, 4), DateExtender.ParseInvariant("2026-03-04"));
        // An empty text gives DateTime.MinValue rather than an error.
        Assert.Equal(DateTime.MinValue, DateExtender.ParseInvariant(""));
        Assert.Equal("2026-03-04", new DateTime(2026, 3, 4).FormatInvariant());
        Assert.Equal("Le texte spécifé «demain» n'est pas formaté en date.", Assert.Throws<FormatException>(() => DateExtender.ParseInvariant("demain")).Message);
        // Format errors are rethrown with a message naming the format.
        Assert.Equal("Le format de date '%' est incorrect.", Assert.Throws<FormatException>(() => DateTime.Today.Format("%")).Message);

        // Group separators are accepted, exponents are not.
        Assert.Equal(-1234.5, DoubleExtender.ParseInvariant("-1,234.5"));
        Assert.Equal("0.25", 0.25.FormatInvariant());
        Assert.Equal("Le texte spécifé «1e3» n'est pas formaté en nombre.", Assert.Throws<FormatException>(() => DoubleExtender.ParseInvariant("1e3")).Message);
        Assert.Equal("Le format numérique 'Q' est incorrect.", Assert.Throws<FormatException>(() => 1.5.Format("Q")).Message);

        // Spaces and group separators are allowed, a decimal point is not.
        Assert.Equal(1200, IntExtender.ParseInvariant(" 1,200 "));
        Assert.Equal("7", 7.FormatInvariant());
        Assert.Throws<FormatException>(() => IntExtender.ParseInvariant("1.5"));
        Assert.Throws<FormatException>(() => 7.Format("Q"));

        // Values beyond the int range go through LongExtender.
        Assert.Equal(-5_000_000_000L, LongExtender.ParseInvariant("-5,000,000,000"));
        Assert.Equal("5000000000", 5_000_000_000L.FormatInvariant());
        Assert.Throws<FormatException>(() => LongExtender.ParseInvariant("x"));
        Assert.Throws<FormatException>(() => 5L.Format("Q"));
    }
}
