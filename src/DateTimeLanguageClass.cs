/*
 * Shows a live clock or an elapsed-time readout in a WinForms control, and offers static helpers
 * for date parsing and formatting and for the keyboard input language. The start methods share one
 * timer and one target control, so only the last started display updates. Each start method stops
 * and replaces the previous timer.
 */
namespace RALLAZO
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;

    using System.Threading.Tasks;
    using System.Windows.Forms;

    public class DateTimeLanguageClass {
        private Control control_to_show_time;
        private Timer timer = null;
        /// <summary>
        /// Never reset, so elapsed time builds up across calls to StartStopWatch.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// The one-second WinForms timer raises Tick on the UI thread; the lambda captures the
        /// format choices for every tick.
        /// </summary>
        public void StartTimer(Control control , TimeFormat time_format, string custom_time_format = null) {
            timer?.Stop();
            timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += (sender, e) => timer_Tick(sender, e, time_format, custom_time_format);
            timer.Enabled = true;
            control_to_show_time = control;
        }

        public void StartStopWatch(Control control , TimeFormat time_format, string custom_time_format = null)
        {
            // Start resumes from the stopwatch's current elapsed value rather than from zero.
            stopwatch.Start();
            timer?.Stop();
            timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += (sender, e) => stopwatch_Tick(sender, e, time_format, custom_time_format);
            timer.Enabled = true;
            control_to_show_time = control;
        }
        private void timer_Tick(object sender, EventArgs e, TimeFormat show_type, string custom_time_format)
        {
            switch (show_type) {
                case TimeFormat.Full:
                    control_to_show_time.Text = DateTime.Now.ToString();
                    break;
                case TimeFormat.Long:
                    control_to_show_time.Text = DateTime.Now.ToLongTimeString();
                    break;
                case TimeFormat.Short:
                    control_to_show_time.Text = DateTime.Now.ToShortTimeString();
                    break;
                case DateTimeLanguageClass.TimeFormat.Custom:
                    // A null custom format falls back to the default ToString form of the current
                    // time.
                    control_to_show_time.Text = (custom_time_format == null) ? DateTime.Now.ToLocalTime().ToString() : DateTime.Now.ToString(custom_time_format);
                    break;
            }
        }

        private void stopwatch_Tick(object sender, EventArgs e , TimeFormat show_type, string custom_time_format)
        {
            TimeSpan ts = stopwatch.Elapsed;
            // Shows minutes, seconds and truncated hundredths without hours: an elapsed time of
            // 1:02:03.456 displays as "02:03.45".
            string elapsedTime = ts.ToString(@"mm\:ss\.ff");
            control_to_show_time.Text = elapsedTime;

        }

        public enum TimeFormat {
            Full,
            Long,
            Short,
            Custom
        }
        public static string DateTimeToSring(DateTime? dt , string format) {
            // The cast throws if dt is null.
            return ((DateTime)dt).ToString(format);
        }
        public static string GetCurrentKeyboardShort()
        {
            return InputLanguage.CurrentInputLanguage.Culture.Name;
        }
        
        public static string ChangeKeyboardAltShift() {
            // "%+" sends Alt+Shift; the culture name is read immediately after SendWait returns.
            SendKeys.SendWait("%+");
            return GetCurrentKeyboardShort();

        }

        public static DateTime? TryGetDateTimeValue(string datetime_string) {
            DateTime tuang;
            // Parses with the current culture and returns null rather than throwing.
            if (!DateTime.TryParse(datetime_string, out tuang)) {
                return null;
            }
            return tuang;


        }
        public static async Task SleepNotBlockUI(int milisecond) {
        await Task.Delay(milisecond);
        }
        public static bool CheckStringdateFormat(string input , string format) {
            DateTime dateTime;
            // The input must match format exactly under the invariant culture.
            bool isValid = DateTime.TryParseExact(input, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime);
            return isValid;
        }
        public static DateTime SetDateTimeFormat(DateTime? date, string format)
        {
            // Formatting and then parsing back with the current culture drops any part the format
            // leaves out; with "yyyy-MM-dd" the time becomes midnight. A null date throws.
            var dd = ((DateTime)date).ToString(format);
            var d = DateTime.Parse(dd);
            return d;
        }

    }
}
