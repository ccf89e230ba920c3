// Stand-in for Excel's interop types, used where Office cannot be had: only what
// MainWindow.GetExcelData calls, with the workbook read by ClosedXML.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string fileName)
        {
            return new Workbook(new XLWorkbook(fileName));
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook book;

        public Workbook(XLWorkbook book)
        {
            this.book = book;
            Sheets = new Sheets(book);
        }

        public Sheets Sheets { get; }

        public void Close()
        {
            book.Dispose();
        }
    }

    public class Sheets
    {
        private readonly XLWorkbook book;

        public Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        // 1-based, as in Excel.
        public object this[int index] => new Worksheet(book.Worksheet(index));
    }

    public class Worksheet
    {
        public Worksheet(IXLWorksheet sheet)
        {
            Cells = new Range(sheet.AsRange());
        }

        public Range Cells { get; }
    }

    public class Range
    {
        private readonly IXLRange range;

        public Range(IXLRange range)
        {
            this.range = range;
        }

        // 1-based row and column, as in Excel.
        public Range this[int row, int column] => new Range(range.Cell(row, column).AsRange());

        // The text as the sheet shows it, so dates and numbers keep their format; "" when empty.
        public string Text => range.FirstCell().GetFormattedString();
    }
}
