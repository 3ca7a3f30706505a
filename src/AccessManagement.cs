/*
 * Reads, alters and writes Access databases through OLE DB, and drives a bulk SMS send from an
 * Access table. Each database call builds its own connection string from the provider and file
 * path, opens a fresh connection and disposes it when the method ends, so no connection is shared
 * between calls. Loading helpers either reuse the file name already held by an OpenFileDialog or
 * ask the user for an .accdb file, read the whole table, then compare its headers against an
 * expected list before handing the table on. The SMS path adds status and error columns, trims and
 * screens mobile numbers, reads the rows not yet marked OK and hands them with the send settings
 * to a parallel runner, whose worker posts each message over HTTP and writes the outcome back by
 * row ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using static RALLAZO.WinTools;

namespace RALLAZO
{


    /// <summary>
    /// Holds only static helpers and nested types, so there is no instance state to set up or share
    /// between calls.
    /// </summary>
    public class AccessManagement
    {


        /// <summary>
        /// Returns null when the user cancels the dialog or the table read returns null. Otherwise
        /// it returns the table even when the header check fails; in that case the grid keeps its
        /// old data source and the check message is shown instead.
        /// </summary>
        public static System.Data.DataTable LoadDGVFromAccess(
            OpenFileDialog ofDialog,
            Label lblFileName,
            KeyValue.DataTableHeaderCheckType check_type, string[] main_headers,
            DataGridView dgv,
            Label lblCount,
            string table_name)
        {

            try
            {
                // A file name left over from an earlier call is reused as is; the dialog only
                // opens when that name does not point to an existing file.
                if (!System.IO.File.Exists(ofDialog.FileName))
                {
                    ofDialog.Filter = "Access files|*.accdb";
                    if (ofDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || ofDialog.FileName == "") return null;
                    lblFileName.Text = ofDialog.FileName;
                }

                DataTable dt = AccessManagement.GetDataTableFromAccess(ofDialog.FileName, table_name);
                if (dt == null) return null;
                var check_message = KeyValue.CheckDataTableHeaders(dt, main_headers, check_type);
                // The header checker signals success by returning the literal string "true"; any
                // other string is a message meant for the user.
                if (check_message == "true")
                {                  
                    if (dgv != null)
                    {
                        dgv.DataSource = dt;
                        // RowCount is read from the grid after binding, so it counts what the grid
                        // shows, which includes the new-row placeholder when the grid allows
                        // adding rows.
                        if (lblCount != null)
                            lblCount.Text = dgv.RowCount.ToString();
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(check_message);
                }
                // Clearing the name makes the next call open the dialog again instead of silently
                // reloading the same file.
                ofDialog.FileName = "";
                return dt;
            }
            catch (Exception ex)
            {
                // The message box only informs the user; the exception is rethrown afterwards, so
                // callers still have to handle it.
                System.Windows.Forms.MessageBox.Show("LoadDGVFromAccess " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same dialog and header check as LoadDGVFromAccess but with no controls touched: a
        /// cancelled dialog or a failed check just yields null with no message, and the dialog's
        /// file name is left in place, so a second call reuses the same file without asking.
        /// </summary>
        public static System.Data.DataTable GetDataTableFromAccess(
            
            OpenFileDialog ofDialog,
          string[] main_headers,
          KeyValue.DataTableHeaderCheckType check_type,
            string table_name,
            string provider = "Microsoft.ACE.OLEDB.12.0"
            )
        {
            if (!System.IO.File.Exists(ofDialog.FileName))
            {
                ofDialog.Filter = "Access files|*.accdb";
                if (ofDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || ofDialog.FileName == "") return null;
            }
            string file_full_path = ofDialog.FileName;
            DataTable dt = AccessManagement.GetDataTableFromAccess(file_full_path, table_name, provider);
            if (dt == null) return null;
            var check_message = KeyValue.CheckDataTableHeaders(dt, main_headers, check_type);
            if (check_message != "true")
            {
                return null;
            }
            return dt;
        }
        /// <summary>
        /// Reads every row and column of the named table into a new DataTable. The table name is
        /// placed straight into the SQL text, so it must be a valid Access identifier, bracketed
        /// when it contains spaces.
        /// </summary>
        public static System.Data.DataTable GetDataTableFromAccess(string file_full_path, string table_name,
             string provider = "Microsoft.ACE.OLEDB.12.0"
            )
        {
            // With the default provider and a path C:\data\list.accdb this yields "Provider =
            // Microsoft.ACE.OLEDB.12.0; Data Source = C:\data\list.accdb".
            string _connectionString = "Provider = " + provider + "; Data Source = " + file_full_path;
            string _query = "Select * from " + table_name;
            using OleDbConnection _connection = new OleDbConnection(_connectionString);

            OleDbCommand _command = new OleDbCommand(_query, _connection);
            _connection.Open();
            _command.CommandType = CommandType.Text;
            OleDbDataAdapter _dataAdapter = new OleDbDataAdapter(_command);
            DataTable dt = new DataTable();
            _dataAdapter.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Fetches at most one row only to learn the column names and types. Failures while filling
        /// are shown and yield null, but the connection is opened before the try, so a missing file
        /// or provider still throws to the caller.
        /// </summary>
        public static DataColumnCollection GetTableHeadersFromAccess(string file_full_path, string table_name,
            string provider = "Microsoft.ACE.OLEDB.12.0")
        {
            string _connectionString = "Provider = " + provider + "; Data Source = " + file_full_path;
            string _query = "Select top 1 * from " + table_name;
            using OleDbConnection _connection = new OleDbConnection(_connectionString);

            OleDbCommand _command = new OleDbCommand(_query, _connection);
            _connection.Open();
            _command.CommandType = CommandType.Text;
            OleDbDataAdapter _dataAdapter = new OleDbDataAdapter(_command);
            DataTable dt = new DataTable();
            try
            {
                _dataAdapter.Fill(dt);
                var retrun_value = dt.Columns;
                return retrun_value;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
            
        }

        /// <summary>
        /// Adds one column of the Access type given by type_enum and returns what ExecuteNonQuery
        /// reports for the ALTER TABLE statement.
        /// </summary>
        public static int AddColumnToAccess(string column_name,
            string table_name,
            AccessDataType type_enum,
            string file_full_path,
            string provider = "Microsoft.ACE.OLEDB.12.0")
        {
            var columns = AccessManagement.GetTableHeadersFromAccess(file_full_path, table_name, provider);
            if (columns == null) return -1;
            // Returns -1 without running any SQL when the headers cannot be read or the column
            // already exists, so calling this again is harmless.
            if (!columns.Contains(column_name))
            {
                // Whatever text GetEnumDescription gives for the enum value is placed after the
                // column name as the Access type.
                string access_type = ClassManagement.GetEnumDescription(type_enum);
                string _query = "alter table " + table_name + " add " + column_name + " " + access_type;
               
                return AccessManagement.ExecuteToAccess(_query, file_full_path, null, provider);
            }
            return -1;
        }

        /// <summary>
        /// Plain holder pairing a table name with an index name.
        /// </summary>
        public class AccessSchema
        {
            public string TABLE_NAME { get; set; }
            public string INDEX_NAME { get; set; }
        }
        /// <summary>
        /// Each member's Description holds the Access SQL type text for ALTER TABLE; the numeric
        /// values start at 1, so default(AccessDataType), which is 0, matches no member.
        /// </summary>
        public enum AccessDataType
        {
            [System.ComponentModel.DescriptionAttribute("Text")]
            nvarcharmax=1,
            [System.ComponentModel.DescriptionAttribute("Integer")]
            integer=2,
            [System.ComponentModel.DescriptionAttribute("Long")]
            longinteger=3,
             [System.ComponentModel.DescriptionAttribute("Double")]
            doublenumber=4,
            [System.ComponentModel.DescriptionAttribute("AUTOINCREMENT PRIMARY KEY")]
            autonumberlong=5,
             [System.ComponentModel.DescriptionAttribute("DATETIME")]
             datetime = 6,
             [System.ComponentModel.DescriptionAttribute("YESNO")]
             YESNO = 7,
        }

        /// <summary>
        /// Shows a modal grid of row counts grouped by the status column, e.g. statuses OK, OK and
        /// BadRequest give the rows (OK, 2) and (BadRequest, 1) in a column named cont. The call
        /// blocks until the dialog closes and then returns the closed dialog.
        /// </summary>
        public static Modal ReportFromAccess(string path,string status_column= "status",string table="table1",string title="وضعیت ارسال")
        {
            string query = "select "+ status_column + ", count(*) as cont from " + table + " group by "+ status_column ;
            var dt = SqlQueryFromAccess(path, query);
            DataGridView dgv = new DataGridView();
            dgv.DataSource = dt;
            // Each click on the grid reruns the same query and rebinds, refreshing the counts from
            // the file; if the file has gone missing the query returns null and the grid is
            // emptied.
            dgv.Click += delegate (object se, EventArgs de)
            {
                dt = SqlQueryFromAccess(path, query);
                dgv.DataSource = dt;
             
            };
            WinTools.Modal dialog = new WinTools.Modal( dgv, title, dgv.Width, dgv.Height);
            dialog.ShowDialog();
            return dialog;
        }

        /// <summary>
        /// Runs one non-query statement on its own connection and returns its result. OLE DB binds
        /// parameters by position rather than by name, so the order of the parameters array must
        /// match the order of the placeholders in the SQL.
        /// </summary>
        public static int ExecuteToAccess(string query, string file_full_path, OleDbParameter[] parameters = null,
            string provider = "Microsoft.ACE.OLEDB.12.0")
        {
            string _connectionString = "Provider = " + provider + "; Data Source = " + file_full_path;
            using (OleDbConnection _connection = new OleDbConnection(_connectionString))
            {
                OleDbCommand _command = new OleDbCommand(query, _connection);
                if (parameters != null)
                {
                    // An OleDbParameter can belong to only one command's collection at a time, so
                    // callers build a new array for every call, as the SMS worker does per row.
                    _command.Parameters.AddRange(parameters);
                }
                _connection.Open();
                _command.CommandType = CommandType.Text;
                var result = _command.ExecuteNonQuery();

                return result;
            }
        }

        /// <summary>
        /// Runs an arbitrary query and returns its rows. A missing file shows the path in a message
        /// box and returns null, as does a failure during Fill; a failing Open sits outside the try
        /// and throws.
        /// </summary>
        public static System.Data.DataTable SqlQueryFromAccess(string file_full_path, string query,

            string provider = "Microsoft.ACE.OLEDB.12.0")
        {
            if (!System.IO.File.Exists(file_full_path))
            {
                MessageBox.Show("error ! "+ file_full_path);
                return null;
            }
            
            string _connectionString = "Provider = " + provider + "; Data Source = " + file_full_path;
            using OleDbConnection _connection = new OleDbConnection(_connectionString);

            OleDbCommand _command = new OleDbCommand(query, _connection);
            _connection.Open();
            _command.CommandType = CommandType.Text;
            OleDbDataAdapter _dataAdapter = new OleDbDataAdapter(_command);
            DataTable dt = new DataTable();
            try
            {
                _dataAdapter.Fill(dt);
                return dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
            
        }

        /// <summary>
        /// Demands an exact set match, compared case-sensitively: every table column must appear in
        /// main_headers and every expected header must exist. The first mismatch wins, e.g. columns
        /// {ID, mobile, note} against {ID, mobile, text} report "note is not valid." before the
        /// missing text is checked. Column order and duplicates in main_headers do not matter.
        /// </summary>
        public static string CheckAccessHeaders(DataTable dt, string[] main_headers)
        {
            List<string> headers = new List<string>();
            foreach (DataColumn dc in dt.Columns)
            {
                headers.Add(dc.ColumnName);
            }
            foreach (var item in headers)
            {
                // Pumps the message loop on each header so the window keeps repainting during the
                // check; other UI events can also run at this point.
                System.Windows.Forms.Application.DoEvents();
                if (!main_headers.Contains(item))
                {
                    return item + " is not valid.";
                }
            }
            foreach (var item in main_headers)
            {
                System.Windows.Forms.Application.DoEvents();
                if (!headers.Contains(item))
                {
                    return "file does not have column: " + item;
                }
            }

            return "true";
        }

        /// <summary>
        /// Always uses the ACE 12.0 provider and discards the result, e.g. ("ix_mobile", "mobile",
        /// "table1", path) runs "CREATE INDEX ix_mobile ON table1(mobile)".
        /// </summary>
        public static void CreateIndex(string index_name, string column_name, string table_name, string file_full_path)
        {
            AccessManagement.ExecuteToAccess("CREATE INDEX " + index_name + " ON " + table_name  +"("+ column_name + ")", file_full_path,null ,"Microsoft.ACE.OLEDB.12.0");
        }

        /// <summary>
        /// Row shape for the send; the property names mirror the column names ID, mobile, text and
        /// status used in this file's SQL.
        /// </summary>
        public class SendSms
        {
            public long ID { get; set; }
            public string mobile { get; set; }
            public string text { get; set; }
            public string status { get; set; }
        }
        /// <summary>
        /// The setup statements run in a fixed order before any row is read: both columns must
        /// exist before the updates that write them, and the trim must run before the empty-string
        /// check so numbers made only of spaces are caught. Rows marked OK here are left out by the
        /// filter below and never sent.
        /// </summary>
        public static void SendSmsFromAccess(string access_file_name, string table_name,int paralel,bool text_from_file,string static_content,Action<Exception> error_call, Action final_call_back, string api_key,Label progress_label)
        {
            AddColumnToAccess("status", table_name, AccessDataType.nvarcharmax, access_file_name);
            AddColumnToAccess("error", table_name, AccessDataType.nvarcharmax, access_file_name);
            AccessManagement.ExecuteToAccess("update " + table_name+ " set mobile=Trim(mobile)", access_file_name, null, "Microsoft.ACE.OLEDB.12.0");
            AccessManagement.ExecuteToAccess("update "+ table_name + " set status='OK', error='mobile is null'  where mobile is null", access_file_name, null, "Microsoft.ACE.OLEDB.12.0");
            AccessManagement.ExecuteToAccess("update "+ table_name + " set status='OK', error='mobile is null'  where mobile =''", access_file_name, null, "Microsoft.ACE.OLEDB.12.0");
            DataTable dt = AccessManagement.GetDataTableFromAccess(access_file_name, table_name);
            List<SendSms> items = Convertor.ConvertDataTableToList<SendSms>(dt);
            // Keeps every row whose status is not exactly OK, including null and earlier HTTP
            // failures such as BadRequest, so a rerun sends only unsent and failed rows.
            List<SendSms> list= items.Where(x=>x.status==""|| x.status!= "OK").ToList();

            // The trailing arguments reach the worker as args[0] to args[4] in this exact order:
            // table name, file, text_from_file, static_content, api_key; changing the order here
            // means changing the casts in ParallelAccessSendSms too.
            ActionManagement.MethodCall.Parallel.ParallelCall<SendSms>(list, paralel.ToString(), ParallelAccessSendSms, null, error_call, final_call_back, progress_label, table_name,access_file_name,text_from_file,static_content,api_key);
        }

        /// <summary>
        /// Worker body for one list of rows: posts each row as JSON with cell_no and content,
        /// reports one progress step per row, and writes the HTTP status name into status and, when
        /// it is not OK, the response body into error.
        /// </summary>
        private static void ParallelAccessSendSms(List<SendSms> list, System.ComponentModel.BackgroundWorker worker, params object[] args)
        {
            string table_name = args[0].ToString();
            string file_name = args[1].ToString();
            bool db_text = (bool)args[2];
            string static_text = args[3].ToString();
            string api_key = args[4].ToString();
            // In db_text mode only the first row's text is checked; a blank first text skips the
            // whole list, while blank text on later rows is still posted.
            if (db_text)
            {
                // An empty share has no first item and sends nothing.
                if (string.IsNullOrWhiteSpace(list.FirstOrDefault()?.text)) return;
            }
            else
                if (string.IsNullOrWhiteSpace(static_text)) return;


            
            // api_key is used as a path segment, not a header: with key k the post goes to
            // k/admin/ext-service/send_sms, resolved against the base address, which ends with a
            // slash so the relative path is appended to it.
            string url = api_key + "/admin/ext-service/send_sms";
            // One client serves the whole list and its requests go out one at a time, because each
            // .Result blocks this worker thread until the response arrives.
            var client = new HttpClient();
            client.BaseAddress = new Uri("https://app.sms-gateway.example/v2/b2b-api/");
            foreach (SendSms item in list)
            {
                // Cancellation is checked only between rows, so a request already in flight
                // finishes and its row is still written.
                if (worker.CancellationPending)
                {
                    return;
                }
                
                Dictionary<string, object> req_data = new Dictionary<string, object>();
                string mobile = item.mobile;
                // A ten-digit number gets a leading zero, e.g. 9121234567 becomes 09121234567;
                // other lengths pass unchanged. Length needs a non-null mobile, which holds
                // because setup marks null and blank numbers OK so they never reach this loop.
                if(mobile.Length==10)
                    mobile = "0" + mobile;
                req_data["cell_no"] = mobile;
                req_data["content"] = db_text?item.text: static_text; //text is the column existance in the access table

                var response = client.PostAsJsonAsync(url, req_data).Result;

                // The body is read for every response but stored only when the status is not OK.
                string error = response.Content.ReadAsStringAsync().Result;
                worker.ReportProgress(1);

                string query="";
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // status stores the enum name of the status code, so success is written as OK,
                    // exactly the value the selection filter skips on the next run; failures store
                    // names such as BadRequest and are picked up again.
                    query = string.Format("update {0} set status='{1}'  where ID={2}", table_name, response.StatusCode, item.ID);
                }
                else
                {
                    query = string.Format("update {0} set status='{1}', error=@error  where ID={2}", table_name, response.StatusCode, item.ID);

                }
                OleDbParameter[] op = new OleDbParameter[1]
                        {
                            new OleDbParameter("@error",error)
                        };
                AccessManagement.ExecuteToAccess(query, file_name, op, "Microsoft.ACE.OLEDB.12.0");
            }
        }


        private static void ParallelAccessSendSmsCix(List<SendSms> list, System.ComponentModel.BackgroundWorker worker, params object[] args)
        {
            string table_name = args[0].ToString();
            string file_name = args[1].ToString();
            bool db_text = (bool)args[2];
            string static_text = args[3].ToString();
            string api_key = args[4].ToString();
            if (db_text)
            {
                if (string.IsNullOrWhiteSpace(list.FirstOrDefault()?.text)) return;
            }
            else
                if (string.IsNullOrWhiteSpace(static_text)) return;


            foreach (SendSms item in list)
            {
                if (worker.CancellationPending)
                {
                    return;
                }
                
                Dictionary<string, object> req_data = new Dictionary<string, object>();
                string mobile = item.mobile;
                if(mobile.Length==10)
                    mobile = "0" + mobile;
                req_data["cell_no"] = mobile;
                req_data["content"] = db_text?item.text: static_text; //text is the column existance in the access table


                var response = new HttpResponseMessage();

                string error = "";
                worker.ReportProgress(1);

                string query="";
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    query = string.Format("update {0} set status='{1}'  where ID={2}", table_name, response.StatusCode, item.ID);
                }
                else
                {
                    query = string.Format("update {0} set status='{1}', error=@error  where ID={2}", table_name, response.StatusCode, item.ID);

                }
                OleDbParameter[] op = new OleDbParameter[1]
                        {
                            new OleDbParameter("@error",error)
                        };
                AccessManagement.ExecuteToAccess(query, file_name, op, "Microsoft.ACE.OLEDB.12.0");
            }
        }
    }
}
