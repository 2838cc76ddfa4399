// Stand-in for Excel automation (Microsoft.Office.Interop.Excel): no registry serves it, and Excel
// and COM are not on these machines. Only the members that DoInvoice calls are here. Cells are read
// and written through NPOI, PDFs are made by LibreOffice, and the printer (a device) is a plain
// stand-in that writes the printed cells to standard output.
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF = 0 }

    public enum XlFixedFormatQuality { xlQualityStandard = 0 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        // Nothing runs behind this stand-in, so there is nothing to quit.
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename)
        {
            using (var fs = File.OpenRead(Filename))
                return new Workbook(Filename, WorkbookFactory.Create(fs));
        }
    }

    public class Workbook
    {
        private readonly string _path;
        private readonly IWorkbook _book;

        internal Workbook(string path, IWorkbook book)
        {
            _path = path;
            _book = book;
            Sheets = new Sheets(book);
        }

        public Sheets Sheets { get; }

        public void Save()
        {
            using (var fs = File.Create(_path))
                _book.Write(fs);
        }

        // The file was read whole by Open, so nothing is held open.
        public void Close() { }
    }

    public class Sheets
    {
        private readonly IWorkbook _book;

        internal Sheets(IWorkbook book) { _book = book; }

        // Excel counts sheets from 1.
        public Worksheet this[int Index] => new Worksheet(_book.GetSheetAt(Index - 1));
    }

    public class Worksheet
    {
        private readonly ISheet _sheet;

        internal Worksheet(ISheet sheet) { _sheet = sheet; }

        public Range Cells => new Range(_sheet, 0, 0, 0, 0);

        /// <summary>
        /// Range["A1", "K109"]: the indexer is on the returned range, which starts at A1.
        /// </summary>
        public Range Range => Cells;

        /// <summary>
        /// The printer: writes each filled cell as ADDRESS, a tab and its value.
        /// </summary>
        public void PrintOutEx()
        {
            foreach (IRow row in _sheet)
                foreach (var cell in row.Cells)
                {
                    var value = Range.ValueOf(cell);
                    if (value != null)
                        Console.WriteLine(new CellReference(cell.RowIndex, cell.ColumnIndex).FormatAsString() + "\t" + value);
                }
        }

        /// <summary>
        /// Saves the workbook as it stands to a temporary file and has LibreOffice convert it to
        /// the PDF named Filename.
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, string Filename, XlFixedFormatQuality Quality,
            bool IncludeDocProperties, bool IgnorePrintAreas, bool OpenAfterPublish)
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                var xlsx = Path.Combine(dir, "sheet.xlsx");
                using (var fs = File.Create(xlsx))
                    _sheet.Workbook.Write(fs);
                var psi = new ProcessStartInfo("soffice", "--headless --convert-to pdf --outdir \"" + dir + "\" \"" + xlsx + "\"") { UseShellExecute = false };
                using (var p = Process.Start(psi))
                    p.WaitForExit();
                File.Delete(Filename);
                File.Move(Path.ChangeExtension(xlsx, "pdf"), Filename);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    public class Range
    {
        private readonly ISheet _sheet;
        private readonly int _row, _column, _rows, _columns;

        internal Range(ISheet sheet, int row, int column, int rows, int columns)
        {
            _sheet = sheet;
            _row = row;
            _column = column;
            _rows = rows;
            _columns = columns;
        }

        /// <summary>
        /// Sets the cell at 1-based RowIndex and ColumnIndex from the range's first cell. An empty
        /// string empties the cell, as in Excel.
        /// </summary>
        public object this[int RowIndex, int ColumnIndex]
        {
            set
            {
                var row = _sheet.GetRow(_row + RowIndex - 1) ?? _sheet.CreateRow(_row + RowIndex - 1);
                var cell = row.GetCell(_column + ColumnIndex - 1) ?? row.CreateCell(_column + ColumnIndex - 1);
                var text = Convert.ToString(value);
                if (text.Length == 0)
                    cell.SetCellType(CellType.Blank);
                else
                    cell.SetCellValue(text);
            }
        }

        public Range this[string Cell1, string Cell2]
        {
            get
            {
                var first = new CellReference(Cell1);
                var last = new CellReference(Cell2);
                return new Range(_sheet, _row + first.Row, _column + first.Col, last.Row - first.Row + 1, last.Col - first.Col + 1);
            }
        }

        /// <summary>
        /// The values of the range as Excel gives them: a 1-based object[,].
        /// </summary>
        public object Value
        {
            get
            {
                var values = (object[,])System.Array.CreateInstance(typeof(object), new[] { _rows, _columns }, new[] { 1, 1 });
                for (var r = 0; r < _rows; r++)
                    for (var c = 0; c < _columns; c++)
                        values[r + 1, c + 1] = ValueOf(_sheet.GetRow(_row + r)?.GetCell(_column + c));
                return values;
            }
        }

        /// <summary>
        /// Numbers as double, dates as DateTime, text, booleans, and null for an empty cell.
        /// </summary>
        internal static object ValueOf(ICell cell)
        {
            if (cell == null) return null;
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }
    }
}

/// <summary>
/// The stand-in's objects are plain objects, which Marshal.ReleaseComObject refuses. Declared in the
/// global namespace, this class is found before the System.Runtime.InteropServices import.
/// </summary>
public static class Marshal
{
    public static int ReleaseComObject(object o) => 0;
}
