/*
 * Tests the Windows Forms helpers: the Bunifu menu resizer, the busy-text loaders of
 * ExcelManagement and Database, and loading an assembly embedded in a form's program. It also
 * covers process exit when forms close, and DateTimeLanguageClass's clock, stopwatch and date
 * helpers. Two tests build assemblies at run time with CSharpCodeProvider in a throwaway temp
 * folder. One embeds a dll as a resource; the other runs a small program in a separate mono
 * process and checks its output and exit code.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static RALLAZO.ActionManagement;

namespace RALLAZO.Tests
{
    public class FormsTests
    {
        [Fact]
        public void MenuResizerTogglesWidthAndShowsMenu()
        {
            var gp = new global::Bunifu.Framework.UI.BunifuGradientPanel { Width = 50 };
            var t = new BunifuAnimatorNS.BunifuTransition();
            var box = new Panel { Width = 50 };
            // At the 50 minimum, the menu and the box grow to 200; the second call shrinks both
            // back to 50.
            Bunifu.Win.MenuResizer(gp, t, 50, 200, box);
            Assert.Equal(200, gp.Width);
            Assert.Equal(200, box.Width);
            Assert.True(gp.Visible);
            Bunifu.Win.MenuResizer(gp, t, 50, 200, box);
            Assert.Equal(50, gp.Width);
            Assert.Equal(50, box.Width);
            gp.Width = 120;
            // A width of 120, between the bounds, is widened to the maximum, and a null box is
            // accepted.
            Bunifu.Win.MenuResizer(gp, t, 50, 200, null);
            Assert.Equal(200, gp.Width);
        }

        [Fact]
        public void BusyTextIsShownAndPutBackOnDispose()
        {
            var btn = new Button { Text = "Export" };
            // The loader keeps the button's text and puts it back when disposed.
            using (var x = new ExcelManagement(btn))
            {
                // Each ButtonLoader(3) call shows a counter over 3 that starts at 0 and goes up by
                // one per call.
                x.ButtonLoader(3);
                Assert.Equal("0 از 3", btn.Text);
                x.ButtonLoader(3);
                Assert.Equal("1 از 3", btn.Text);
            }
            Assert.Equal("Export", btn.Text);

            var lbl = new Label { Text = "Ready" };
            // Database does the same for its button and for any control passed to ControlLoader;
            // both texts are restored on dispose.
            using (var db = new Database(btn))
            {
                db.ButtonLoader();
                Assert.Equal("0", btn.Text);
                db.ControlLoader(lbl, "wait");
                Assert.Equal("wait", lbl.Text);
            }
            Assert.Equal("Export", btn.Text);
            Assert.Equal("Ready", lbl.Text);
        }

        static string Compile(string dir, string name, string code, string[] refs, string res = null)
        {
            // System and Windows Forms references are always added, and an executable is built
            // only when the name ends in ".exe".
            var p = new CompilerParameters(refs.Concat(new[] { "System.dll", "System.Windows.Forms.dll" }).ToArray(), Path.Combine(dir, name)) { GenerateExecutable = name.EndsWith(".exe") };
            if (res != null) p.EmbeddedResources.Add(res);
            var r = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(p, code);
            // Compiler errors become the assert message, so a bad snippet shows why it failed.
            Assert.False(r.Errors.HasErrors, string.Join("\n", r.Errors.Cast<CompilerError>()));
            return p.OutputAssembly;
        }

        internal static string TempDir()
        {
            // The "N" format gives 32 hex digits with no dashes, so each call gets its own folder.
            var d = Path.Combine(Path.GetTempPath(), "rlz" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        [Fact]
        public void EmbeddedAssemblyOfProgramIsResolved()
        {
            var d = TempDir();
            // A fresh assembly name ensures no assembly of that name is already loaded in the test
            // domain.
            var probe = "Probe" + Guid.NewGuid().ToString("N");
            var dll = Compile(d, probe + ".dll", "namespace P { public class Probe { public static int V = 42; } }", new string[0]);
            // The probe dll goes into Prog.dll as an embedded resource.
            var prog = Compile(d, "Prog.dll", "public class F : System.Windows.Forms.Form { }", new string[0], dll);
            // With the dll gone from disk, only the embedded copy can supply the probe assembly.
            File.Delete(dll);
            var form = (Form)Activator.CreateInstance(Assembly.LoadFile(prog).GetType("F"));
            // The AssemblyResolve field is saved, then restored in finally, so the handler added
            // here does not reach other tests.
            var field = typeof(AppDomain).GetField("AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Instance);
            var before = field.GetValue(AppDomain.CurrentDomain);
            try
            {
                FormActions.LoadEmbededAssembly(form);
                // With throwOnError true, a failed load by the probe's name throws instead of
                // returning null.
                var t = Type.GetType("P.Probe, " + probe, true);
                Assert.Equal(42, t.GetField("V").GetValue(null));
                // A name that is not embedded still ends in FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => Assembly.Load("Missing" + probe));
            }
            finally
            {
                field.SetValue(AppDomain.CurrentDomain, before);
                form.Dispose();
                Directory.Delete(d, true);
            }
        }

        [Fact]
        public void ProgramExitsOnlyWhenLastFormCloses()
        {
            var d = TempDir();
            var lib = typeof(FormActions).Assembly.Location;
            // The library is copied next to the program so the child process can load it.
            File.Copy(lib, Path.Combine(d, "RALLAZO.dll"));
            // The timer ticks every 300 ms. Tick 1 closes a, and tick 3 prints "alive" and closes
            // b. If closing a ended the process, "alive" would never print, and Application.Run on
            // an empty context cannot end on its own.
            var exe = Compile(d, "Exit.exe", @"using System; using System.Windows.Forms;
class M { static void Main() {
 var a = new Form(); var b = new Form(); a.Show(); b.Show();
 RALLAZO.ActionManagement.FormActions.ForceExitOnClose(a);
 RALLAZO.ActionManagement.FormActions.ForceExitOnClose(b);
 var t = new Timer { Interval = 300 }; int n = 0;
 t.Tick += (s, e) => { n++; if (n == 1) a.Close(); if (n == 3) { Console.WriteLine(""alive""); b.Close(); } };
 t.Start(); Application.Run(new ApplicationContext()); } }",
                new[] { Path.Combine(d, "RALLAZO.dll") });
            var p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            var exited = p.WaitForExit(30000);
            // A hung child is killed after 30 s so the test fails instead of hanging.
            if (!exited) p.Kill();
            Directory.Delete(d, true);
            Assert.True(exited);
            Assert.Equal("alive", p.StandardOutput.ReadToEnd().Trim());
            // Exit code 0 means the process ended normally when the last form closed.
            Assert.Equal(0, p.ExitCode);
        }
            [Fact]
        public void ClockAndStopwatchFillControlOnTick()
        {
            var clock = new Label();
            var watch = new Label();
            var texts = new List<string>();
            clock.TextChanged += (s, e) => texts.Add(clock.Text);
            watch.TextChanged += (s, e) => texts.Add(watch.Text);
            // Starting again on the same instance replaces its timer, so each control shows one format.
            var c = new DateTimeLanguageClass();
            c.StartStopWatch(clock, DateTimeLanguageClass.TimeFormat.Full);
            c.StartTimer(clock, DateTimeLanguageClass.TimeFormat.Custom, "yyyy|MM");
            var w = new DateTimeLanguageClass();
            w.StartTimer(watch, DateTimeLanguageClass.TimeFormat.Custom, "'old'");
            w.StartStopWatch(watch, DateTimeLanguageClass.TimeFormat.Full);
            // The condition never holds, so messages are pumped for the full 1600 ms.
            Ui.Pump(() => false, 1600);
            // The custom format gives the same text on each tick, so the clock raises TextChanged
            // only once. Two changes in all means a replaced timer is not still writing its old
            // format.
            Assert.Equal(2, texts.Count);
            Assert.Equal(DateTime.Now.ToString("yyyy|MM"), clock.Text);
            // Stopwatch text is minutes:seconds.hundredths, still under four seconds after the
            // pump.
            Assert.Matches(@"^00:0[0-3]\.\d\d$", watch.Text);
        }

        [Fact]
        public void DateHelpersParseCheckAndFormat()
        {
            Assert.Equal(new DateTime(2020, 5, 17), DateTimeLanguageClass.TryGetDateTimeValue("2020-05-17"));
            // Text that does not parse gives null, not an exception.
            Assert.Null(DateTimeLanguageClass.TryGetDateTimeValue("not a date"));
            Assert.True(DateTimeLanguageClass.CheckStringdateFormat("2020/05/17", "yyyy/MM/dd"));
            // The text must follow the given pattern exactly, so a day-first date fails a
            // year-first pattern.
            Assert.False(DateTimeLanguageClass.CheckStringdateFormat("17/05/2020", "yyyy/MM/dd"));
            var dt = new DateTime(2020, 5, 17, 13, 45, 10);
            Assert.Equal("2020-05-17 13:45", DateTimeLanguageClass.DateTimeToSring(dt, "yyyy-MM-dd HH:mm"));
            // A date-only pattern drops the time, so 13:45:10 becomes midnight of the same day.
            Assert.Equal(new DateTime(2020, 5, 17), DateTimeLanguageClass.SetDateTimeFormat(dt, "yyyy-MM-dd"));
        }
    }
}
