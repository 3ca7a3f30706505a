// Replacement for ExcelLibrary's DataSetHelper: only CreateWorkbook, done with NPOI HSSF.
using System.Data;
using System.IO;
using ExcelLibrary.Office.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace ExcelLibrary
{
    public static class DataSetHelper
    {
        // One sheet per table, named after it: row 0 holds the column names, the data follows.
        public static void CreateWorkbook(string path, DataSet ds)
        {
            IWorkbook book = new HSSFWorkbook();
            foreach (DataTable table in ds.Tables)
            {
                ISheet sheet = book.CreateSheet(WorkbookUtil.CreateSafeSheetName(table.TableName));
                IRow header = sheet.CreateRow(0);
                for (int col = 0; col < table.Columns.Count; col++)
                {
                    header.CreateCell(col).SetCellValue(table.Columns[col].ColumnName);
                }
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    IRow row = sheet.CreateRow(i + 1);
                    for (int col = 0; col < table.Columns.Count; col++)
                    {
                        CellValues.Write(row.CreateCell(col), table.Rows[i][col]);
                    }
                }
            }
            File.WriteAllBytes(path, CellValues.ToBytes(book));
        }
    }
}
