/*
 * A window whose layout is built entirely in code through AddButton and fixed coordinates, with no
 * designer file. The constructor creates the buttons, adds the remaining controls, and then hands
 * the grid, the four navigation buttons and tbPage to the paging object. OpenExcel runs the load
 * between StartLoading and EndLoading and rebinds paging with the table the load leaves on the
 * grid. ExportExcel creates a fresh, disposed ExcelManagement for each click and exports the grid
 * with it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RALLAZO;

namespace RALLAZO.Example
{
    /// <summary>
    /// Loads an .xls the user picks into a paged grid (its header must have "name" and "mobile"),
    /// checks a mobile number, and exports the page the grid shows to export.xls in the current folder.
    /// </summary>
    public class MainForm : Form
    {
        readonly DataGridView grid = new DataGridView { Location = new Point(10, 45), Size = new Size(560, 250), ReadOnly = true, AllowUserToAddRows = false };
        readonly OpenFileDialog openDialog = new OpenFileDialog();
        readonly Label lblFile = new Label { Location = new Point(190, 15), AutoSize = true };
        readonly Label lblCount = new Label { Location = new Point(500, 15), AutoSize = true };
        readonly TextBox tbPage = new TextBox { Location = new Point(330, 305), Width = 240, ReadOnly = true };
        readonly TextBox tbMobile = new TextBox { Location = new Point(10, 345), Width = 150, Tag = "mobile" };
        readonly Label lblError = new Label { Location = new Point(260, 348), AutoSize = true, ForeColor = Color.Red };
        readonly WinTools.LoadingCircleControl.LoadingCircle loading = new WinTools.LoadingCircleControl.LoadingCircle { Location = new Point(150, 8), Size = new Size(30, 30), Visible = false };
        readonly WinTools.DataGridViewTool.DataGridViewWithPaging paging;

        public MainForm()
        {
            Text = "RALLAZO example";
            ClientSize = new Size(580, 420);
            Button btnOpen = AddButton("Open .xls", 10, 10, OpenExcel);
            Button btnFirst = AddButton("<<", 10, 303, null);
            Button btnPrevious = AddButton("<", 90, 303, null);
            Button btnNext = AddButton(">", 170, 303, null);
            Button btnLast = AddButton(">>", 250, 303, null);
            AddButton("Check mobile", 170, 343, (s, e) => WinTools.ValidationInLabel(lblError, null, new List<TextBox> { tbMobile }));
            Button btnExport = AddButton("Export .xls", 10, 380, null);
            // The handler is attached after AddButton returns because the lambda uses btnExport
            // itself, and C# does not allow a local variable to be read in its own initializer.
            btnExport.Click += (s, e) => ExportExcel(btnExport);
            Controls.AddRange(new Control[] { grid, lblFile, lblCount, tbPage, tbMobile, lblError, loading });
            // Paging is built last because the buttons and tbPage it receives must already exist;
            // the readonly field can only be assigned in the constructor.
            paging = new WinTools.DataGridViewTool.DataGridViewWithPaging(grid, btnFirst, btnPrevious, btnNext, btnLast, tbPage);
        }

        Button AddButton(string text, int x, int y, EventHandler click)
        {
            var button = new Button { Text = text, Location = new Point(x, y), Width = 75 };
            // A null handler leaves the button without a Click handler, which is how the
            // navigation buttons and btnExport are created.
            if (click != null) button.Click += click;
            Controls.Add(button);
            return button;
        }

        void OpenExcel(object sender, EventArgs e)
        {
            WinTools.LoadingCircleControl.StartLoading(loading);
            try
            {
                ExcelManagement.LoadDGVFromExcel(openDialog, lblFile, KeyValue.DataTableHeaderCheckType.Contain, new[] { "name", "mobile" }, grid, lblCount);
                // If the load leaves anything other than a DataTable as the grid's source,
                // DataBind is not called and paging keeps its earlier binding.
                if (grid.DataSource is DataTable table)
                    paging.DataBind(table);
            }
            finally
            {
                // Running this in finally stops the loading circle even when the load throws, so
                // it never keeps spinning over an error.
                WinTools.LoadingCircleControl.EndLoading(loading);
            }
        }

        void ExportExcel(Button button)
        {
            using (var excel = new ExcelManagement(button))
            {
                // Environment.CurrentDirectory is the process's working directory, which is not
                // necessarily the folder holding the executable.
                string path = excel.ExportToExcell(grid, 1000, System.IO.Path.Combine(Environment.CurrentDirectory, "export"));
                MessageBox.Show(path);
            }
        }

        /// <summary>
        /// WinForms and its common dialogs, such as OpenFileDialog, need a single-threaded
        /// apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
