/*
 * Two enums for spreadsheet output: page orientation, and named cell styles grouped as normal,
 * table cell, header, footer and group title, several with text, integer, number or date variants.
 */
namespace SOLRELIO.DFReportsCore
{
    public enum XlsOrientation
    {
        Portrait,
        Landscape
    }

    public enum XlsStyles
    {
        Normal,
        NormalInt,
        NormalNumber,
        NormalDate,
        TableCellText,
        TableCellInt,
        TableCellNumber,
        TableCellDate,
        TableCellCenteredText,
        TableCellRedNumber,
        TableCellGreenNumber,
        HeaderText,
        HeaderInt,
        HeaderNumber,
        HeaderDate,
        FooterText,
        FooterInt,
        FooterNumber,
        FooterDate,
        GroupTitleText
    }
}
