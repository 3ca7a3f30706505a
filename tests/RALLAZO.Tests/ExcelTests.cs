/*
 * Exercises the Excel helpers against real .xls files in the temp folder. MakeXls writes a two-row
 * sheet, and each test reads it back, edits it, or loads it through a file dialog or into a grid,
 * then deletes it. Header checks are also tested on their own: CheckDataTableHeaders returns
 * "true" on a match, or a text naming the first bad column. The dialog and grid tests expect that
 * text to reach the message box. The export test reads the written workbook with NPOI to check how
 * grid rows are split across sheets.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using Xunit;
using Rule = RALLAZO.KeyValue.DataTableHeaderCheckType;

namespace RALLAZO.Tests
{
    public class ExcelTests
    {
        // An .xls with headers name, age and two rows, written through the ExcelLibrary replacement.
        static string MakeXls()
        {
            var dt = new DataTable("people");
            dt.Columns.Add("name");
            // Age is typed int so the sheet holds a number, not text.
            dt.Columns.Add("age", typeof(int));
            dt.Rows.Add("ali", 30);
            dt.Rows.Add("sara", 25);
            var ds = new DataSet();
            ds.Tables.Add(dt);
            // A GUID name keeps tests from sharing a file; each test deletes its copy at the end.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            ExcelLibrary.DataSetHelper.CreateWorkbook(path, ds);
            return path;
        }

        [Fact]
        public void HeaderRules_EqualAndContain()
        {
            var dt = new DataTable();
            dt.Columns.Add("a");
            dt.Columns.Add("b");
            dt.Columns.Add("c");

            // Under Equal, column order does not matter: c, a, b matches a file with a, b, c.
            Assert.Equal("true", KeyValue.CheckDataTableHeaders(dt, new[] { "c", "a", "b" }, Rule.Equal));
            // The file has a column the list lacks, so Equal fails on that column, c.
            Assert.Equal("c is not valid.", KeyValue.CheckDataTableHeaders(dt, new[] { "a", "b" }, Rule.Equal));
            // A listed column the file lacks is reported by name, even though every file column is
            // valid.
            Assert.Equal("file does not have column: d", KeyValue.CheckDataTableHeaders(dt, new[] { "a", "b", "c", "d" }, Rule.Equal));

            // Contain accepts extra file columns (c here) in any order.
            Assert.Equal("true", KeyValue.CheckDataTableHeaders(dt, new[] { "b", "a" }, Rule.Contain));
            // Contain still fails when a listed column is missing from the file.
            Assert.Equal("file does not have column: d", KeyValue.CheckDataTableHeaders(dt, new[] { "a", "d" }, Rule.Contain));
        }

        [Fact]
        public void GetDataTableFromExcel_ReadsHeadersAndRows()
        {
            string path = MakeXls();
            var dt = ExcelManagement.GetDataTableFromExcel(path);
            // The table is already in memory, so the file is deleted before the asserts and a
            // failing assert does not leave it behind.
            File.Delete(path);

            // The sheet's first row becomes the column names in sheet order; the data start on the
            // next row.
            Assert.Equal(new[] { "name", "age" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("sara", dt.Rows[1]["name"]);
            // Comparing through ToString keeps the check the same whether the cell comes back as a
            // number or as text.
            Assert.Equal("30", dt.Rows[0]["age"].ToString());
        }

        [Fact]
        public void GetDataTableFromExcel_Dialog_ChecksHeaders()
        {
            string path = MakeXls();
            using (var ofd = new OpenFileDialog())
            {
                Ui.AnswerFileDialog(path);
                // Contain with only "name" passes even though the file also has "age".
                var dt = ExcelManagement.GetDataTableFromExcel(ofd, new[] { "name" }, Rule.Contain);
                Assert.Equal(2, dt.Rows.Count);

                string msg = null;
                Ui.AnswerFileDialog(path);
                Ui.OnMessageBox(t => msg = t);
                // Equal against just "name" fails on the extra column age. The call returns null
                // and shows the check's text, which OnMessageBox captures into msg.
                Assert.Null(ExcelManagement.GetDataTableFromExcel(ofd, new[] { "name" }, Rule.Equal));
                Assert.Equal("age is not valid.", msg);
            }
            File.Delete(path);
        }

        [Fact]
        public void LoadDGVFromExcel_FillsGridOrReportsHeaders()
        {
            string path = MakeXls();
            using (var form = new Form())
            using (var ofd = new OpenFileDialog())
            {
                // With no new-user row, the grid holds only data rows, so row 0 is the first
                // record.
                var dgv = new DataGridView { AllowUserToAddRows = false };
                var lblFile = new Label();
                var lblCount = new Label();
                form.Controls.Add(dgv);
                form.Show();

                Ui.AnswerFileDialog(path);
                // Equal passes with the headers listed in reverse order.
                ExcelManagement.LoadDGVFromExcel(ofd, lblFile, Rule.Equal, new[] { "age", "name" }, dgv, lblCount);
                Assert.Equal(path, lblFile.Text);
                Assert.Equal("2", lblCount.Text);
                Assert.Equal("ali", dgv.Rows[0].Cells["name"].Value);
                // After a load picked through the dialog, the test expects the dialog's FileName
                // to be empty.
                Assert.Equal("", ofd.FileName);

                // A file name that exists is used without a dialog; the wrong headers leave the grid as it was.
                string msg = null;
                ofd.FileName = path;
                // Clearing the source lets the last assert show that the refused load bound
                // nothing.
                dgv.DataSource = null;
                Ui.OnMessageBox(t => msg = t);
                // The count label is left out here, so that argument is optional.
                ExcelManagement.LoadDGVFromExcel(ofd, lblFile, Rule.Contain, new[] { "name", "city" }, dgv);
                Assert.Equal("file does not have column: city", msg);
                Assert.Null(dgv.DataSource);
            }
            File.Delete(path);
        }

        [Fact]
        public void EditXls_AddColumnSetAndReadCell()
        {
            string path = MakeXls();
            // The new header goes after name (0) and age (1), so its index is 2.
            ExcelManagement.AddExcelColumn(path, "city", out int col);
            Assert.Equal(2, col);
            // Row indexes count sheet rows with the header as row 0, so row 2 is the second
            // record, "sara".
            ExcelManagement.UpdateExcelCell(path, 2, col, "Tabriz");
            Assert.Equal("Tabriz", ExcelManagement.GetExcelCell(path, 2, col));

            // Existing headers give their index and add nothing.
            ExcelManagement.AddExcelColumn(path, "city", out int again);
            // Asking again for an existing header returns its index and adds no column.
            Assert.Equal(2, again);

            var dt = ExcelManagement.GetDataTableFromExcel(path);
            File.Delete(path);
            Assert.Equal(new[] { "name", "age", "city" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("Tabriz", dt.Rows[1]["city"]);
            // The first record never got a city cell, so that column reads back as DBNull.
            Assert.Equal(DBNull.Value, dt.Rows[0]["city"]);
        }

        [Fact]
        public void ExportToExcell_WritesSheetsOfNRows()
        {
            // No extension is given; the export appends ".xls" and returns the full path.
            string noExt = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            using (var form = new Form())
            {
                var dgv = new DataGridView { AllowUserToAddRows = false };
                form.Controls.Add(dgv);
                form.Show();
                dgv.Columns.Add("n", "No");
                dgv.Columns.Add("t", "Text");
                for (int i = 0; i < 5; i++) dgv.Rows.Add(i, "r" + i);

                // The 2 is rows per sheet. Five rows give sheet "0" (r0, r1), sheet "1" (r2, r3)
                // and "else" with the leftover r4.
                string path = new ExcelManagement().ExportToExcell(dgv, 2, noExt);
                Assert.Equal(noExt + ".xls", path);

                HSSFWorkbook book;
                using (var s = File.OpenRead(path)) book = new HSSFWorkbook(s);
                File.Delete(path);
                Assert.Equal(new[] { "0", "1", "else" }, Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetName));
                var sheet1 = book.GetSheet("1");
                // Each sheet starts with a header row made from the columns' header texts
                // ("Text"), not their names ("t").
                Assert.Equal("Text", sheet1.GetRow(0).GetCell(1).StringCellValue);
                // LastRowNum 2 means one header row plus two data rows.
                Assert.Equal(2, sheet1.LastRowNum);
                Assert.Equal("r2", sheet1.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("r3", sheet1.GetRow(2).GetCell(1).StringCellValue);
                var rest = book.GetSheet("else");
                // The leftover sheet holds the header plus the single remaining row.
                Assert.Equal(1, rest.LastRowNum);
                Assert.Equal("r4", rest.GetRow(1).GetCell(1).StringCellValue);
            }
        }
    }
}
