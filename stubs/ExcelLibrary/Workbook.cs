// Replacement for ExcelLibrary (Workbook, Worksheet): only the members RALLAZO calls.
// The .xls work is done by NPOI HSSF; these classes only wrap the NPOI objects.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelLibrary.Office.Excel
{
    public class Workbook
    {
        private readonly IWorkbook book;

        private Workbook(IWorkbook book)
        {
            this.book = book;
            Worksheets = new List<Worksheet>();
            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                Worksheets.Add(new Worksheet(book.GetSheetAt(i)));
            }
        }

        public List<Worksheet> Worksheets { get; }

        // The whole file is read into memory first, so no handle stays open on path.
        public static Workbook Open(string path)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            {
                return new Workbook(new HSSFWorkbook(stream));
            }
        }

        // Written to memory first, so saving over the file that was opened is safe.
        public void Save(string path)
        {
            File.WriteAllBytes(path, CellValues.ToBytes(book));
        }
    }

    public class Worksheet
    {
        internal Worksheet(ISheet sheet)
        {
            Cells = new CellCollection(sheet);
        }

        public CellCollection Cells { get; }
    }
}
