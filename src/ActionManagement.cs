/*
 * Shared static helpers for a WinForms program, grouped into nested classes by concern: Windows
 * service start and stop, event-log writing, exception-to-text formatting, captcha image
 * generation, form and assembly hooks, reflection lookups, background execution, and database
 * logging. The background helpers feed into one another: AsynceLoader.CallAsync wraps its
 * callbacks and hands them to RunAsyncByWorker, which runs work through MethodInvoker. Failures
 * reported by the workers are turned into text by Exceptions.CreateErrorMessage. ParallelCall
 * keeps a static list of live workers that is shared across all its calls, so its final callback
 * fires only once every worker started by any caller has finished.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RALLAZO
{
    /// <summary>
    /// Container only; every helper is a static member or a nested class, so nothing here needs an
    /// instance.
    /// </summary>
    public class ActionManagement
    {
        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 0 is this method and frame
        /// 1 is whoever called it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodName()
        {
            var st = new System.Diagnostics.StackTrace();
            // Frame 1 is the immediate caller; the method returns that caller's name, not its own.
            var sf = st.GetFrame(1);
            return sf.GetMethod().Name;
        }

        /// <summary>
        /// Stopped or StopPending counts as "off" and leads to a start; every other status
        /// (Running, StartPending, Paused and so on) leads to a stop. Each branch opens its own
        /// ServiceController and checks the status again.
        /// </summary>
        public static void ToggleWinService(string service_name)
        {
            using var serviceController = new System.ServiceProcess.ServiceController(service_name);

            if (serviceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Stopped)
                || serviceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.StopPending))
            {
                StartWinService(service_name);
            }
            else
            {
                StopWinService(service_name);
            }

            serviceController.Refresh();
        }

        /// <summary>
        /// Does nothing unless the service is Stopped or StopPending. It does not wait for the
        /// service to reach Running.
        /// </summary>
        public static void StartWinService(string service_name)
        {
            using var serviceController = new System.ServiceProcess.ServiceController(service_name);
            if (serviceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Stopped)
                || serviceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.StopPending))
            {
                serviceController.Start();
            }
        }

        /// <summary>
        /// Inverse of StartWinService: a Stopped or StopPending service is left alone, and any
        /// other status gets a Stop request. The method does not wait for the stop to finish.
        /// </summary>
        public static void StopWinService(string service_name)
        {
            using var serviceController = new System.ServiceProcess.ServiceController(service_name);
            if (serviceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Stopped) ||
            serviceController.Status.Equals(System.ServiceProcess.ServiceControllerStatus.StopPending))
            {
            }
            else
            {
                serviceController.Stop();
            }
        }

        /// <summary>
        /// Writes entries through one static EventLog object that every caller shares; Source and
        /// Log are reassigned on each call.
        /// </summary>
        public class EventLogs
        {
            /// <summary>
            /// Shared by all calls. It is reassigned when a new source has to be registered.
            /// </summary>
            private static System.Diagnostics.EventLog eventLog1 = new System.Diagnostics.EventLog();

            public static void WriteEventLog(string mes, int event_id, System.Diagnostics.EventLogEntryType type = System.Diagnostics.EventLogEntryType.Information,
                string eventSourceName = "NwmsInterfaceErrorSource", string logName = "srNwmsInterface")
            {
                // The source is registered against logName on first use. Later calls find it and
                // skip registration, even if they pass a different logName for the same source.
                if (!System.Diagnostics.EventLog.SourceExists(eventSourceName))
                {
                    eventLog1 = new System.Diagnostics.EventLog();
                    System.Diagnostics.EventLog.CreateEventSource(eventSourceName, logName);
                }
                // Source and Log are set on every call because the same static instance serves any
                // source and log pair the caller passes.
                eventLog1.Source = eventSourceName;
                eventLog1.Log = logName;
                eventLog1.WriteEntry(mes, type, event_id);
            }
        }

        public class Exceptions
        {
            public static string GetExeptionFileLine(Exception ex)
            {
                // Frame 0 of an exception's stack trace is the method where it was thrown. File
                // and line come from debug symbols; without them both parts are empty and the
                // result is just ": ".
                return new System.Diagnostics.StackTrace(ex, true).GetFrame(0)?.GetFileName() + ": " + new System.Diagnostics.StackTrace(ex, true).GetFrame(0)?.GetFileLineNumber();
            }

            /// <summary>
            /// Builds one string of throw location, full type name, message and stack trace, then
            /// recurses into InnerException. Each nested cause is appended after "InnerException",
            /// so a chain of three exceptions yields three stacked sections.
            /// </summary>
            public static string CreateErrorMessage(Exception ex)
            {
                string exMes = "Error, Line=" + GetExeptionFileLine(ex) + ",Type=" + ex.GetType().FullName + ",Message=" + ex.Message + " \n StackTrace:  " + ex.StackTrace;
                if (ex.InnerException != null)
                {
                    exMes += "\n InnerException " + CreateErrorMessage(ex.InnerException);
                }
                return exMes;
            }

            /// <summary>
            /// Lists each failing entity by type name and entry state, with one line per property
            /// error beneath it. An exception with no validation errors yields an empty string.
            /// </summary>
            public static string CreateDbEntityExceptionMessage(System.Data.Entity.Validation.DbEntityValidationException ee)
            {
                string exMes = "";

                foreach (var eve in ee.EntityValidationErrors)
                {
                    exMes += string.Format("Entity of type '{0}' in state '{1}' has the following validation errors: ",
                        eve.Entry.Entity.GetType().Name, eve.Entry.State);
                    foreach (var ve in eve.ValidationErrors)
                    {
                        exMes += "\n Property: " + ve.PropertyName + " , Error: " + ve.ErrorMessage;
                    }
                    exMes += "\n";
                }
                return exMes;
            }

            public static string CreateHttpRequestExMes(System.Net.Http.HttpRequestException requestException)
            {
                string exMes = "\n " + requestException.GetType().Name + ": " + requestException.Message;
                // A DNS failure gets a short single line with only the inner type and message. Any
                // other inner exception gets the full recursive CreateErrorMessage text with stack
                // traces.
                if (requestException.InnerException is System.Net.WebException webEx && webEx.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
                {
                    exMes += "\n" + requestException.InnerException.GetType().Name + ": " + requestException.InnerException.Message;
                }
                else if (requestException.InnerException != null)
                {
                    exMes += "\n InnerException " + CreateErrorMessage(requestException.InnerException);
                }

                return exMes;
            }

            /// <summary>
            /// Only the type name and message of each direct inner exception are listed; nested
            /// causes and stack traces are left out.
            /// </summary>
            public static string CreateAggregateExceptionMessage(System.AggregateException ae)
            {
                string exMes = "";
                foreach (var x in ae.InnerExceptions)
                    exMes += "\n" + x.GetType().Name + ": " + x.Message;
                return exMes;
            }

            public static string CreateExactErrorMessage(Exception ex)
            {
                string exType = ex.GetType().Name;
                // The dispatch uses the simple type name, so a subclass with a different name
                // falls through to the generic CreateErrorMessage.
                switch (exType)
                {
                    case "AggregateException": return CreateAggregateExceptionMessage((System.AggregateException)ex);
                    case "HttpRequestException": return CreateHttpRequestExMes((System.Net.Http.HttpRequestException)ex);
                    case "DbEntityValidationException": return CreateDbEntityExceptionMessage((System.Data.Entity.Validation.DbEntityValidationException)ex);
                    default: return CreateErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// Produces a 200×50 image of a six-character code, drawn in white on black and crossed by
        /// green lines. The code is returned through the ref parameter.
        /// </summary>
        public class Captcha
        {
            /// <summary>
            /// The code is chosen with a cryptographic generator, while font sizes and line
            /// positions use System.Random. The caller owns and must dispose the returned Bitmap.
            /// </summary>
            public static Bitmap CreateCaptchaImage(ref string code)
            {
                Random random = new Random();
                //A string which needs to be displayed on picture
                code = GetRandomText();
                //Now creating a bit-mapped object on which you will write the text
                Bitmap objBitmap = new Bitmap(200, 50, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // The rectangle outline is drawn first and then covered by the black fill of the
                // same rectangle.
                using (Graphics graphics = Graphics.FromImage(objBitmap))
                {
                    using System.Drawing.Pen objPen = new System.Drawing.Pen(Color.Yellow);
                    Rectangle objRectangle = new Rectangle(0, 0, 200, 50);
                    using SolidBrush objSolidBrush = new SolidBrush(Color.Black);
                    using SolidBrush objSolidBrushForText = new SolidBrush(Color.White);
                    int intWordIndex = 0;
                    graphics.DrawRectangle(objPen, objRectangle);
                    graphics.FillRectangle(objSolidBrush, objRectangle);

                    for (int intI = 0; intI < code.Length; intI++)
                    {
                        using Font font = new Font("Georgia", (float)(10 + random.Next(14, 18)));
                        // Characters sit at a fixed y of 10 and start at x = 10. Font size is 10 +
                        // Next(14, 18), which gives 24 to 27 points.
                        graphics.DrawString(code[intI].ToString(), font, objSolidBrushForText, new PointF(10 + intWordIndex, 10));
                        // Each character moves 20 px right, so six characters start at x = 10, 30,
                        // …, 110.
                        intWordIndex = intWordIndex + 20;
                    }
                    DrawRandomLines(graphics, random);
                    return objBitmap;
                }
            }
            private static void DrawRandomLines(Graphics g, Random rand)
            {
                using SolidBrush objSolidBrushGreen = new SolidBrush(Color.Green);

                // Twenty two-point green strokes, 2 px wide, are drawn over the text.
                for (int intC = 0; intC < 20; intC++)
                {
                    using Pen pen = new Pen(objSolidBrushGreen, 2);

                    g.DrawLines(pen, GetRandomPoints(rand));
                }
            }
            /// <summary>
            /// The first point is taken from 10..149 on both axes and the second from 10..99. Parts
            /// of a stroke that fall outside the 50 px height are clipped by the bitmap.
            /// </summary>
            private static Point[] GetRandomPoints(Random r)
            {
                Point[] p =
                {
                    new Point(r.Next(10, 150), r.Next(10, 150)),
                    new Point(r.Next(10, 100), r.Next(10, 100))
                };

                return p;
            }

            private static string GetRandomText()
            {
                StringBuilder randomText = new StringBuilder();
                string alphabets = "abcdefghijklmnopqrstuvwxyz1234567890";
                using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                {
                    byte[] buffer = new byte[4];
                    // j runs 0 through 5, giving six characters.
                    for (int j = 0; j <= 5; j++)
                    {
                        rng.GetBytes(buffer);
                        // Four random bytes become an unsigned int, reduced modulo 36 (the length
                        // of the alphabet) to pick a lowercase letter or digit.
                        int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)alphabets.Length);
                        randomText.Append(alphabets[index]);
                    }
                }
                return randomText.ToString();
            }
        }

        /// <summary>
        /// Hooks attached to a form: embedded-assembly resolution and ending the process when the
        /// last form closes.
        /// </summary>
        public class FormActions
        {
            /// <summary>
            /// Each call adds another AssemblyResolve handler to the app domain, so calling it
            /// twice registers two handlers.
            /// </summary>
            public static void LoadEmbededAssembly(Form f)
            {
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                {
                    // The requested assembly's simple name plus ".dll" is matched as a suffix
                    // against the resource names of the form's own assembly, and the first match
                    // wins.
                    string resourceName = new System.Reflection.AssemblyName(args.Name).Name + ".dll";
                    string a = Array.Find(f.GetType().Assembly.GetManifestResourceNames(), element => element.EndsWith(resourceName));
                    // Returning null tells the runtime this handler cannot supply the assembly, so
                    // normal resolution failure follows.
                    if (a == null) return null;

                    using (var stream = f.GetType().Assembly.GetManifestResourceStream(a))
                    {
                        byte[] assemblyData = new Byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        return System.Reflection.Assembly.Load(assemblyData);
                    }
                };
            }
            /// <summary>
            /// Attach to every form that should take part: the process ends only when a closing
            /// form leaves Application.OpenForms empty.
            /// </summary>
            public static void ForceExitOnClose(Form form)
            {
                form.FormClosed += new FormClosedEventHandler(Form_FormClosed_exit);
            }

            private static void Form_FormClosed_exit(object sender, FormClosedEventArgs e)
            {
                // If no more forms are open, then force quit.
                if (Application.OpenForms.Count < 1)
                    System.Environment.Exit(0);
            }
        }

        public class Method
        {
            /// <summary>
            /// Returns the first constructor argument of a DisplayNameAttribute on the method as
            /// text, or null when the attribute is absent or its argument is null.
            /// </summary>
            public static string GetDisplayName(System.Reflection.MethodInfo method)
            {
                var nameAttribute = method.CustomAttributes.Where(y => y.AttributeType == typeof(System.ComponentModel.DisplayNameAttribute)).FirstOrDefault();
                var nameAttr_method_name_value = nameAttribute?.ConstructorArguments.First().Value?.ToString();
                return nameAttr_method_name_value;
            }

            public static System.Reflection.MethodInfo[] GetPublicMethods(Type class_type)
            {
                // Only public instance methods declared on the type itself are returned. Static
                // and inherited methods are excluded, while public property accessors such as
                // get_X are included.
                System.Reflection.MethodInfo[] methods = class_type.GetMethods(
                System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                return methods;
            }
        }

        public class MethodCall
        {
            public class Parallel
            {
                /// <summary>
                /// Signature each section worker must match: its slice of the list, the worker that
                /// can report progress, and the extra arguments passed through.
                /// </summary>
                public delegate void MethodDelegateListParams<T>(List<T> list, System.ComponentModel.BackgroundWorker bg, params object[] args);

                /// <summary>
                /// Static and shared by every ParallelCall. Workers are added at start and removed
                /// in Workers_Complete, and the final callback waits for this list to empty.
                /// </summary>
                private static List<System.ComponentModel.BackgroundWorker> bgList = new List<System.ComponentModel.BackgroundWorker>();

                /// <summary>
                /// Convenience overload with no progress label and no extra parameters.
                /// </summary>
                public static void ParallelCall<T>(List<T> DBitems, string parallel, MethodDelegateListParams<T> function, Action func_call_back, Action<Exception> func_error, Action finall_call_back)
                {
                    ParallelCall<T>(DBitems, parallel, function, func_call_back, func_error, finall_call_back, null);
                }
                /// <summary>
                /// Splits DBitems into int.Parse(parallel) sections and runs each on its own
                /// BackgroundWorker. For example, 10 items with "3" gives sections of 3, 3 and 4,
                /// because the last section takes the remainder. A null list still starts that many
                /// workers, each receiving null.
                /// </summary>
                public static void ParallelCall<T>(List<T> DBitems, string parallel, MethodDelegateListParams<T> function, Action func_call_back, Action<Exception> func_error, Action finall_call_back, Label progress_bar_lbl, params object[] parameters)
                {
                    int progress = 0;
                    // Disabling the label acts as a cancel signal: every busy worker in the shared
                    // list gets CancelAsync, and the section function must check
                    // CancellationPending itself. A new handler is added on every call.
                    if (progress_bar_lbl != null)
                        progress_bar_lbl.EnabledChanged += (s0, e0) =>
                        {
                            foreach (var item in bgList)
                            {
                                if (!progress_bar_lbl.Enabled && item != null && item.IsBusy)
                                    item.CancelAsync();
                            }
                        };
                    // A non-numeric string makes int.Parse throw. A value of 0 with a non-null
                    // list throws DivideByZeroException on the next division.
                    int threadCount = int.Parse(parallel);
                    int all = 0, countPerSection = 0, skipValue = 0;
                    IQueryable<T> items = null;
                    if (DBitems != null)
                    {
                        all = DBitems.Count;
                        // Integer division; when there are more threads than items,
                        // countPerSection is 0, the early sections are empty, and the last one
                        // gets everything.
                        countPerSection = all / threadCount;
                        items = DBitems.AsQueryable();
                    }

                    for (int i = 0; i < threadCount; i++)
                    {
                        IQueryable<T> query = null;
                        System.ComponentModel.BackgroundWorker bg = new System.ComponentModel.BackgroundWorker();
                        bgList.Add(bg);
                        if (DBitems != null)
                        {
                            // query is declared inside the loop, so each DoWork lambda captures
                            // its own slice rather than the last one.
                            query = i == threadCount - 1 ? items.Skip(skipValue) : items.Skip(skipValue).Take(countPerSection);
                            skipValue += countPerSection;
                            bg.WorkerReportsProgress = true;
                            bg.WorkerSupportsCancellation = true;

                            // Every ReportProgress call from any section adds one to the shared
                            // progress count, so the count assumes one report per item.
                            bg.ProgressChanged += (s, epg) =>
                            {
                                progress++;
                                if (progress_bar_lbl != null)
                                {
                                    // Percentage of all items processed: with 200 items and 50
                                    // reports the label shows "25". The raw count is kept in Tag.
                                    int progressValue = (int)((double)progress / (double)all * 100);
                                    var m = progressValue.ToString();
                                    progress_bar_lbl.Text = m;
                                    progress_bar_lbl.Tag = progress;
                                }
                            };
                        }

                        // Runs on a pool thread. func_call_back fires once per section that
                        // finishes without an exception.
                        bg.DoWork += (s, e) =>
                        {
                            try
                            { function(DBitems != null ? query.ToList() : null, bg, parameters); func_call_back?.Invoke(); }
                            catch (Exception ex)
                            {
                                // When no error handler is given, the failure is rethrown wrapped
                                // with full details, and BackgroundWorker delivers it as e.Error
                                // to Workers_Complete.
                                if (func_error != null)
                                    func_error?.Invoke(ex);
                                else
                                    throw new InvalidOperationException(RALLAZO.ActionManagement.Exceptions.CreateErrorMessage(ex));
                            }
                        };

                        // Each worker carries the same final callback. It runs only from the
                        // completion that empties the shared list.
                        bg.RunWorkerCompleted += (coms, come) => Workers_Complete(coms, come, finall_call_back);
                        bg.RunWorkerAsync();
                    }
                }

                /// <summary>
                /// Handles each worker's completion: the worker is removed from the shared list and
                /// disposed before anything else is decided.
                /// </summary>
                private static async void Workers_Complete(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e, Action call_back)
                {
                    System.ComponentModel.BackgroundWorker bgw = (System.ComponentModel.BackgroundWorker)sender;
                    // Removing the worker first ensures the count checked below reflects only
                    // workers still running.
                    bgList.Remove(bgw);
                    bgw.Dispose();

                    // Done. 
                    if (e.Error != null)
                        MessageBox.Show("There was an error for one thread: " + e.Error.ToString());
                    else
                    {
                        // A worker that failed shows a message and does not trigger the final
                        // callback, even if it was the last one to finish.
                        if (bgList.Count == 0)
                        {
                            if (call_back != null)
                            {
                                call_back?.Invoke();
                            }
                        }
                    }
                }

                /// <summary>
                /// Task-based version of the section split. It blocks the calling thread until
                /// every section has finished, and all sections share bgTask for progress
                /// reporting.
                /// </summary>
                public static void ParallelTasksCall<T>(List<T> DBitems, int parallel, MethodDelegateListParams<T> function, Action func_call_back, Action final_call_back, System.ComponentModel.BackgroundWorker bgTask, params object[] parameters)
                {
                    List<System.Threading.Tasks.Task> tasks = new List<System.Threading.Tasks.Task>();
                    if (bgTask != null)
                    {
                        bgTask.WorkerReportsProgress = true;
                        bgTask.WorkerSupportsCancellation = true;
                    }
                    int all = 0, countPerSection = 0, skipValue = 0;

                    // DBitems must not be null here, and parallel must be above zero because of
                    // the division below.
                    var items = DBitems.AsQueryable();
                    all = DBitems.Count;
                    countPerSection = all / parallel;
                    for (int sec = 0; sec < parallel; sec++)
                    {
                        // Same split as ParallelCall: equal sections of all / parallel, with the
                        // remainder in the last one.
                        IQueryable<T> query = sec == parallel - 1 ? items.Skip(skipValue) : items.Skip(skipValue).Take(countPerSection);
                        skipValue += countPerSection;
                        System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                       {
                           function(query.ToList(), bgTask, parameters);
                           func_call_back?.Invoke();
                       });
                        tasks.Add(task);
                        task.Start();
                    }

                    // If any section throws, WaitAll rethrows as an AggregateException and
                    // final_call_back does not run.
                    System.Threading.Tasks.Task.WaitAll(tasks.ToArray());
                    final_call_back?.Invoke();
                }
            }

            /// <summary>
            /// Reusable wrapper that runs one Action on a BackgroundWorker and shows an optional
            /// progress bar's container while it runs.
            /// </summary>
            public class MethodBackgroundWorker
            {
                /// <summary>
                /// Public so callers can call ReportProgress on it. Progress reporting is enabled
                /// only when a progress bar was given.
                /// </summary>
                public System.ComponentModel.BackgroundWorker bg = new System.ComponentModel.BackgroundWorker();
                private Action function;
                private ProgressBar progress_bar;
                private ProgressBarStyle main_style;

                /// <summary>
                /// Shows the bar's parent and switches the bar to bar_style. The original style is
                /// saved and restored when the work completes.
                /// </summary>
                public MethodBackgroundWorker(ProgressBar progress_bar_, ProgressBarStyle bar_style)
                {
                    bg.DoWork += new System.ComponentModel.DoWorkEventHandler(bg_DoWork);
                    bg.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bg_RunWorkerCompleted);
                    if (progress_bar_ != null)
                    {
                        bg.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(Bg_ProgressChanged);
                        bg.WorkerReportsProgress = true;
                        this.progress_bar = progress_bar_;

                        this.progress_bar.Parent.Visible = true;
                        main_style = this.progress_bar.Style;
                        this.progress_bar.Style = bar_style;
                    }
                }

                /// <summary>
                /// Stores the action that DoWork will run. Calling it while the worker is still
                /// busy makes RunWorkerAsync throw.
                /// </summary>
                public void RunMethodInBackground(Action function_)
                {
                    this.function = function_;
                    bg.RunWorkerAsync();
                }

                private void Bg_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
                {
                    // The bar switches to Blocks because it must leave a marquee style for the
                    // reported value to be seen.
                    this.progress_bar.Style = ProgressBarStyle.Blocks;
                    this.progress_bar.Value = e.ProgressPercentage;
                }

                private void bg_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
                {
                    MethodInvoker(function);
                }

                /// <summary>
                /// Restores the bar and hides its parent whether or not the work failed. A failure
                /// is shown as the full error text.
                /// </summary>
                private void bg_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
                {
                    if (this.progress_bar != null)
                    {
                        this.progress_bar.Style = main_style;
                        this.progress_bar.Parent.Visible = false;
                    }
                    if (e.Error != null)
                        MessageBox.Show(RALLAZO.ActionManagement.Exceptions.CreateErrorMessage(e.Error));
                }
            }
            /// <summary>
            /// Runs function on a BackgroundWorker. When RunWorkerAsync is called from the UI
            /// thread, the completion handler runs back on that thread, so call_back and error_call
            /// can touch controls. The worker is returned so the caller can report progress.
            /// </summary>
            public static System.ComponentModel.BackgroundWorker RunAsyncByWorker(Action function, Action call_back, Action<Exception> error_call, ProgressBar progress_bar, ProgressBarStyle bar_style)
            {
                System.ComponentModel.BackgroundWorker bg = new System.ComponentModel.BackgroundWorker();
                // The bar's current style is captured before it is changed, so completion can put
                // it back.
                ProgressBarStyle main_style = progress_bar?.Style ?? bar_style;
                if (progress_bar != null)
                {
                    // Reported progress switches the bar to Blocks and sets its value, which must
                    // be in the bar's Minimum..Maximum range.
                    bg.ProgressChanged += (ss, ee) =>
                    {
                        progress_bar.Style = ProgressBarStyle.Blocks;
                        progress_bar.Value = ee.ProgressPercentage;
                    };
                    bg.WorkerReportsProgress = true;
                    progress_bar.Parent.Visible = true;
                    progress_bar.Style = bar_style;
                }
                // The bar is restored before either callback runs. With no error_call, a failure
                // is silently dropped.
                bg.RunWorkerCompleted += (s1, e1) =>
                {
                    if (progress_bar != null)
                    {
                        progress_bar.Style = main_style;
                        progress_bar.Parent.Visible = false;
                    }

                    if (e1.Error != null)
                    {
                        if (error_call != null)
                            error_call(e1.Error);
                    }
                    else
                    {
                        if (call_back != null)
                            MethodInvoker(call_back);
                    }
                };
                // An exception thrown by function is caught by BackgroundWorker and becomes
                // e1.Error above.
                bg.DoWork += (s, e) =>
                {
                    MethodInvoker(function);
                };
                bg.RunWorkerAsync();
                return bg;
            }

            /// <summary>
            /// Overload with no progress bar. Blocks is passed only to satisfy the signature and is
            /// never applied.
            /// </summary>
            public static System.ComponentModel.BackgroundWorker RunAsyncByWorker(Action function, Action call_back, Action<Exception> error_call)
            {
                return RunAsyncByWorker(function, call_back, error_call, null, ProgressBarStyle.Blocks);
            }

            /// <summary>
            /// Pumps pending window messages and then queues the action to run later on the
            /// control's UI thread without waiting for it.
            /// </summary>
            public static void MethodDynamicInvoker(Action function, System.Windows.Forms.Control container_control, params object[] parameters)
            {
                Application.DoEvents();
                // The target is a parameterless Action, so a non-empty parameters array makes
                // DynamicInvoke throw TargetParameterCountException on the UI thread.
                container_control.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                {
                    function.DynamicInvoke(parameters);
                }));
            }

            /// <summary>
            /// Single point through which the background helpers run their work and callbacks.
            /// </summary>
            public static void MethodInvoker(Action function)
            {
                function();
            }

            /// <summary>
            /// Runs act and then call_back, in that order, on one new thread. The callback is
            /// skipped when act threw and error_call handled it.
            /// </summary>
            public static void RunAsyncByThread(Action act, Action call_back, Action<Exception> error_call)
            {
                // Captured by both delegates below, which run one after the other on the same
                // thread, so the second one sees the first one's update.
                bool error_called = false;

                System.Threading.ThreadStart ts = new System.Threading.ThreadStart(() =>
                {
                    if (error_call != null)
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            error_called = true;
                            error_call(ex);
                        }
                    }
                    else
                    {
                        act();
                    }
                });

                // A multicast ThreadStart runs its delegates in order. If act throws with no
                // error_call, this second delegate never runs.
                ts += new System.Threading.ThreadStart(() =>
                {
                    if (call_back != null && !error_called)
                    {
                        call_back();
                    }
                });

                System.Threading.Thread t = new System.Threading.Thread(ts);
                t.Start();
            }

            /// <summary>
            /// Retries act up to counter times and returns the zero-based index of the attempt that
            /// succeeded. For example, with counter 3, success on the second try returns 1.
            /// </summary>
            public static int CallTry(Action act, int counter, Action call_error = null)
            {
                for (int i = 0; i < counter; i++)
                {
                    try
                    {
                        act();
                        return i;
                    }
                    catch (Exception) { }
                }

                // After every guarded attempt fails, call_error runs with its own exceptions
                // swallowed.
                try
                {
                    if (call_error != null) call_error();
                }
                catch (Exception) { }

                // One final unguarded attempt: success returns counter, and failure propagates to
                // the caller. With counter 0, this is the only attempt.
                act();
                return counter;
            }

            /// <summary>
            /// Runs onTimer once immediately on a new thread and then on every timer tick. A long
            /// run can overlap the first tick.
            /// </summary>
            public static void CallInterval(double interval, System.Timers.Timer timer, Action onTimer)
            {
                RunAsyncByThread(onTimer, null, null);

                timer.Interval = interval;
                // Each call adds another handler, so reusing the same timer makes onTimer run more
                // than once per tick.
                timer.Elapsed += (s, e) =>
                {
                    onTimer();
                };
                timer.Start();
            }

            /// <summary>
            /// Base class for screens that show a loading indicator around background work.
            /// Subclasses supply the indicator through StartLoader and EndLoader, along with the
            /// message and enabled flag.
            /// </summary>
            public abstract class AsynceLoader
            {
                public abstract string loader_message { get; set; }
                public abstract bool loader_enabled { get; set; }
                protected abstract void StartLoader(bool main_loader_enabled, string message);
                protected abstract void EndLoader(bool main_loader_enabled);
                protected abstract void PreconditionExceptionAction(string message, string error_code, string data);
                /// <summary>
                /// The setter ignores its value, so unless a subclass overrides this, the default
                /// handler always shows a message box with the full error text.
                /// </summary>
                public virtual Action<Exception> default_error_call
                {
                    get { return (ex) => MessageBox.Show(RALLAZO.ActionManagement.Exceptions.CreateErrorMessage(ex)); }
                    set { }
                }
                /// <summary>
                /// StartLoader runs before the work starts, and EndLoader runs before whichever of
                /// the callbacks fires, since both are wrapped below.
                /// </summary>
                public virtual void CallAsync(Action act, Action call_back, Action<Exception> error_call)
                {
                    if (error_call == null)
                        error_call = default_error_call;

                    Action endLoaderADD = call_back;
                    Action<Exception> endLoaderADD2 = error_call;
                    StartLoader(loader_enabled, loader_message);
                    // The wrappers replace the earlier assignments, so EndLoader is always paired
                    // with the success or failure path.
                    endLoaderADD = () =>
                    {
                        EndLoader(loader_enabled);
                        call_back?.Invoke();
                    };
                    endLoaderADD2 = (ex) =>
                    {
                        EndLoader(loader_enabled);
                        error_call(ex);
                    };
                    // A null action becomes a no-op, so the loader still starts and ends.
                    if (act == null)
                        act = () => { };

                    RunAsyncByWorker(act, endLoaderADD, endLoaderADD2);
                }
                /// <summary>
                /// Awaitable variant: the loader ends before call_back runs, and any exception from
                /// act, including one from a null act, is routed to CatchFunction.
                /// </summary>
                public virtual async System.Threading.Tasks.Task CallAwaitable(Func<System.Threading.Tasks.Task> act, Action call_back = null, Action<Exception> error_call = null)
                {
                    StartLoader(loader_enabled, loader_message);
                    try
                    {
                        await act?.Invoke();
                        EndLoader(loader_enabled);
                        call_back?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        // EndLoader runs here and again inside CatchFunction, so a failure
                        // produces two EndLoader calls.
                        EndLoader(loader_enabled);
                        CatchFunction(ex, error_call);
                    }
                }
                /// <summary>
                /// A null error_call falls back to default_error_call, and EndLoader is called
                /// afterwards in either case.
                /// </summary>
                protected virtual void CatchFunction(Exception ex, Action<Exception> error_call)
                {
                    if (error_call == null)
                        default_error_call?.Invoke(ex);
                    else
                        error_call?.Invoke(ex);

                    EndLoader(loader_enabled);
                }
            }
        }
        /// <summary>
        /// DataTable and database helpers; the logging method builds SQL text and passes it to
        /// Database.ExecuteQuery.
        /// </summary>
        public class DB
        {
            public static void AddValueToAllDataTableRows(DataTable dt, string column, string value)
            {
                try
                {
                    // An expression column is computed for every row, existing and future. An
                    // unknown column or an invalid expression throws here and leaves the table
                    // unchanged.
                    dt.Columns[column].Expression = value;
                }
                catch (Exception ex)
                {
                    var exMes = ex.Message;
                }
            }
            /// <summary>
            /// Inserts one log row into the table named after the type argument's simple name. The
            /// result is whatever string Database.ExecuteQuery returns.
            /// </summary>
            public static string AddActionLogToDb<ActionLogT>(DbContext db, string title, string value, string user, string log)
            {
                var tableName = typeof(ActionLogT).Name;
                // The date is stored as eight digits, year then month then day, taken from the
                // local clock.
                var date = DateTime.Now.ToString("yyyyMMdd");
                // Each text value is placed inside single quotes after EscapeSqlValue. A null
                // value concatenates as an empty string.
                var script = @"insert into " + tableName + " (title,[date],value,[user],[log]) values ( '" +
                EscapeSqlValue(title) + "','" + date + "' , '" + EscapeSqlValue(value) + "' , '" + EscapeSqlValue(user) + "', '" + EscapeSqlValue(log) + "');";
                return Database.ExecuteQuery(db, script);
            }

            /// <summary>
            /// Doubles every single quote so the value stays inside its SQL string literal: it's
            /// becomes it''s. Null stays null.
            /// </summary>
            private static string EscapeSqlValue(string text)
            {
                return text?.Replace("'", "''");
            }

        }
    }
}
