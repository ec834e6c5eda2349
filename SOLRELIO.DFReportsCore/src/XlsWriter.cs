/*
 * Builds a single-sheet spreadsheet file at a given path, one cell after another, through the Open
 * XML SDK. The constructor creates the package, a fixed stylesheet and one worksheet holding empty
 * column, sheet-data and page-setup elements. Callers then define column widths, write typed cells
 * into an in-memory current row, and call NewLine to push that row into the sheet data and start
 * another. No row index or cell reference is ever set, so each cell's position comes only from the
 * order in which cells and rows are appended. Save pushes the last pending row, and disposing the
 * writer disposes the package.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;

namespace SOLRELIO.DFReportsCore
{
    /// <summary>
    /// Holds one open package and one worksheet for its whole lifetime; the row being filled is
    /// kept outside the sheet until NewLine or Save appends it.
    /// </summary>
    public class XlsWriter : IDisposable
    {
        private readonly SpreadsheetDocument _doc;
        private readonly WorksheetPart _worksheetPart;
        /// <summary>
        /// One-based number of the next column AddColumn will define; each call uses it as both Min
        /// and Max, then advances it.
        /// </summary>
        private uint _colIndex = 1;
        /// <summary>
        /// Zero-based index of the current row when the first row is started by a write call.
        /// Example: WriteText creates row 0, NewLine appends it and moves to 1, and a following
        /// WriteImage then passes 1 and 3 to the image helper.
        /// </summary>
        private int _curRowIndex;
        /// <summary>
        /// Row being filled but not yet attached to the sheet data; null until the first write or
        /// NewLine.
        /// </summary>
        private Row? _curRow;
        private XlsOrientation _orientation;
        private uint _fitToWidth;

        public XlsWriter(string path) : this(path, "Feuil1")
        { }

        public XlsWriter(string path, string workSheetName)
        {
            // The package must exist first, because AddNewWorksheet reads its workbook part and
            // the Sheets element that CreateDocument added.
            _doc = CreateDocument(path);
            _worksheetPart = AddNewWorksheet(workSheetName);
            _curRow = null;
            _curRowIndex = 0;
        }

        /// <summary>
        /// Looked up on each access rather than cached; these resolve because AddNewWorksheet
        /// creates the Columns, SheetData and PageSetup elements together.
        /// </summary>
        private PageSetup? PageSetup => _worksheetPart?.Worksheet.GetFirstChild<PageSetup>();
        private SheetData? CurSheetData => _worksheetPart?.Worksheet.GetFirstChild<SheetData>();
        private Columns? Columns => _worksheetPart?.Worksheet.GetFirstChild<Columns>();

        public XlsOrientation Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                // Any value other than Portrait is written as landscape.
                PageSetup!.Orientation = _orientation == XlsOrientation.Portrait
                    ? OrientationValues.Portrait
                    : OrientationValues.Landscape;
            }
        }

        public uint FitToWidth
        {
            get => _fitToWidth;
            set
            {
                _fitToWidth = value;
                // Relies on the SheetProperties and PageSetupProperties created in
                // AddNewWorksheet; turning on fit-to-page is what makes the FitToWidth and
                // FitToHeight values take effect.
                _worksheetPart.Worksheet.SheetProperties!.PageSetupProperties!.FitToPage =
                    new DocumentFormat.OpenXml.BooleanValue(true);
                PageSetup!.FitToWidth = _fitToWidth;
                // Zero height leaves the number of pages tall unconstrained, so only the width is
                // fitted to the given page count.
                PageSetup!.FitToHeight = 0;
            }
        }

        /// <summary>
        /// Each call sets the width of the next column, left to right. Example: calls with 10 and
        /// then 25 give column 1 a width of 10 and column 2 a width of 25. Column definitions are
        /// separate from rows, so this can be called at any point before saving.
        /// </summary>
        public void AddColumn(double width)
        {
            Columns?.Append(new Column()
            {
                Min = _colIndex, Max = _colIndex, Width = width, CustomWidth = true
            });
            _colIndex++;
        }

        public void NewLine()
        {
            // Attaches the row filled so far. Nothing is attached when no row exists yet, so
            // calling NewLine first leaves no empty row behind and just starts the index at 1.
            EnsureAppendCurrentRow();

            _curRow = new Row();
            _curRowIndex++;
        }

        public void WriteEmpty()
        {
            EnsureCurrentRow();

            // A cell with no value or style still takes a column slot, so the cells written after
            // it keep their columns.
            var cell = new Cell();
            _curRow!.AppendChild(cell);
        }

        public void WriteText(string? text, XlsStyles style)
        {
            EnsureCurrentRow();

            // Stored as an inline string value rather than through a shared string table; null
            // becomes an empty string.
            var cell = new Cell()
            {
                DataType = CellValues.String,
                StyleIndex = (uint)style,
                CellValue = new CellValue(text ?? string.Empty)
            };
            _curRow!.AppendChild(cell);
        }

        public void WriteNumber(object? number, XlsStyles style)
        {
            // A database null is treated like null, so it produces a cell with an empty value
            // instead of failing in the conversion below.
            if (number == DBNull.Value)
                number = null;

            var num = string.Empty;
            if (number != null)
                num = ((double)Convert.ChangeType(number, typeof(double))).ToString(CultureInfo.InvariantCulture);

            EnsureCurrentRow();

            // No data type is set, so the value is read as a number; the chosen style decides how
            // it is displayed, for example the #,##0.00 format or a date format.
            var cell = new Cell()
            {
                StyleIndex = (uint)style,
                CellValue = new CellValue(num)
            };
            _curRow!.AppendChild(cell);
        }

        public void WriteDate(DateTime? dateTime, XlsStyles style)
        {
            var num = string.Empty;
            if (dateTime != null)
                num = dateTime.Value.ToOADate().ToString(CultureInfo.InvariantCulture);

            EnsureCurrentRow();

            var cell = new Cell()
            {
                StyleIndex = (uint)style,
                CellValue = new CellValue(num)
            };
            _curRow!.AppendChild(cell);
        }

        public void WriteDateNormal(DateTime? dateTime, XlsStyles style)
        {
            var num = string.Empty;
            // Unlike WriteDate, the value is stored as text in the invariant culture's general
            // pattern of month/day/year followed by hours:minutes:seconds. Spreadsheet date
            // formatting therefore does not apply to it.
            if (dateTime != null)
                num = dateTime.Value.ToString(CultureInfo.InvariantCulture);

            EnsureCurrentRow();

            var cell = new Cell()
            {
                DataType = CellValues.String,
                StyleIndex = (uint)style,
                CellValue = new CellValue(num)
            };
            _curRow!.AppendChild(cell);
        }

        /// <summary>
        /// Together with the checks below, this lets an image be inserted at most once per
        /// writer. Null or empty bytes insert nothing and leave a later call free to insert.
        /// </summary>
        private bool _isDone;

        public void WriteImage(byte[]? imageBytes)
        {
            // A current row is created even when no image ends up being inserted.
            EnsureCurrentRow();
            if (_worksheetPart != null && !_isDone)
                if (imageBytes != null && imageBytes.Length != 0)
                {
                    using (var fs = new MemoryStream(imageBytes))
                    {
                        // The stream is disposed as soon as this call returns, so the helper has
                        // to read the bytes before then. The current row index is passed with that
                        // index plus two, together with the fixed values 2 and 4.
                        ExcelTools.InsertImage(_worksheetPart, _curRowIndex, 2, _curRowIndex + 2, 4, fs);
                        _isDone = true;
                    }
                }
        }

        public void WriteFormula(string formula)
        {
            EnsureCurrentRow();

            // No style is set and no cached result is written, only the formula text.
            var cell = new Cell()
            {
                DataType = CellValues.Number,
                CellFormula = new CellFormula(formula),
            };
            _curRow!.AppendChild(cell);
        }

        /// <summary>
        /// Must be the last write and must run only once. The pending row stays current after it is
        /// appended, and the SDK rejects a second append of an element that already has a parent,
        /// so a later NewLine or Save would throw.
        /// </summary>
        public void Save()
        {
            EnsureAppendCurrentRow();
        }

        private static SpreadsheetDocument CreateDocument(string path)
        {
            // Creates or overwrites the file at the path. The package stays open until the writer
            // is disposed.
            var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook);

            var workbookPart = document.AddWorkbookPart();
            var workbook = new Workbook();
            workbookPart.Workbook = workbook;
            WorkbookStylesPart wsp = workbookPart.AddNewPart<WorkbookStylesPart>();
            // The stylesheet has to be in place before any cell is written, because every
            // StyleIndex passed in refers to its cell formats by position.
            wsp.Stylesheet = CreateStyles();

            // Add a WorkbookStylesPart to the new workbook

            var sheets = new Sheets();
            // AddNewWorksheet requires this Sheets element and throws if it is missing.
            workbook.AppendChild(sheets);
            return document;
        }

        /// <summary>
        /// Builds every style the writer can reference. Each XlsStyles value is cast straight to a
        /// position in the twenty cell formats appended below, so it must fall between 0 and 19,
        /// and their order must not change.
        /// </summary>
        private static Stylesheet CreateStyles()
        {
            var stylesheet = new Stylesheet();

            // Font
            var fonts = new Fonts
            {
                Count = 0U
            };
            // Font positions are referenced by the cell formats: 0 is plain, 1 is bold, 2 is bold
            // at size 14, and 3 and 4 are bold with two different explicit RGB colours.
            AddFont(fonts);
            AddFont(fonts).Append(new Bold());

            // title status
            AddFont(fonts).Append(new Bold(), new FontSize { Val = 14.0 });

            //stat count
            AddFont(fonts).Append(new Bold(), new Color { Rgb = "ED1C24" });

            //stat ok
            AddFont(fonts).Append(new Bold(), new Color { Rgb = "009040" });

            stylesheet.Append(fonts);

            // Fill
            var fills = new Fills
            {
                Count = 3U
            };

            //normal cells
            var fill_None = new Fill(new PatternFill()
            {
                PatternType = PatternValues.None
            });
            // The first two fills, none and gray125, are the reserved entries spreadsheet
            // applications expect at positions 0 and 1. The shaded fill used by the header formats
            // therefore sits at position 2.
            fills.Append(fill_None);
            var fill_Gray = new Fill(new PatternFill()
            {
                PatternType = PatternValues.Gray125
            });
            fills.Append(fill_Gray);
            var fill_Shaded = new Fill(new PatternFill(
                new ForegroundColor()
                {
                    Theme=3,Tint=0.79998168889431442
                },new BackgroundColor()
                {
                    Indexed=64
                })
            {
                PatternType = PatternValues.Solid
            });

            fills.Append(fill_Shaded);

            stylesheet.Append(fills);

            // Border
            var borders = new Borders
            {
                Count = 1U
            };

            // normal cells
            var border_L_R_T_B = new Border();
            border_L_R_T_B.Append(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder());
            // Border 0 draws nothing; border 1, appended below, draws thin lines on all four
            // sides.
            borders.Append(border_L_R_T_B);

            var border_All = new Border();
            border_All.Append(new LeftBorder(new Color()
            {
                Indexed = 64U
            })
            {
                Style = BorderStyleValues.Thin
            });
            border_All.Append(new RightBorder(new Color()
            {
                Indexed = 64U
            })
            {
                Style = BorderStyleValues.Thin
            });
            border_All.Append(new TopBorder(new Color()
            {
                Indexed = 64U
            })
            {
                Style = BorderStyleValues.Thin
            });
            border_All.Append(new BottomBorder(new Color()
            {
                Indexed = 64U
            })
            {
                Style = BorderStyleValues.Thin
            });
            border_All.Append(new DiagonalBorder());
            borders.Append(border_All);

            stylesheet.Append(borders);

            // CellStyleFormat
            var csFormats = new CellStyleFormats
            {
                Count = 1U
            };
            var cellFormat = new CellFormat()
            {
                NumberFormatId = 0U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 0U,
            };
            csFormats.Append(cellFormat);

            stylesheet.Append(csFormats);

            // CellFormat
            var cFormats = new CellFormats
            {
                Count = 20U
            };
            // Formats 0 to 3 have no border and use number formats 0 (general), 0, 4 (#,##0.00)
            // and 14 (short date). Formats 4 to 7 repeat the same pattern with border 1.
            cFormats.Append(new CellFormat
            {
                NumberFormatId = 0U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 0U,
                FormatId = 0U
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 0U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 0U,
                FormatId = 0U,
                ApplyNumberFormat = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 4U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 0U,
                FormatId = 0U,
                ApplyNumberFormat = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 14U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 0U,
                FormatId = 0U,
                ApplyNumberFormat = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 0U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 0U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 4U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 14U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyBorder = true
            });
            // Format 8 is bordered and centred. Formats 9 and 10 are bordered #,##0.00 numbers in
            // coloured fonts 3 and 4.
            cFormats.Append(new CellFormat(new Alignment()
            {
                Horizontal = HorizontalAlignmentValues.Center
            })
            {
                NumberFormatId = 0U,
                FontId = 0U,
                FillId = 0U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 4U,
                FontId = 3U,
                FillId = 0U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 4U,
                FontId = 4U,
                FillId = 0U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyBorder = true
            });
            // Formats 11 to 14 are centred, bold, shaded and bordered. Formats 12, 13 and 14 use
            // number formats 0, 4 and 14.
            cFormats.Append(new CellFormat(new Alignment()
            {
                Horizontal = HorizontalAlignmentValues.Center
            })
            {
                NumberFormatId = 0U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat(new Alignment()
            {
                Horizontal = HorizontalAlignmentValues.Center
            })
            {
                NumberFormatId = 0U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true,
            });
            cFormats.Append(new CellFormat(new Alignment()
            {
                Horizontal = HorizontalAlignmentValues.Center
            })
            {
                NumberFormatId = 4U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat(new Alignment()
            {
                Horizontal = HorizontalAlignmentValues.Center
            })
            {
                NumberFormatId = 14U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true
            });
            // Formats 15 to 18 match 11 to 14 without the centring alignment. Format 19, the last
            // one, uses the size-14 bold font with no fill or border.
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 0U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 0U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true,
                ApplyAlignment = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 4U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true,
                ApplyAlignment = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 14U,
                FontId = 1U,
                FillId = 2U,
                BorderId = 1U,
                FormatId = 0U,
                ApplyNumberFormat = true,
                ApplyFont = true,
                ApplyFill = true,
                ApplyBorder = true,
                ApplyAlignment = true
            });
            cFormats.Append(new CellFormat()
            {
                NumberFormatId = 0U,
                FontId = 2U,
                FillId = 0U,
                BorderId = 0U,
                FormatId = 0U,
                ApplyFont = true,
                ApplyAlignment = true
            });
            stylesheet.Append(cFormats);

            // CellStyle
            var cellStyles = new CellStyles
            {
                Count = 1U
            };
            // The single cell style points to cell style format 0, which every cell format above
            // names as its FormatId.
            cellStyles.Append(new CellStyle
            {
                Name = "Normal",
                FormatId = 0U,
                BuiltinId = 0U
            });
            stylesheet.Append(cellStyles);

            // DifferentialFormat
            var differentialFormats = new DifferentialFormats
            {
                Count = 0U
            };
            stylesheet.Append(differentialFormats);

            // TableStyle
            var tableStyles = new TableStyles
            {
                Count = 0U,
                DefaultTableStyle = "TableStyleMedium9",
                DefaultPivotStyle = "PivotStyleLight16"
            };
            stylesheet.Append(tableStyles);
            return stylesheet;
        }

        /// <summary>
        /// Each font starts from the same size-11 Calibri theme base. Callers append extra
        /// properties, such as bold or a colour, to the returned element, and the Count is bumped
        /// to stay equal to the number of fonts.
        /// </summary>
        private static Font AddFont(Fonts myFonts)
        {
            var fn = new Font();
            fn.Append(new FontSize { Val = 11 });
            fn.Append(new Color { Theme = 1U });
            fn.Append(new FontName { Val = "Calibri" });
            fn.Append(new FontFamilyNumbering { Val = 2 });
            fn.Append(new FontScheme { Val = FontSchemeValues.Minor });
            myFonts.Count = myFonts.Count!.Value + 1U;
            myFonts.Append(fn);
            return fn;
        }

        private WorksheetPart? AddNewWorksheet(string name)
        {
            // Returns null only when the package has no workbook part, which CreateDocument always
            // adds.
            if (_doc?.WorkbookPart == null)
            {
                return null;
            }

            var worksheetPart = _doc.WorkbookPart.AddNewPart<WorksheetPart>();
            // The three children are created here, in the order the worksheet schema requires. The
            // Columns, CurSheetData, PageSetup, Orientation and FitToWidth members depend on
            // finding them.
            var worksheet = new Worksheet(new Columns(), new SheetData(), new PageSetup())
            {
                SheetProperties = new SheetProperties(new PageSetupProperties())
            };

            worksheet.Save(worksheetPart);

            // The relationship id links the Sheet entry in the workbook to this worksheet part.
            var relationshipId = _doc.WorkbookPart.GetIdOfPart(worksheetPart);

            // Add a new worksheet
            var sheets = this._doc.WorkbookPart.Workbook.GetFirstChild<Sheets>() ??
                         throw new NullReferenceException("sheets");

            uint sheetId = 1;
            if (sheets.Elements<Sheet>().Any())
            {
                // Takes one more than the highest existing sheet id so the new id is unique; with
                // no sheets yet it stays 1.
                sheetId = sheets.Elements<Sheet>().Max(s => s.SheetId?.Value ?? 0) + 1;
            }

            var sheet = new Sheet
            {
                Id = relationshipId,
                SheetId = sheetId,
                Name = name
            };
            sheets.Append(sheet);

            return worksheetPart;
        }

        /// <summary>
        /// Lets the write methods be called before any NewLine; the row created this way starts the
        /// index at 0.
        /// </summary>
        private void EnsureCurrentRow()
        {
            if (_curRow == null)
            {
                _curRow = new Row();
                _curRowIndex = 0;
            }
        }

        private void EnsureAppendCurrentRow()
        {
            if (_curRow != null)
            {
                // Adds the row after the rows already present, so rows appear in the order they
                // were finished.
                CurSheetData!.AppendChild(_curRow);
            }
        }

        #region IDisposable Support

        private bool _disposedValue; // Pour détecter les appels redondants

        /// <summary>
        /// Only the first call does anything. Disposing the package is what closes the file it was
        /// created on.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _doc?.Dispose();
                }

                _disposedValue = true;
            }
        }

        // Ce code est ajouté pour implémenter correctement le modèle supprimable.
        public void Dispose()
        {
            // Ne modifiez pas ce code. Placez le code de nettoyage dans Dispose(bool disposing) ci-dessus.
            Dispose(true);
            // Stops the finalizer for this object from running, since the package has already been
            // disposed.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
