/*
 * Tests for the WinForms helpers in WinTools: the loading spinner, combo box binding, page
 * navigation, text box masking and digit grouping, screen DPI and capture, layout zoom and
 * alignment, field validation and a modal host. Most tests create and show a Form first, so the
 * controls have window handles before the helpers run. Ui.Pump runs the message loop while a test
 * waits for a condition, and Ui.OnDialog checks a modal form while it is open. The static import
 * lets the layout and validation helpers be called without a class prefix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static RALLAZO.WinTools;

namespace RALLAZO.Tests
{
    public class WinToolsTests
    {
        /// <summary>
        /// Makes the protected OnKeyDown public so a test can send key presses to a text box that
        /// has no focus.
        /// </summary>
        class Tb : TextBox
        {
            public void Key(Keys k) => OnKeyDown(new KeyEventArgs(k));
        }

        /// <summary>
        /// The lowercase key and value property names are what ComboBoxDataBind binds to: the test
        /// expects the key to show as the item text and the value to become SelectedValue.
        /// </summary>
        public class Kv
        {
            public string key { get; set; }
            public int value { get; set; }
        }

        [Fact]
        public void SpinnerRotatesWhileLoadingAndStopsAfter()
        {
            using (var f = new Form())
            {
                // The control starts at 40x30 on purpose, so that StartLoading can be seen making
                // it square at 40x40.
                var c = new LoadingCircleControl.LoadingCircle { Size = new Size(40, 30), RotationSpeed = 20 };
                f.Controls.Add(c);
                f.Show();
                int paints = 0;
                c.Paint += (s, e) => paints++;
                LoadingCircleControl.StartLoading(c);
                Assert.Equal(new Size(40, 40), c.Size);
                Assert.True(c.Visible && c.Active);
                // Waits up to 3000 ms of pumped messages for more than three repaints, which shows
                // the spinner keeps redrawing while it is active.
                Assert.True(Ui.Pump(() => paints > 3, 3000));
                LoadingCircleControl.EndLoading(c);
                Assert.False(c.Visible || c.Active);
                c.StylePreset = LoadingCircleControl.LoadingCircle.StylePresets.MacOSX;
                // Switching to the MacOSX preset changes the preferred size, which is expected to
                // be 26 wide.
                Assert.Equal(26, c.GetPreferredSize(Size.Empty).Width);
            }
        }

        [Fact]
        public void ComboHelpersBindAndReadPairs()
        {
            using (var f = new Form())
            {
                var cb = new ComboBox();
                f.Controls.Add(cb);
                f.Show();
                // With no items and nothing selected, GetKeyValue returns the default pair, whose
                // key and value are both null.
                Assert.Equal(new KeyValuePair<string, string>(), ComboTool.GetKeyValue(cb));
                ComboTool.LoadComboWithDic(cb, new Dictionary<string, string> { { "1", "One" }, { "2", "Two" } });
                // Index 1 is the second dictionary entry, so the pair read back is ("2", "Two").
                cb.SelectedIndex = 1;
                Assert.Equal(new KeyValuePair<string, string>("2", "Two"), ComboTool.GetKeyValue(cb));
                Assert.Equal("Two", cb.Text);
                ComboTool.ComboBoxDataBind(cb, new[] { new Kv { key = "A", value = 7 }, new Kv { key = "B", value = 8 } });
                cb.SelectedIndex = 1;
                Assert.Equal("B", cb.Text);
                // SelectedValue comes back as the boxed int 8 from the second Kv, not as a string.
                Assert.Equal(8, cb.SelectedValue);
                int h = cb.Height, ih = cb.ItemHeight;
                ComboTool.MakeComboBoxSizable(cb, h + 10, new Padding(3));
                Assert.Equal(DrawMode.OwnerDrawFixed, cb.DrawMode);
                // The expected ItemHeight averages two heights and truncates to int. One is the
                // old item height scaled by (h+10)/h. The other is the new height minus the old
                // gap between the box and its items, (h+10)-(h-ih). The sum uses decimal so
                // nothing is lost before the division by 2.
                Assert.Equal((int)(((h + 10m) * ih / h + h + 10 - (h - ih)) / 2), cb.ItemHeight);
                Assert.Equal(new Padding(3), cb.Margin);
            }
        }

        [Fact]
        public void NavigatorPagesStayWithinPageCount()
        {
            var bn = new BindingNavigator(true);
            var dgv = new DataGridView { Tag = "95" };
            var all = new ToolStripLabel();
            var cur = new ToolStripTextBox();
            var nav = new NavigatorTools(bn);
            // The grid Tag holds the row total as text: 95 rows at 10 per page makes 10 pages, so
            // the partial last page counts. true moves one page forward, false one page back and
            // null stays on the current page.
            nav.LoadNumbersFromDgv(dgv, all, cur, true, 10);
            Assert.Equal("10", all.Text);
            Assert.Equal("1", cur.Text);
            cur.Text = "3";
            nav.LoadNumbersFromDgv(dgv, all, cur, true, 10);
            Assert.Equal("4", cur.Text);
            nav.LoadNumbersFromDgv(dgv, all, cur, false, 10);
            Assert.Equal("3", cur.Text);
            nav.LoadNumbersFromDgv(dgv, all, cur, null, 10);
            Assert.Equal("3", cur.Text);
            cur.Text = "10";
            // At page 10 of 10, moving forward stays at 10. Further down, moving back from page 1
            // stays at 1, so the page never leaves the range 1 to 10.
            nav.LoadNumbersFromDgv(dgv, all, cur, true, 10);
            Assert.Equal("10", cur.Text);
            cur.Text = "1";
            nav.LoadNumbersFromDgv(dgv, all, cur, false, 10);
            Assert.Equal("1", cur.Text);
            // With no Tag, the total label keeps its old "10" and the current page resets to "1".
            dgv.Tag = null;
            nav.LoadNumbersFromDgv(dgv, all, cur, true, 5);
            Assert.Equal("10", all.Text);
            Assert.Equal("1", cur.Text);
        }

        [Fact]
        public void TextBoxHelpersMaskEnterAndSeparators()
        {
            var m = new MaskedTextBox("000-000");
            // An empty masked box reads as an empty string rather than the mask literals. Once
            // filled, the value keeps the dash, and TextMaskFormat is left at IncludeLiterals.
            Assert.Equal("", TextBoxTool.GetRawStringMaskedTextBox(m));
            m.Text = "123456";
            Assert.Equal("123-456", TextBoxTool.GetRawStringMaskedTextBox(m));
            Assert.Equal(MaskFormat.IncludeLiterals, m.TextMaskFormat);

            var tb = new Tb();
            var btn = new Button();
            int clicks = 0;
            btn.Click += (s, e) => clicks++;
            TextBoxTool.RaiseButtonClickOnEnter(tb, btn);
            // Only Return clicks the button; other keys such as A do nothing.
            tb.Key(Keys.A);
            Assert.Equal(0, clicks);
            tb.Key(Keys.Return);
            Assert.Equal(1, clicks);

            // The current culture's group and decimal separators are used, so the expected strings
            // hold under any locale.
            var nf = System.Globalization.NumberFormatInfo.CurrentInfo;
            string g = nf.NumberGroupSeparator, d = nf.NumberDecimalSeparator;
            TextBoxTool.DigitSeperation.Enable3DigitSeperation(tb);
            tb.Text = "1234567" + d + "5";
            Assert.Equal("1" + g + "234" + g + "567" + d + "5", tb.Text);
            // Existing group separators are removed and the digits regrouped: 12345678 becomes
            // 12,345,678 in the current culture.
            tb.Text = "1" + g + "234" + g + "5678";
            Assert.Equal("12" + g + "345" + g + "678", tb.Text);
            // A trailing decimal separator and a zero typed after it are kept while editing, so
            // "1,234." then "0" then "5" ends as 1,234.05.
            tb.Text = "1" + g + "234" + d;
            tb.Text += "0";
            tb.Text += "5";
            Assert.Equal("1" + g + "234" + d + "05", tb.Text);
            // Text that is not a number is left unchanged.
            tb.Text = "abc";
            Assert.Equal("abc", tb.Text);
        }

        [Fact]
        public void MediaReadsDpiAndCapturesForm()
        {
            using (var f = new Form { BackColor = Color.Red, StartPosition = FormStartPosition.Manual, Location = new Point(20, 20), Size = new Size(200, 150) })
            {
                f.Show();
                // The condition is never true, so this just pumps messages for 500 ms to let the
                // red form paint before it is captured.
                Ui.Pump(() => false, 500);
                float dpi = Media.GetScreenDpi(f, out float x, out float y);
                Assert.True(x > 0 && y > 0);
                // The single DPI value is the mean of the horizontal and vertical DPI, and the
                // overload without out parameters returns the same number.
                Assert.Equal((x + y) / 2, dpi);
                Assert.Equal(dpi, Media.GetScreenDpi(f));
                using (var img = (Bitmap)Media.CaptureScreen(f))
                {
                    Assert.Equal(f.Size, img.Size);
                    // Point (100,100) lies inside the 200x150 form, so the captured pixel is the
                    // form's red background.
                    Assert.Equal(Color.Red.ToArgb(), img.GetPixel(100, 100).ToArgb());
                }
            }
        }
            [Fact]
        public void LayoutHelpersNameCloneCentreZoomAndSize()
        {
            var dir = FormsTests.TempDir();
            File.WriteAllText(Path.Combine(dir, "shop.vshost.exe"), "");
            // When only the vshost file exists, the default name is returned without ".exe". Once
            // shop.exe is present, its name wins.
            Assert.Equal("def", GetAppName("def.exe", dir, new List<string> { "vshost.exe" }));
            File.WriteAllText(Path.Combine(dir, "shop.exe"), "");
            Assert.Equal("shop", GetAppName("def.exe", dir, new List<string> { "vshost.exe" }));
            Directory.Delete(dir, true);

            var b = new Button { Text = "Go", Size = new Size(70, 20), BackColor = Color.Green };
            var copy = CloneControl(b);
            Assert.NotSame(b, copy);
            Assert.Equal(new object[] { "Go", new Size(70, 20), Color.Green }, new object[] { copy.Text, copy.Size, copy.BackColor });

            var parent = new Panel { Size = new Size(800, 600) };
            parent.Controls.Add(new Label());
            var child = new Panel { Size = new Size(400, 200), Font = new Font(FontFamily.GenericSansSerif, 9), Location = new Point(5, 7) };
            // The 800-wide parent over the 400-wide child gives a zoom of 2, so the font grows
            // from 9 to 18. Width alignment centres only X: (800-400)/2 = 200, and Y stays 7. The
            // parent's Label is removed first and the Anchor is cleared.
            AddChildToParentControlsZoomAndAliagn(parent, child, aliagn_type: AliagnType.Width);
            Assert.Equal(18f, child.Font.Size, 2);
            Assert.Equal(new Point(200, 7), child.Location);
            Assert.Same(child, parent.Controls.Cast<Control>().Single());
            Assert.Equal(AnchorStyles.None, child.Anchor);

            var other = new Panel { Size = new Size(100, 50), Font = new Font(FontFamily.GenericSansSerif, 9) };
            ChildToParentControlsZoomAndAliagn(parent, other);
            // The expected 90 is 9 times 10, the mean of the width ratio 800/100 = 8 and the
            // height ratio 600/50 = 12. The location centres the unchanged 100x50 panel: (350,
            // 275).
            Assert.Equal(90f, other.Font.Size, 2);
            Assert.Equal(new Point(350, 275), other.Location);
            // With clear_parent false the panel is added beside the existing child. With the
            // default it replaces all children.
            AddChildToParentControls(parent, other, clear_parent: false);
            Assert.Equal(2, parent.Controls.Count);
            AddChildToParentControls(parent, other);
            Assert.Single(parent.Controls);

            // The fractions size the child from the parent: 800*0.5 = 400 wide and 600*0.25 = 150
            // high.
            AdjustChildToParent(parent, other, 0.5, 0.25);
            Assert.Equal(new Size(400, 150), other.Size);
            AdjustAndAliagnChildToParent(parent, other, 0.25, 0.5);
            // 800*0.25 = 200 wide and 600*0.5 = 300 high, then centred at ((800-200)/2,
            // (600-300)/2) = (300, 150).
            Assert.Equal(new Rectangle(300, 150, 200, 300), other.Bounds);
            other.Location = new Point(3, 0);
            // Height alignment moves only Y to (600-300)/2 = 150 and keeps X at 3.
            AliagnChildToParent(parent, other, AliagnType.Height);
            Assert.Equal(new Point(3, 150), other.Location);
        }

        [Fact]
        public void ValidationInLabelListsBadFields()
        {
            var lbl = new Label();
            var name = new TextBox { Tag = "Name" };
            var mobile = new TextBox { Tag = "Mobile", Text = "0912345678" };
            var phone = new TextBox { Tag = "Phone" };
            // Each message names the field from its Tag. The empty required Name is reported. The
            // 10-digit Mobile is reported as wrong. The empty Phone is skipped, because pattern
            // fields are only checked when they have text.
            Assert.False(ValidationInLabel(lbl, new List<Control> { name }, new List<TextBox> { mobile, phone }));
            Assert.Contains(" فیلد Name اجباری است. ", lbl.Text);
            Assert.Contains(" فیلد Mobile اشتباه است. ", lbl.Text);
            Assert.DoesNotContain("Phone", lbl.Text);
            // This number has 11 digits but starts with 1, so it still fails. With Name filled in,
            // the label holds only the Mobile message.
            mobile.Text = "19123456789";
            name.Text = "Ali";
            Assert.False(ValidationInLabel(lbl, new List<Control> { name }, new List<TextBox> { mobile }));
            Assert.Equal(" فیلد Mobile اشتباه است. ", lbl.Text);
            mobile.Text = "09123456789";
            Assert.True(ValidationInLabel(lbl, new List<Control> { name }, new List<TextBox> { mobile }));
            // When every field passes, the method returns true and clears the label.
            Assert.Equal("", lbl.Text);
        }

        [Fact]
        public void ErrorProviderRulesOnCheckAllField()
        {
            using (var f = new Form())
            {
                var ep = new ErrorProvider();
                var name = new TextBox { Text = "Ali" };
                var mobile = new TextBox();
                var mail = new TextBox { Text = "a@b.com" };
                var must = new TextBox { Text = "09123456789" };
                var date = new MaskedTextBox("0000/00/00");
                f.Controls.AddRange(new Control[] { name, mobile, mail, must, date });
                f.Show();
                var v = new UserControlValidation(f, ep, false);
                v.ControlValidation(name, UserControlValidation.ErrorTypes.NotNull);
                v.ControlValidation(mobile, UserControlValidation.ErrorTypes.MobilePattern);
                v.ControlValidation(mail, UserControlValidation.ErrorTypes.EmailPattern_NotNull);
                v.ControlValidation(must, UserControlValidation.ErrorTypes.NotNull_MobilePattern);
                v.ControlValidation(date, UserControlValidation.ErrorTypes.MaskDatePattern);
                // Every field starts valid. The empty mobile box passes because MobilePattern
                // alone does not require text, and the empty date mask is accepted.
                Assert.True(v.CheckAllField());
                // Mono's ValidateChildren stops at the first failure: one bad field at a time.
                var bad = new (Control c, string text, string msg)[]
                {
                    (name, " ", "اجباری"), (mobile, "0912", "11 رقمی شروع با صفر"),
                    (mobile, "19123456789", "11 رقمی شروع با صفر"), (mail, "a@", "ایمیل صحیح اجباری است"),
                    (must, "", "اجباری و 11 رقمی شروع با صفر"), (date, "20209999", "فرمت اشتباه")
                };
                // Each case breaks one field, expects that field's own error text, then restores
                // the text and expects validation to pass and the error to be cleared.
                foreach (var x in bad)
                {
                    var good = x.c.Text;
                    x.c.Text = x.text;
                    Assert.False(v.CheckAllField());
                    Assert.Equal(x.msg, ep.GetError(x.c));
                    x.c.Text = good;
                    Assert.True(v.CheckAllField());
                    Assert.Equal("", ep.GetError(x.c));
                }
            }
        }

        [Fact]
        public void ModalHostsControlCentred()
        {
            var child = new Panel { Size = new Size(200, 100) };
            using (var m = new Modal(child, "Pick", 400, 300))
            {
                Form seen = null;
                // The callback receives the open dialog, which is the Modal itself. The 200x100
                // child should be centred in the 400x300 client area: ((400-200)/2, (300-100)/2) =
                // (100, 100).
                Ui.OnDialog(f =>
                {
                    seen = f;
                    Assert.Same(f, child.Parent);
                    Assert.Equal("Pick", f.Text);
                    Assert.Equal(new Size(400, 300), f.ClientSize);
                    Assert.Equal(new Point(100, 100), child.Location);
                });
                using (var other = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(300, 300), ClientSize = new Size(150, 120) })
                {
                    other.Show();
                    var b = m.GetFormBorderSizes(other);
                    Assert.True(b.left >= 0 && b.top >= 0 && b.right >= 0 && b.bottom >= 0);
                    // The border sizes returned must make up exactly the difference between the
                    // form's outer size and its 150x120 client size.
                    Assert.Equal(other.Size, new Size(150 + b.left + b.right, 120 + b.top + b.bottom));
                }
                m.ShowDialog();
                // After ShowDialog returns, the form seen by the callback is the Modal, and it is
                // no longer visible.
                Assert.Same(m, seen);
                Assert.False(m.Visible);
            }
        }
    }
}
