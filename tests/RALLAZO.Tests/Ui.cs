using System;
using System.Linq;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RALLAZO.Tests
{
    public static class Ui
    {
        /// <summary>
        /// Runs act on the open form that matches once a modal dialog is up, then closes it, from a
        /// UI timer: the test's way to get past ShowDialog.
        /// </summary>
        public static void OnDialog(Action<Form> act, Func<Form, bool> match = null)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && (match == null || match(f)));
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                act(form);
                if (!form.IsDisposed && form.Visible) form.Close();
            };
            timer.Start();
        }

        public static void CloseDialog() => OnDialog(f => { });

        /// <summary>Hands the text of the next MessageBox to got (Mono's MessageBox keeps it in msgbox_text).</summary>
        public static void OnMessageBox(Action<string> got)
        {
            OnDialog(f => got((string)f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(f)),
                f => f.GetType().Name == "MessageBoxForm");
        }

        /// <summary>
        /// Runs act on the next file dialog. Mono's file dialog fills its list on a worker thread
        /// and a click before that is done can deadlock, so act waits until the list has stopped
        /// growing for 0.5 s.
        /// </summary>
        public static void OnFileDialog(Action<Form> act)
        {
            int last = -1, same = 0;
            OnDialog(act, f =>
            {
                int n = All(f).OfType<ListView>().Sum(l => l.Items.Count);
                same = n == last ? same + 1 : 0;
                last = n;
                return same >= 5;
            });
        }

        /// <summary>
        /// Answers the next file dialog with path: types it into the dialog's file name box and
        /// clicks its accept button (Mono's file dialogs are managed forms).
        /// </summary>
        public static void AnswerFileDialog(string path)
        {
            OnFileDialog(form =>
            {
                All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                All(form).OfType<Button>().First(b => b.Text.Contains("Open") || b.Text.Contains("Save")).PerformClick();
            });
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var inner in All(c)) yield return inner;
            }
        }

        /// <summary>Lets queued UI work (timers, BeginInvoke, worker callbacks) run until done is true.</summary>
        public static bool Pump(Func<bool> done, int ms = 10000)
        {
            var until = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return done();
        }
    }
}
