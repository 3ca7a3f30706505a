/*
 * Exercises RALLAZO's ActionManagement helpers with xUnit: event-log writing, exception message
 * building, captcha images, reflection over public methods, and the MethodCall family that runs
 * work in parallel, on background workers, on threads, on timers or on a control's thread. Tests
 * whose callbacks are posted back to the caller first install a Windows Forms context through
 * UiContext. They then wait for a condition through Ui.Pump before asserting, so the assertions
 * see the state after the queued callbacks have run. Message box text is captured through
 * Ui.OnMessageBox instead of being shown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Call = RALLAZO.ActionManagement.MethodCall;

namespace RALLAZO.Tests
{
    public class ActionTests
    {
        /// <summary>
        /// Sets a Windows Forms context on the test thread, so callbacks posted through the current
        /// context run on this thread and only while the test pumps messages.
        /// </summary>
        static void UiContext() => SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

        [Fact]
        public void WriteEventLog_WritesEntryUnderLocalFolder()
        {
            // A new folder on each run keeps entries from earlier runs out of the read-back. Under
            // Mono, MONO_EVENTLOG_TYPE picks the event log backend, and the local: form keeps the
            // logs as files under that folder, as the last assertion checks.
            string dir = Path.Combine(Path.GetTempPath(), "evlog" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
            try
            {
                // Both writes use the same source and log, and the read-back expects both messages
                // in call order. The second write must therefore add to the log the first one
                // created, not replace it.
                ActionManagement.EventLogs.WriteEventLog("disk full", 42, EventLogEntryType.Warning, "RallazoSrc", "RallazoLog");
                ActionManagement.EventLogs.WriteEventLog("disk ok", 43, EventLogEntryType.Information, "RallazoSrc", "RallazoLog");
                Assert.True(EventLog.SourceExists("RallazoSrc"));
                var entries = new EventLog("RallazoLog").Entries.Cast<EventLogEntry>().ToList();
                Assert.Equal(new[] { "disk full", "disk ok" }, entries.Select(e => e.Message));
                Assert.Equal(EventLogEntryType.Warning, entries[0].EntryType);
                // The event id given to WriteEventLog comes back as the entry's InstanceId,
                // widened to long.
                Assert.Equal(42L, entries[0].InstanceId);
                Assert.Equal("RallazoSrc", entries[0].Source);
                Assert.Contains(Directory.GetFiles(dir, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("disk full"));
            }
            finally
            {
                // Clearing the variable and deleting the folder in finally puts later tests back
                // on the default event log, even when an assertion fails.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CreateExactErrorMessage_PicksBuilderByType()
        {
            // An AggregateException is expected to be unwrapped: each inner exception shows as
            // "Type: message", and the wrapper's own name does not appear.
            string agg = ActionManagement.Exceptions.CreateExactErrorMessage(
                new AggregateException(new InvalidOperationException("one"), new ArgumentException("two")));
            Assert.Contains("InvalidOperationException: one", agg);
            Assert.Contains("ArgumentException: two", agg);
            Assert.DoesNotContain("AggregateException", agg);

            // A plain exception gives the Type=...,Message=... form with full type names, and its
            // InnerException is described in the same form.
            string plain = ActionManagement.Exceptions.CreateExactErrorMessage(
                new InvalidOperationException("outer", new FormatException("inner")));
            Assert.Contains("Type=System.InvalidOperationException,Message=outer", plain);
            Assert.Contains("InnerException", plain);
            Assert.Contains("Type=System.FormatException,Message=inner", plain);

            // HttpRequestException gets a mixed form: its own entry is "Type: message" with the
            // short name, while its inner exception still uses Type=...,Message=... with the full
            // name.
            string http = ActionManagement.Exceptions.CreateExactErrorMessage(
                new HttpRequestException("send failed", new IOException("reset")));
            Assert.Contains("HttpRequestException: send failed", http);
            Assert.Contains("Type=System.IO.IOException,Message=reset", http);

            // GetCurrentMethodName is expected to return its caller's name, here this test method,
            // not its own.
            Assert.Equal(nameof(CreateExactErrorMessage_PicksBuilderByType), ActionManagement.GetCurrentMethodName());
        }

        [Fact]
        public void CreateCaptchaImage_GivesImageAndCode()
        {
            string code = null;
            // code starts as null and is filled through ref with the text drawn into the image.
            using (var image = ActionManagement.Captcha.CreateCaptchaImage(ref code))
            {
                Assert.Equal(200, image.Width);
                Assert.Equal(50, image.Height);
                Assert.Matches("^[a-z0-9]{6}$", code);
                // Scans all 200 x 50 = 10,000 pixels. Both white and black must occur, so a single
                // flat fill would fail.
                var colors = new HashSet<int>();
                for (int x = 0; x < 200; x++)
                    for (int y = 0; y < 50; y++)
                        colors.Add(image.GetPixel(x, y).ToArgb());
                Assert.Contains(System.Drawing.Color.White.ToArgb(), colors);
                Assert.Contains(System.Drawing.Color.Black.ToArgb(), colors);
            }
        }

        /// <summary>
        /// Sample covers the cases GetPublicMethods has to sort out: a public instance method with
        /// a DisplayName, one without, a private method and a static method.
        /// </summary>
        public class Sample
        {
            [DisplayName("Say hello")]
            public void Hello() { }
            public int Count() => 0;
            void Hidden() { }
            public static void Shared() { }
        }

        /// <summary>
        /// Derived checks that inherited methods are left out: only Own is expected, not Count or
        /// Hello.
        /// </summary>
        public class Derived : Sample
        {
            public void Own() { }
        }

        [Fact]
        public void Method_DisplayNameAndPublicMethods()
        {
            var methods = ActionManagement.Method.GetPublicMethods(typeof(Sample));
            // Only Count and Hello are expected. Hidden is private, Shared is static, and methods
            // inherited from object such as ToString are excluded. The names are sorted because
            // their order is not fixed.
            Assert.Equal(new[] { "Count", "Hello" }, methods.Select(m => m.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Own" }, ActionManagement.Method.GetPublicMethods(typeof(Derived)).Select(m => m.Name));
            Assert.Equal("Say hello", ActionManagement.Method.GetDisplayName(methods.Single(m => m.Name == "Hello")));
            Assert.Null(ActionManagement.Method.GetDisplayName(methods.Single(m => m.Name == "Count")));
        }

        static readonly List<int> Five = new List<int> { 1, 2, 3, 4, 5 };

        [Fact]
        public void ParallelCall_EveryItemOnceWithProgress()
        {
            UiContext();
            var seen = new ConcurrentBag<int>();
            int calls = 0, finals = 0;
            var label = new Label();
            // With "2" and five items, the fourth-argument callback is expected twice, so the list
            // runs in two parts. Interlocked is used because parts may call back from different
            // threads. Every item reports progress, so the label should reach 100.
            Call.Parallel.ParallelCall(Five, "2", (list, bg, args) =>
            {
                foreach (int i in list) { seen.Add(i); bg.ReportProgress(0); }
            }, () => Interlocked.Increment(ref calls), null, () => finals++, label);
            // First waits for the final callback. It then pumps 300 ms more, so late progress
            // messages reach the label before its text is checked.
            Assert.True(Ui.Pump(() => finals > 0));
            Ui.Pump(() => false, 300);
            Assert.Equal(Five, seen.OrderBy(i => i));
            Assert.Equal(2, calls);
            Assert.Equal(1, finals);
            // The label shows the percentage of items reported: five of five gives 100.
            Assert.Equal("100", label.Text);

            seen = new ConcurrentBag<int>();
            int total = 0;
            // Here the split is an int, and the assertions follow with no pumping.
            // ParallelTasksCall is therefore expected to return only after all parts and the final
            // callback are done. calls goes from 2 to 4 (two more parts), and total sees all 5
            // items.
            Call.Parallel.ParallelTasksCall(Five, 2, (list, bg, args) =>
            {
                foreach (int i in list) seen.Add(i);
            }, () => Interlocked.Increment(ref calls), () => total = seen.Count, null);
            Assert.Equal(Five, seen.OrderBy(i => i));
            Assert.Equal(4, calls);
            Assert.Equal(5, total);
        }

        [Fact]
        public void ParallelCall_ErrorAndCancel()
        {
            UiContext();
            var errors = new ConcurrentBag<string>();
            bool done = false;
            // Only the part holding item 5 throws. Exactly one message is expected in the error
            // callback, and the final callback still runs.
            Call.Parallel.ParallelCall(Five, "2", (list, bg, args) =>
            {
                if (list.Contains(5)) throw new InvalidOperationException("item 5");
            }, null, ex => errors.Add(ex.Message), () => done = true);
            Assert.True(Ui.Pump(() => done));
            Assert.Equal(new[] { "item 5" }, errors);

            done = false;
            var label = new Label();
            var seen = new ConcurrentBag<int>();
            // Forty items at 20 ms each, with CancellationPending checked before every item, leave
            // time to cancel partway through.
            Call.Parallel.ParallelCall(Enumerable.Range(0, 40).ToList(), "2", (list, bg, args) =>
            {
                foreach (int i in list)
                {
                    if (bg.CancellationPending) return;
                    seen.Add(i);
                    bg.ReportProgress(0);
                    Thread.Sleep(20);
                }
            }, null, null, () => done = true, label);
            // label.Tag becoming non-null is taken as the sign that the work has started.
            // Disabling the label is then expected to cancel the run: at least one item but no
            // more than 30 of the 40 may be seen.
            Assert.True(Ui.Pump(() => label.Tag != null));
            label.Enabled = false;
            Assert.True(Ui.Pump(() => done));
            Assert.InRange(seen.Count, 1, 30);
        }

        /// <summary>
        /// Loader writes its start and end hooks into Log, so the tests can check their order
        /// against the action and the callbacks.
        /// </summary>
        class Loader : Call.AsynceLoader
        {
            public readonly List<string> Log = new List<string>();
            public override string loader_message { get; set; } = "wait";
            public override bool loader_enabled { get; set; } = true;
            protected override void StartLoader(bool enabled, string message) => Log.Add("start " + message);
            protected override void EndLoader(bool enabled) => Log.Add("end");
            protected override void PreconditionExceptionAction(string message, string code, string data) { }
        }

        [Fact]
        public void AsynceLoader_RunsBehindLoader()
        {
            var l = new Loader();
            // Expected order: the loader starts with its message, the awaited action finishes, the
            // loader ends, then the callback runs.
            l.CallAwaitable(async () => { await Task.Delay(10); l.Log.Add("act"); }, () => l.Log.Add("back")).Wait();
            Assert.Equal(new[] { "start wait", "act", "end", "back" }, l.Log);
            l.Log.Clear();
            // When the action throws, the loader still ends before the error callback. Only the
            // first three entries are fixed, and "back" must not appear anywhere.
            l.CallAwaitable(() => throw new Exception("boom"), () => l.Log.Add("back"), ex => l.Log.Add("error " + ex.Message)).Wait();
            Assert.Equal(new[] { "start wait", "end", "error boom" }, l.Log.Take(3));
            Assert.DoesNotContain("back", l.Log);

            // CallAsync returns before the work is done, so from here the context is installed and
            // the test pumps until all expected entries are logged.
            UiContext();
            l.Log.Clear();
            l.CallAsync(() => l.Log.Add("act"), () => l.Log.Add("back"), ex => l.Log.Add("error"));
            Assert.True(Ui.Pump(() => l.Log.Count == 4));
            Assert.Equal(new[] { "start wait", "act", "end", "back" }, l.Log);
            l.Log.Clear();
            l.CallAsync(() => throw new Exception("boom"), () => l.Log.Add("back"), ex => l.Log.Add("error " + ex.Message));
            Assert.True(Ui.Pump(() => l.Log.Count == 3));
            Assert.Equal(new[] { "start wait", "end", "error boom" }, l.Log);
        }

        [Fact]
        public void BackgroundWorkers_ShowBarAndCallBack()
        {
            UiContext();
            var panel = new Panel { Visible = false };
            var bar = new ProgressBar { Parent = panel, Style = ProgressBarStyle.Continuous };
            // Building the worker is expected to show the bar's parent and switch the bar to the
            // given style at once. After the run, the panel is hidden and the earlier Continuous
            // style comes back.
            var worker = new Call.MethodBackgroundWorker(bar, ProgressBarStyle.Marquee);
            Assert.True(panel.Visible);
            Assert.Equal(ProgressBarStyle.Marquee, bar.Style);
            // Progress of 40 reported from inside the work must end up as the bar's Value.
            worker.RunMethodInBackground(() => worker.bg.ReportProgress(40));
            Assert.True(Ui.Pump(() => !panel.Visible));
            Assert.Equal(ProgressBarStyle.Continuous, bar.Style);
            Assert.Equal(40, bar.Value);
            string shown = null;
            Ui.OnMessageBox(t => shown = t);
            // With no bar and a throwing method, the error is expected in a message box whose text
            // uses the Type=...,Message=... form.
            new Call.MethodBackgroundWorker(null, ProgressBarStyle.Marquee).RunMethodInBackground(() => throw new Exception("boom"));
            Assert.True(Ui.Pump(() => shown != null));
            Assert.Contains("Message=boom", shown);

            string got = null;
            // The action itself asserts that the panel is visible while it runs. On success the
            // callback runs instead of the error handler, and the panel is hidden again.
            Call.RunAsyncByWorker(() => Assert.True(panel.Visible), () => got = "back", ex => got = "error", bar, ProgressBarStyle.Marquee);
            Assert.True(Ui.Pump(() => got != null));
            Assert.Equal("back", got);
            Assert.False(panel.Visible);
            got = null;
            // Without a bar, a throwing action hands its exception to the error callback.
            Call.RunAsyncByWorker(() => throw new Exception("boom"), () => got = "back", ex => got = ex.Message);
            Assert.True(Ui.Pump(() => got != null));
            Assert.Equal("boom", got);
        }

        [Fact]
        public void RunAsyncByThread_CallBackOnlyWithoutError()
        {
            // Uses events instead of pumping, because RunAsyncByThread's callbacks are waited for
            // across threads, with five-second limits.
            var back = new ManualResetEventSlim();
            var error = new ManualResetEventSlim();
            string got = null;
            Call.RunAsyncByThread(() => got = "act", () => back.Set(), ex => error.Set());
            Assert.True(back.Wait(5000));
            Assert.Equal("act", got);
            Assert.False(error.IsSet);
            back.Reset();
            // After an error the callback must not run. Waiting 300 ms for it gives a late call
            // time to show up.
            Call.RunAsyncByThread(() => throw new Exception("boom"), () => back.Set(), ex => { got = ex.Message; error.Set(); });
            Assert.True(error.Wait(5000));
            Assert.False(back.Wait(300));
            Assert.Equal("boom", got);
        }

        [Fact]
        public void CallTry_RetriesThenErrorCallAndLastTry()
        {
            int tries = 0;
            // The action fails twice and succeeds on the third try. The returned 2 counts the
            // failed tries, while tries is 3.
            Assert.Equal(2, Call.CallTry(() => { if (++tries < 3) throw new Exception(); }, 5));
            Assert.Equal(3, tries);

            var log = new List<string>();
            // With a limit of 3: three tries fail, then the error callback runs, then one last try
            // succeeds because log now has 5 entries. The result, 3, counts the failures.
            Assert.Equal(3, Call.CallTry(() => { log.Add("try"); if (log.Count < 5) throw new Exception(); }, 3, () => log.Add("error")));
            Assert.Equal(new[] { "try", "try", "try", "error", "try" }, log);
            // When every try fails, the exception of the last try reaches the caller as its own
            // type.
            Assert.Throws<TimeoutException>(() => Call.CallTry(() => throw new TimeoutException(), 2));
        }

        [Fact]
        public void CallInterval_RunsAtOnceAndOnEachInterval()
        {
            int ticks = 0;
            using (var timer = new System.Timers.Timer())
            {
                // The first run is expected within 300 ms, before the 400 ms interval has passed,
                // so the action runs once at start. Later ticks bring the count to 3 or more.
                Call.CallInterval(400, timer, () => Interlocked.Increment(ref ticks));
                Assert.True(SpinWait.SpinUntil(() => ticks == 1, 300));
                Assert.True(SpinWait.SpinUntil(() => ticks >= 3, 5000));
                timer.Stop();
            }
        }

        [Fact]
        public void MethodDynamicInvoker_RunsOnControlThread()
        {
            // CreateControl gives the control a handle on the test thread, which makes that thread
            // the control's owner.
            var control = new Control();
            control.CreateControl();
            Assert.True(control.IsHandleCreated);
            int uiThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
            // The call starts from a pool thread. The test then expects the action to run on the
            // thread that created the control, once that thread pumps messages.
            Task.Run(() => Call.MethodDynamicInvoker(() => ranOn = Thread.CurrentThread.ManagedThreadId, control)).Wait();
            Assert.True(Ui.Pump(() => ranOn != 0));
            Assert.Equal(uiThread, ranOn);
        }
    }
}
