/*
 * Moves tabular data between the first worksheet of .xls workbooks and DataTables or grids through
 * the ExcelLibrary workbook API. Readers treat the first used row as headers and every later row
 * as data, padding each data row out to the last used column; the cell editors open, change and
 * save the whole file on every call. Export splits a grid's rows into numbered sheets of a fixed
 * size plus a final sheet named else, and reports progress through the inherited button loader.
 */
using ExcelLibrary;
using ExcelLibrary.Office.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace RALLAZO
{
    public class ExcelManagement : ControlLoad
    {
        public ExcelManagement()
        {

        }
        public ExcelManagement(System.Windows.Forms.Button btn):base( btn)
        {

        }

        /// <summary>
        /// Returns the table only when the header check returns "true"; a failed check shows its
        /// message and yields null, and a cancelled dialog also yields null.
        /// </summary>
        public static DataTable GetDataTableFromExcel(System.Windows.Forms.OpenFileDialog ofDialog,
          string[] main_headers,
          KeyValue.DataTableHeaderCheckType check_type)
        {
            var dt = GetDataTableFromExcel(ofDialog);
            if (dt != null)
            {
                var check_message = KeyValue.CheckDataTableHeaders(dt, main_headers, check_type);
                if (check_message == "true")
                {                    
                    return dt;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(check_message);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Always opens the dialog, unlike LoadDGVFromExcel, which first reuses an existing file
        /// name.
        /// </summary>
        public static DataTable GetDataTableFromExcel(OpenFileDialog ofDialog)
        {
            ofDialog.Filter = "Only 97/2003 excel with one sheet|*.xls";
            if (ofDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || ofDialog.FileName == "") return null;

            string file_path = ofDialog.FileName;
            if (!File.Exists(file_path))
            {
                System.Windows.Forms.MessageBox.Show(file_path + " dose not exists");
                return null;
            }

            return GetDataTableFromExcel(file_path);
        }
        /// <summary>
        /// Searches the header row from the first to the last used column for an exact,
        /// case-sensitive match; when found, new_col_index is that column and the file is not
        /// saved. Otherwise the header is written one past the last used column, e.g. headers in
        /// columns 0 to 3 put the new one in column 4, and the workbook is saved.
        /// </summary>
        public static void AddExcelColumn(string file_full_path, string new_column,out int new_col_index)
        {

            Workbook workbook = Workbook.Open(file_full_path);
            Worksheet worksheet = workbook.Worksheets[0];
            CellCollection cells = worksheet.Cells;
            int file_index = cells.FirstRowIndex;
            new_col_index = cells.LastColIndex+1;
            for (int i = cells.FirstColIndex; i < new_col_index; i++)
            {
                var item = cells[file_index, i].Value;
                string str = item?.ToString();
                if (str == new_column)
                {
                    new_col_index = i;
                    return;
                }
            }
            Cell new_cell = new Cell(new_column);
            worksheet.Cells[file_index,new_col_index] = new_cell;
            workbook.Save(file_full_path);

        }
        /// <summary>
        /// Opens and saves the whole workbook for a single cell, so updating many cells this way
        /// rewrites the file once per cell. The indexes follow the same numbering as
        /// AddExcelColumn's new_col_index.
        /// </summary>
        public static void UpdateExcelCell(string file_full_path, int row_index,int col_index, object value)
        {

            Workbook workbook = Workbook.Open(file_full_path);
            Worksheet worksheet = workbook.Worksheets[0];
            CellCollection cells = worksheet.Cells;
            Cell new_cell = new Cell(value);
            cells.Rows[row_index].SetCell(col_index, new_cell);
           workbook.Save(file_full_path);

        }

        /// <summary>
        /// Reads one cell without saving; the returned value has whatever type the library stored
        /// for it.
        /// </summary>
        public static object GetExcelCell(string file_full_path, int row_index, int col_index)
        {

            Workbook workbook = Workbook.Open(file_full_path);
            Worksheet worksheet = workbook.Worksheets[0];
            CellCollection cells = worksheet.Cells;
           return cells.Rows[row_index].GetCell(col_index).Value;

        }

        /// <summary>
        /// Column names come from each header cell's StringValue, so two equal headers make
        /// Columns.Add throw a DuplicateNameException. Data cells are read from column 0 through
        /// LastColIndex, e.g. LastColIndex 3 gives four values per row, so the header row needs a
        /// cell in each of those columns or Rows.Add receives more values than there are columns.
        /// </summary>
        public static DataTable GetDataTableFromExcel(string file_full_path)
        {
            Workbook workbook = Workbook.Open(file_full_path);
            Worksheet worksheet = workbook.Worksheets[0];
            CellCollection cells = worksheet.Cells;

            DataTable dt = new DataTable();
            int max = cells.LastColIndex;
            foreach (var item in cells.GetRow(cells.FirstRowIndex))
            {
                dt.Columns.Add(item.Value.StringValue);
            }

            for (int i1 = cells.FirstRowIndex + 1; i1 <= cells.LastRowIndex; i1++)
            {
                Row Drow = cells.GetRow(i1);
                List<Object> rows = new List<object>();
                for (int i2 = 0; i2 < max + 1; i2++)
                {
                    rows.Add(Drow.GetCell(i2).Value);
                }

                dt.Rows.Add(rows.ToArray());
            }


            return dt;
        }

        /// <summary>
        /// Headers are checked before any data row is read, so a mismatch costs only the header
        /// read; whichever way the check goes, the dialog's file name is cleared so the next call
        /// prompts again.
        /// </summary>
        public static void LoadDGVFromExcel(OpenFileDialog ofDialog, Label lblFileName, KeyValue.DataTableHeaderCheckType check_type, string[] main_headers, DataGridView dgv, Label lblCount = null)
        {
            if (!File.Exists(ofDialog.FileName))
            {
                ofDialog.Filter = "Only 97/2003 excel with one sheet|*.xls";
                if (ofDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || ofDialog.FileName == "") return;
                lblFileName.Text = ofDialog.FileName;
            }

            Workbook workbook = ExcelLibrary.Office.Excel.Workbook.Open(ofDialog.FileName);
            Worksheet worksheet = workbook.Worksheets[0];
            CellCollection cells = worksheet.Cells;
            DataTable dt = new DataTable();
            int max = cells.LastColIndex;
            foreach (var item in cells.GetRow(cells.FirstRowIndex))
            {
                dt.Columns.Add(item.Value.StringValue);

            }
            var check_message = KeyValue.CheckDataTableHeaders(dt, main_headers, check_type);
            if (check_message == "true")
            {
                for (int i1 = cells.FirstRowIndex + 1; i1 <= cells.LastRowIndex; i1++)
                {
                    Row Drow = cells.GetRow(i1);
                    List<Object> rows = new List<object>();
                    for (int i2 = 0; i2 < max + 1; i2++)
                    {
                        rows.Add(Drow.GetCell(i2).Value);
                    }

                    dt.Rows.Add(rows.ToArray());
                }


                dgv.DataSource = dt;
                if (lblCount != null)
                    lblCount.Text = dgv.RowCount.ToString();
            }
            else
                MessageBox.Show(check_message);
            ofDialog.FileName = "";
        }
        /// <summary>
        /// NotSet keeps the caller's path; both Desktop modes ignore it and build a file name on
        /// the desktop, one of them with a yyyyMMddHHmmss time stamp appended to default_name.
        /// </summary>
        public enum ExcelPathType { NotSet,DesktopDatetimeToSecond, Desktop }
        /// <summary>
        /// Returns the path written, or null when the count box is blank or not an integer. Without
        /// a count box, devider must have a value, otherwise devider.Value throws.
        /// </summary>
        public string ExportToExcell(DataGridView dgview, int? devider = null, string fileFullNameNoExtention = null, TextBox tbCountDynamic = null, ExcelPathType excel_naming= ExcelPathType.NotSet , string default_name = "" )
        {

            string path = fileFullNameNoExtention + ".xls";
            string file;
            switch (excel_naming)
            {
                case ExcelPathType.DesktopDatetimeToSecond:
                    file = default_name + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls";
                    path = Path.Combine(FileManagement.GetDesktopDirectory(), file);
                    break;
                case ExcelPathType.Desktop:
                    file = default_name + ".xls";
                    path = Path.Combine(FileManagement.GetDesktopDirectory(), file);
                    break;
            }
            if (tbCountDynamic == null)
            {
               
                ExportToExcellFile(dgview, devider.Value, path);
            }
            else
            {
                int toInt;
                if (string.IsNullOrWhiteSpace(tbCountDynamic.Text) || !int.TryParse(tbCountDynamic.Text, out toInt)) return null;
                ExportToExcellFile(dgview, toInt, path);

            }
            return path;
        }

        /// <summary>
        /// Integer division decides the full sheets: 2,500 rows with devider 1,000 give sheets 0
        /// and 1, with start offsets 0 and 1,000 passed to the converter, and the else sheet then
        /// starts at 2,000. The else sheet is always added, even when no rows are left; a devider
        /// of zero throws DivideByZeroException.
        /// </summary>
        private void ExportToExcellFile( DataGridView dgview, int devider, string path)
        {
            DataSet ds = new DataSet();
            int loader = dgview.Rows.Count / devider;

            int all = 0;
            for (int i = 0; i < loader; i++)
            {
                // Progress uses loader as its total, so it counts sheets rather than rows.
                ButtonLoader(loader);
                DataTable dt = new DataTable(i.ToString());
                ds.Tables.Add(dt);

                Convertor.MakeDataTableFromDGV(dgview, dt, devider, all);
                all += devider;

            }


            DataTable dt1 = new DataTable("else");
            ds.Tables.Add(dt1);
            Convertor.MakeDataTableFromDGV(dgview, dt1, devider, all);
            DataSetHelper.CreateWorkbook(path, ds);
        }
    }
}
