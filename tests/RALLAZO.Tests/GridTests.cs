/*
 * Tests the DataGridView tools: the button-cell click hook, inserting and removing items of a grid
 * bound to a list, and turning rows into typed objects. It also covers reading a column from
 * selected rows, two paging helpers and the column-chooser popup. Host puts controls on a shown
 * Form so they behave as on screen. Clicks are simulated by invoking a control's protected
 * On<Event> method through Raise, or the grid's stored handlers through Fire. Field reads the
 * column selector's private popup and list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Tool = RALLAZO.WinTools.DataGridViewTool;
using PopupType = RALLAZO.WinTools.DataGridViewTool.DataGridViewColumnSelector.PopupType;

namespace RALLAZO.Tests
{
    public class GridTests
    {
        /// <summary>
        /// Age starts at -1 so a test can tell a skipped conversion from a written zero; Score is
        /// nullable to show null and text conversion.
        /// </summary>
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; } = -1;
            public int? Score { get; set; }
        }

        // Raises a control's protected On<Event> method, as the control does for a user's click.
        static void Raise(Control c, string method, EventArgs e) =>
            c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
                .Invoke(c, new object[] { e });

        // Hands a grid event straight to its handlers: Mono's On<Event> methods throw for header cells (index -1).
        static void Fire(DataGridView g, string key, EventArgs e)
        {
            // Component.Events is protected, so it is read through reflection.
            var events = (System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component)
                .GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
            // The key is DataGridView's private static key for the event named; ?. skips the call
            // when no handler is attached.
            events[typeof(DataGridView).GetField(key, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)]?.DynamicInvoke(g, e);
        }

        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static Form Host(params Control[] controls)
        {
            // Callers dispose the returned form with using, which also disposes the controls on
            // it.
            var form = new Form();
            form.Controls.AddRange(controls);
            form.Show();
            return form;
        }

        [Fact]
        public void CellButtonClick_RunsActionOnlyForButtonCells()
        {
            var dgv = new global::Bunifu.Framework.UI.BunifuCustomDataGrid();
            using (Host(dgv))
            {
                dgv.Columns.Add("name", "Name");
                dgv.Columns.Add(new DataGridViewButtonColumn { Name = "go" });
                dgv.Rows.Add("a", "go");
                var clicks = new List<string>();
                // The action records column:row for each click it gets.
                Tool.CellButtonClick(dgv, (s, e) => clicks.Add(e.ColumnIndex + ":" + e.RowIndex));

                Raise(dgv, "OnCellContentClick", new DataGridViewCellEventArgs(1, 0));
                Raise(dgv, "OnCellContentClick", new DataGridViewCellEventArgs(0, 0));
                Fire(dgv, "CellContentClickEvent", new DataGridViewCellEventArgs(1, -1));
                // Of the three clicks, only the button cell in a data row (1, 0) reached the
                // action. The text cell (0, 0) and the button column's header (row -1) did not.
                Assert.Equal(new[] { "1:0" }, clicks);
            }
        }

        [Fact]
        public void BoundList_InsertDeleteRead()
        {
            var dgv = new DataGridView();
            using (Host(dgv))
            {
                // A grid with no data source gives null.
                Assert.Null(Tool.GetDataSourceBinded<Person>(dgv));
                // The first insert binds a new list to the grid; later inserts append to it and
                // return the bound list.
                Tool.InsertDataSourceItem(dgv, new Person { Name = "a" });
                Tool.InsertDataSourceItem(dgv, new Person { Name = "b" });
                var list = Tool.InsertDataSourceItem(dgv, new Person { Name = "c" });
                Assert.Equal("abc", string.Concat(list.Select(p => p.Name)));
                // The third item shows as row 2, in a column named after the Name property.
                Assert.Equal("c", dgv.Rows[2].Cells["Name"].Value);

                // Removes by row index, so index 1 drops "b".
                var left = Tool.DeleteDataSourceItem<Person>(dgv, 1);
                Assert.Equal("ac", string.Concat(left.Select(p => p.Name)));
                // The returned list is the same object that stays bound, not a copy.
                Assert.Same(left, Tool.GetDataSourceBinded<Person>(dgv));
                Assert.Equal("c", dgv.Rows[1].Cells["Name"].Value);
                Assert.Equal(2, dgv.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));

                // The same item twice: only the given row goes.
                Tool.InsertDataSourceItem(dgv, left[0]);
                // The list is a, c, a and index 2 names the second "a". Removing by equality would
                // drop the first and leave "ca", so "ac" shows removal by position.
                Assert.Equal("ac", string.Concat(Tool.DeleteDataSourceItem<Person>(dgv, 2).Select(p => p.Name)));
            }
        }

        [Fact]
        public void GetDataTableSourceBinded_ConvertsCellsToItems()
        {
            var dgv = new DataGridView();
            using (Host(dgv))
            {
                // A grid with no columns or rows gives null, not an empty list.
                Assert.Null(Tool.GetDataTableSourceBinded<Person>(dgv));
                dgv.Columns.Add("Name", "Name");
                // The column's name differs from the property, so Age can only be matched through
                // DataPropertyName.
                dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "colAge", DataPropertyName = "Age" });
                dgv.Columns.Add("Score", "Score");
                // Extra has no matching property and is ignored without error.
                dgv.Columns.Add("Extra", "Extra");
                dgv.Rows.Add("a", 30L, "5", "x");
                dgv.Rows.Add("b", null, null, "y");

                var list = Tool.GetDataTableSourceBinded<Person>(dgv);
                Assert.Equal(2, list.Count);
                Assert.Equal("a", list[0].Name);
                Assert.Equal(30, list[0].Age);      // Int64 into int, found by DataPropertyName
                Assert.Equal(5, list[0].Score);     // text into int?
                Assert.Equal(-1, list[1].Age);      // DBNull leaves the default
                Assert.Null(list[1].Score);
            }
        }

        [Fact]
        public void GetColumnList_ReadsSelectedRows()
        {
            // Full-row selection fills SelectedRows, and no new-user row is added.
            var dgv = new DataGridView { SelectionMode = DataGridViewSelectionMode.FullRowSelect, AllowUserToAddRows = false };
            using (Host(dgv))
            {
                dgv.Columns.Add("id", "Id");
                for (int i = 0; i < 4; i++) dgv.Rows.Add((object)(i * 10));
                // Clearing first leaves only rows 1 and 3 selected.
                dgv.ClearSelection();
                dgv.Rows[1].Selected = true;
                dgv.Rows[3].Selected = true;
                // Sorting makes the check independent of the order in which SelectedRows returns
                // rows.
                Assert.Equal(new[] { 10, 30 }, Tool.GetColumnList<int>(dgv.SelectedRows, "id").OrderBy(x => x));
            }
        }

        [Fact]
        public void DgvPaging_LinksCallSearchWithPage()
        {
            var tb = new TextBox();
            var lblAll = new Label();
            var lblPages = new Label();
            LinkLabel next = new LinkLabel(), last = new LinkLabel(), first = new LinkLabel(), prev = new LinkLabel(), go = new LinkLabel();
            using (Host(tb, lblAll, lblPages, next, last, first, prev, go))
            {
                var calls = new List<string>();
                Tool.DgvPaging paging = null;
                // The search action records page/size, then does what a real search would. It
                // calls DgvPagingSearchAction and reports back with the same fixed figures every
                // time, so each search leaves the pager on the chosen page of 4.
                paging = new Tool.DgvPaging(tb, lblAll, lblPages, next, last, first, prev, go, 10, (page, size) =>
                {
                    calls.Add(page + "/" + size);
                    paging.DgvPagingSearchAction(page);
                    paging.DgvPagingSearchCallback(page, 10, 35, 4);
                });
                Action<LinkLabel> click = l => Raise(l, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(null));

                paging.DgvPagingSearchAction(1);
                // The first page is set up directly, so it is not among the recorded calls.
                paging.DgvPagingSearchCallback(1, 10, 35, 4);
                Assert.Equal("1", tb.Text);
                Assert.Equal("از 4", lblPages.Text);
                // On page 1 the back links are disabled and the forward ones enabled.
                Assert.False(prev.Enabled || first.Enabled);
                Assert.True(next.Enabled && last.Enabled);

                // Next from page 1 asks for page 2: "2/10".
                click(next);
                Assert.True(prev.Enabled && first.Enabled);
                click(last);
                Assert.Equal("4", tb.Text);
                // On the last page the forward links are disabled.
                Assert.False(next.Enabled || last.Enabled);
                // Prev from 4 asks for 3, and First then asks for 1.
                click(prev);
                click(first);
                tb.Text = "9";
                click(go);
                tb.Text = "x";
                click(go);
                // The two Go clicks, one with a page past the last and one with non-numeric text,
                // add only one entry between them: "4/10".
                Assert.Equal(new[] { "2/10", "4/10", "3/10", "1/10", "4/10" }, calls);
            }
        }

        [Fact]
        public void DataGridViewWithPaging_MovesBetweenPages()
        {
            var dgv = new DataGridView { AllowUserToAddRows = false };
            Button first = new Button(), prev = new Button(), next = new Button(), last = new Button();
            var tb = new TextBox();
            using (Host(dgv, first, prev, next, last, tb))
            {
                var dt = new DataTable();
                dt.Columns.Add("n", typeof(int));
                for (int i = 0; i < 25; i++) dt.Rows.Add(i);
                // Rows shown below imply a default of 10 rows per page.
                var paging = new Tool.DataGridViewWithPaging(dgv, first, prev, next, last, tb);
                Func<string> rows = () => string.Join(",", dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // Clicks a button expected to be refused and returns the message box text it
                // produced.
                Func<Button, string> refused = b =>
                {
                    string msg = null;
                    Ui.OnMessageBox(t => msg = t);
                    b.PerformClick();
                    return msg;
                };

                // 25 rows at 10 per page give pages of 10, 10 and 5, so 3 pages.
                paging.DataBind(dt);
                Assert.Equal("0,1,2,3,4,5,6,7,8,9", rows());
                Assert.Equal("Page 1 Of 3 Pages", tb.Text);
                Assert.Equal("You are already on First Page.", refused(first));
                // First and Prev refuse with different texts, so Prev's is checked only by its
                // start.
                Assert.StartsWith("You are already on First page", refused(prev));

                next.PerformClick();
                Assert.Equal("10,11,12,13,14,15,16,17,18,19", rows());
                last.PerformClick();
                Assert.Equal("20,21,22,23,24", rows());
                Assert.Equal("Page 3 Of 3 Pages", tb.Text);
                Assert.Equal("You are already on Last Page.", refused(last));
                Assert.StartsWith("You are already on Last page", refused(next));
                prev.PerformClick();
                Assert.Equal("Page 2 Of 3 Pages", tb.Text);
                first.PerformClick();
                Assert.Equal("0,1,2,3,4,5,6,7,8,9", rows());

                // Binding anew from page 3 resets to page 1. With 2 per page, three items give 2
                // pages, so Next reaches page 2, showing only "c". The new source is a list, not a
                // DataTable.
                last.PerformClick();
                paging.PageSize = 2;
                paging.DataBind(new List<Person> { new Person { Name = "a" }, new Person { Name = "b" }, new Person { Name = "c" } });
                next.PerformClick();
                Assert.Equal("c", dgv.Rows[0].Cells["Name"].Value);
                Assert.Equal("Page 2 Of 2 Pages", tb.Text);
            }
        }

        [Fact]
        public void ColumnSelector_ControlClickPopupTogglesColumns()
        {
            var dgv = new DataGridView();
            var button = new Button();
            using (Host(dgv, button))
            {
                dgv.Columns.Add("a", "A");
                dgv.Columns.Add("b", "B");
                dgv.Columns.Add("c", "C");
                dgv.Columns[2].Visible = false;
                // In ControlClick mode the popup opens from the given button.
                var selector = new Tool.DataGridViewColumnSelector(dgv, PopupType.ControlClick, button);
                var popup = Field<ToolStripDropDown>(selector, "mPopup");
                var list = Field<CheckedListBox>(selector, "mCheckedListBox");

                // In this mode a right click on the grid does not open it.
                Raise(dgv, "OnCellMouseClick", new DataGridViewCellMouseEventArgs(0, 0, 1, 1, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0)));
                Assert.False(popup.Visible);

                button.PerformClick();
                Assert.True(popup.Visible);
                // The list holds the header texts in column order; only visible columns start
                // checked.
                Assert.Equal(new[] { "A", "B", "C" }, list.Items.Cast<string>());
                Assert.Equal(new[] { 0, 1 }, list.CheckedIndices.Cast<int>());

                // Checking or unchecking an item shows or hides its column at once.
                list.SetItemChecked(1, false);
                Assert.False(dgv.Columns[1].Visible);
                list.SetItemChecked(2, true);
                Assert.True(dgv.Columns[2].Visible);
                // The popup is closed so it does not stay open after the test.
                popup.Close();
            }
        }

        [Fact]
        public void ColumnSelector_GridClickModes()
        {
            var dgv = new DataGridView();
            using (Host(dgv))
            {
                dgv.Columns.Add("a", "A");
                dgv.Rows.Add("x");
                Func<PopupType, int, int, MouseButtons, bool> opens = (type, col, row, button) =>
                {
                    // Each case builds a new selector in the given mode on the same grid.
                    var selector = new Tool.DataGridViewColumnSelector(dgv, type);
                    var popup = Field<ToolStripDropDown>(selector, "mPopup");
                    Fire(dgv, "CellMouseClickEvent", new DataGridViewCellMouseEventArgs(col, row, 1, 1, new MouseEventArgs(button, 1, 1, 1, 0)));
                    bool shown = popup.Visible;
                    popup.Close();
                    selector.DataGridView = null;
                    return shown;
                };
                // AllCells opens on a right click on a data cell but not on a left click.
                Assert.True(opens(PopupType.AllCells, 0, 0, MouseButtons.Right));
                Assert.False(opens(PopupType.AllCells, 0, 0, MouseButtons.Left));
                // TopCorner opens only for the corner cell (-1, -1), not for a column header (0,
                // -1).
                Assert.True(opens(PopupType.TopCorner, -1, -1, MouseButtons.Right));
                Assert.False(opens(PopupType.TopCorner, 0, -1, MouseButtons.Right));
            }
        }
    }
}
