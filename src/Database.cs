/*
 * Runs raw SQL against SQL Server and SQLite databases and shows the results in WinForms grids and
 * dialogs. Most helpers build SQL text by joining table, column and value strings, then run it
 * either through an Entity Framework 6 DbContext (routed through SqlQuery or ExecuteQuery, which
 * catch errors and show them in a message box) or through a fresh SqlConnection filled into a
 * DataSet. Connection strings are read from and written back to the executable's config file, and
 * GetSqlInstance probes the local SQL Server instances listed in the registry. SqliteEF keeps one
 * connection and one command: each operation first writes CommandText and parameters, then Select
 * or SaveChange runs whatever the command holds. Backup and Restore copy a file picked in a dialog
 * and report progress to a bar or a label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using static RALLAZO.WinTools;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using System.Data.SqlClient;
using System.Collections;
using DbContext = System.Data.Entity.DbContext;

namespace RALLAZO
{
    /// <summary>
    /// Nearly every member is static; an instance is only needed for UpdateConnectionString, which
    /// calls the inherited ControlLoader, and the type can be used in a using block, as
    /// UpdateConnectionStringAndRestart does.
    /// </summary>
    public class Database : ControlLoad
    {
        /// <summary>
        /// Builds Entity Framework Core options for SQL Server, reading the connection string from
        /// configuration under the key passed in, and hands them to ClassManagement.CreateInstance
        /// to build the context. This is the only method here that uses the EF Core context type;
        /// every other method takes the EF6 DbContext named in the alias at the top.
        /// </summary>
        public static TContext CreateContext<TContext>(IConfiguration configuration, string DbConfugrationValue) where TContext : Microsoft.EntityFrameworkCore.DbContext
        {
            var options = new DbContextOptionsBuilder<TContext>()
                .UseSqlServer(configuration[DbConfugrationValue])
                .Options;

            var context = ClassManagement.CreateInstance<TContext>(options);

            return context;
        }

        public Database()
        {

        }

        public Database(Button btn):base(btn)
        { 
        }

        ////////////////////////////////////////////////////////////////////////
        ///////////// helper methods
        public static WinTools.Modal ReportFromSqlServerTB(DbContext db, string table,string status_column="status", string title= "وضعیت ارسال")
        {
            // With the defaults and table Requests this gives "select status, count(*) as cont
            // from Requests group by status". Rows map to ReportTBClass by column name, so the
            // grouped column fills the status property only when it is named status.
            string Query = "select " + status_column + ", count(*) as cont from " + table + " group by "+ status_column;
            List<ReportTBClass> dt = SqlQuery<ReportTBClass>(db, Query).ToList();

            DataGridView dgv = new DataGridView();

            dgv.DataSource = dt;

            // Each click on the grid runs the grouping query again and rebinds it, so the counts
            // refresh while the dialog is open.
            dgv.Click += (se, de) =>
            {
                dt = SqlQuery<ReportTBClass>(db, Query);
                dgv.DataSource = dt;
            };

            // The modal is built around the grid at the grid's current size and shown with
            // ShowDialog before it is returned to the caller.
            WinTools.Modal m = new WinTools.Modal(dgv, title, dgv.Width, dgv.Height);
            m.ShowDialog();
            return m;
        }

        /// ////////////////////////////////////////////////////////////////////////
        ///////////// CRUD methods

        #region /--crud methods
        public static void UpdateDgvCellValueToDb<EntityT>(DataGridView dgv, int row_index, string primary_column, string update_column, DbContext db)
        {
            // write update column value back to sliste
            var value_for_update_field = dgv.Rows[row_index].Cells[update_column].Value.ToString();
            // Unboxing with a (long) cast needs the cell to hold a boxed long exactly; an int or
            // decimal in the key cell throws InvalidCastException.
            var value_for_primary_key_id = (long)dgv.Rows[row_index].Cells[primary_column].Value;

            // The table name is the entity class name, so the class must be named like the table.
            // Example: EntityT Customer, update column Name holding O'Neil, key column Id holding
            // 7 gives "update Customer set Name = 'O''Neil' where Id = 7"; the doubled quote keeps
            // the value inside the literal.
            var TableName = typeof(EntityT).Name;
            String query = "update " + TableName + " set " + update_column + " = '" + value_for_update_field?.Replace("'", "''") + "'" +
                            " where " + primary_column + " = " + value_for_primary_key_id;

            // Failures are shown by ExecuteQuery in a message box and are not thrown, so this
            // method returns normally even when the update fails.
            ExecuteQuery(db, query);

        }

        /// <summary>
        /// Loads every entity of the set and marks each one as deleted; nothing is written until
        /// the caller calls SaveChanges on the same context.
        /// </summary>
        public static void EntityRemoveAll<EntityType>(DbContext db) where EntityType : class
        {
            foreach (EntityType d in db.Set<EntityType>())
            {
                db.Set<EntityType>().Remove(d);
            }
        }

        /// <summary>
        /// SaveChanges runs at once, so any other changes already pending on this context are
        /// written together with the new entity.
        /// </summary>
        public static void EntityAdd<EntityType>(DbContext db, EntityType instance) where EntityType : class
        {
            db.Set<EntityType>().Add(instance);

            db.SaveChanges();
        }

        /// <summary>
        /// The SQL must return columns whose names match the entity's properties; the results come
        /// back as entities of the set, not as plain rows.
        /// </summary>
        public static List<EntityType> EntitySelect<EntityType>(DbContext db, string sql) where EntityType : class
        {
            var result = db.Set<EntityType>().SqlQuery(sql).ToList();

            return result;
        }


        /// <summary>
        /// Opens its own SqlConnection from the given string rather than using a DbContext. Returns
        /// an empty string on success, or the exception message, in which case the grid keeps its
        /// old data source.
        /// </summary>
        public static string ShowTableInDatagridview(string sql,DataGridView dgv, string connection_string)
        {
            string message = string.Empty;

            try
            {
                SqlConnection cnn = new SqlConnection(connection_string);
                SqlCommand cmd = new SqlCommand(sql, cnn);
                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                DataSet G = new DataSet();
                // The adapter opens and closes the connection itself during Fill. A statement that
                // returns no result set leaves the DataSet without tables, so Tables[0] throws and
                // the message is returned.
                da1.Fill(G);

                DataTable dt = G.Tables[0];

                dgv.DataSource = dt;
            }
            catch(Exception ex)
            {
                message = ex.Message;
            }

            return message;
        }


        /// <summary>
        /// Lists the tables of a SQLite database from sqlite_master; its columns type, name,
        /// tbl_name, rootpage and sql map onto SqliteShowTablesFiled. On error the message is shown
        /// and an empty list comes back.
        /// </summary>
        public static List<SqliteShowTablesFiled> ShowTablesInSQLiteDB( DbContext db)
        {
            List<SqliteShowTablesFiled> lst = new List<SqliteShowTablesFiled>();

            string sql = @"SELECT * FROM sqlite_master WHERE type='table' ";

            try
            {
                lst = SqlQuery<SqliteShowTablesFiled>(db, sql);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return lst;
        }





        /// <summary>
        /// The extra text is appended right after the base query, so it must carry its own WHERE
        /// keyword, for example "where TABLE_SCHEMA = 'dbo'". Returns an empty string on success or
        /// the exception message.
        /// </summary>
        public static string ShowTablesInSQLDB(string connection_string, ref DataTable dt, string where_cluase=null)
        {
            var query = @"SELECT table_name FROM INFORMATION_SCHEMA.TABLES   ";

            if (!string.IsNullOrWhiteSpace(where_cluase))
                query += where_cluase;

            string message = string.Empty;

            try
            {
                SqlConnection cnn = new SqlConnection(connection_string);
                SqlCommand cmd = new SqlCommand(query, cnn);
                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                DataSet G = new DataSet();
                da1.Fill(G);

                // When the caller passes an existing table, the new rows are merged into it so
                // several calls can collect into one table; with null, dt is replaced by the
                // fetched table.
                if (dt != null)
                    dt.Merge(G.Tables[0]);
                else
                    dt = G.Tables[0];

            }
            catch (Exception ex)
            {
                message = ex.Message;
            }

            return message;
        }



        /// <summary>
        /// Creates a table whose only typed column is a bigint identity key, then adds one
        /// nvarchar(max) column per grid column header. Example: table Imp, key Id, headers Title
        /// and City give "CREATE TABLE Imp ( Id bigint IDENTITY(1,1) PRIMARY KEY)" and then "alter
        /// table Imp add  [Title] nvarchar(max)  ,[City] nvarchar(max) ".
        /// </summary>
        public static List<string> AddTableToDB(DbContext db, string table_name, DataGridView dataGridView1, bool overwrite, string key_col)
        {

            String table = table_name;
            if (overwrite)
            {
                // Without overwrite, an existing table makes the CREATE TABLE below throw, and
                // nothing here catches it.
                DropSQlObjIfExists(db, table_name);
            }



            string query = @"CREATE TABLE " + table + @" ( " + key_col + " bigint IDENTITY(1,1) PRIMARY KEY)";
            db.Database.ExecuteSqlCommand(query);

           

            List<string> lst_columns = new List<string>();
            foreach (DataGridViewColumn col in dataGridView1.Columns)
            {
                lst_columns.Add(col.HeaderText);
            }

            List<string> lst_fields = new List<string>();

            foreach (string str_col in lst_columns)
            {

                // Headers are wrapped in square brackets so names with spaces or reserved words
                // stay valid column names.
                lst_fields.Add("[" + str_col + @"] nvarchar(max) ");
            }
            string str_comma_seperated = String.Join(" ,", lst_fields);


            query = @"alter table " + table + @" add  " + str_comma_seperated;


            db.Database.ExecuteSqlCommand(query);
            db.SaveChanges();

            // The header list is returned in grid column order, the same order InserRowToTable
            // uses for its column list.
            return lst_columns;
        }

        /// <summary>
        /// The 'U' type limits the check to user tables, so a view or other object with the same
        /// name is not dropped.
        /// </summary>
        public static int DropSQlObjIfExists(DbContext db, string obj_name)
        {
            string query = @" IF OBJECT_ID('" + obj_name + "', 'U') IS NOT NULL DROP TABLE " + obj_name + "; ";
            var affect = db.Database.ExecuteSqlCommand(query);
            return affect;
        }


        /// <summary>
        /// Inserts one row per grid row. Grid headers become bracketed column names, followed by
        /// the other_value keys as written. Each value gets the encoder prefix, by default N for
        /// Unicode literals. Example: headers Title and City, other_value {BatchId: 5}, row (abc,
        /// empty cell) gives "insert into T ([Title] ,[City] ,BatchId) values (N'abc' ,N'' ,
        /// N'5')". Returns the total rows affected.
        /// </summary>
        public static int InserRowToTable(DbContext db, string table_name, DataGridView dataGridView1, Dictionary<string, string> other_value,string encoder="N")
        {
            List<string> lst_columns = new List<string>();
            foreach (DataGridViewColumn col in dataGridView1.Columns)
            {
                lst_columns.Add("[" + col.HeaderText + "]");
            }
            if (other_value!=null)
                lst_columns.AddRange(other_value.Keys.ToList());


            string str_ddl_col = String.Join(@" ,", lst_columns);

            String query = "";
            int affect = 0;
            int t = dataGridView1.Rows.Count;
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                // The new-row placeholder of an editable grid holds no data and would insert an
                // empty row.
                if (row.IsNewRow) continue;
                List<string> ls_data = new List<string>();
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // A null cell becomes an empty string literal, not SQL NULL; quotes inside
                    // values are doubled.
                    ls_data.Add(cell.Value == null ? encoder+@"''" : encoder+@"'" + cell.Value.ToString()?.Replace("'", "''") + @"'");
                }


                string str_other_value = "";

                if (other_value != null)
                    str_other_value = " , "+ encoder+@"'" + String.Join(@"' , " + encoder + @"'", other_value.Values.Select(v => v?.Replace("'", "''")).ToList()) + @"'";

                var str_ddl_data = (String.Join(@" ,", ls_data)) + str_other_value;
                query = @"insert into " + table_name + @" (" + str_ddl_col + @") values (" + str_ddl_data + @")";
                affect += db.Database.ExecuteSqlCommand(query);
            }


            return affect;
        }



        /// <summary>
        /// Filters are joined with AND on equality, each value quoted with doubled single quotes.
        /// Example: filter {status: sent} on table T gives "select * from T where 1=1 and status=
        /// 'sent' ". Returns an empty string on success or the exception message.
        /// </summary>
        public static string SearchTable(DbContext db, string table_name, Dictionary<string,string> filter, DataGridView dgv, Label lblCount, string connection_string)
        {
            string message = string.Empty;


            List<string> filters = new List<string>();
            // The always-true 1=1 keeps the WHERE clause valid when the filter dictionary is
            // empty, so every row is returned.
            filters.Add("1=1");
            foreach (var kv in filter)
            {
                filters.Add(kv.Key + @"= '" + kv.Value?.Replace("'", "''") + "' ");
            }

            string where = " where " + string.Join(" and ", filters);

            string query = @"select * from " + table_name + where;

            try
            {
                SqlConnection cnn = new SqlConnection(connection_string);
                SqlCommand cmd = new SqlCommand(query, cnn);
                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                DataSet G = new DataSet();
                da1.Fill(G);

                DataTable dt = G.Tables[0];

                dgv.DataSource = dt;

                // The label shows the grid's row count after binding.
                lblCount.Text = dgv.Rows.Count.ToString();
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }


            return message;
        }

        /// <summary>
        /// Removes every row with DELETE and returns the number deleted; unlike TRUNCATE, DELETE
        /// does not reset an identity column in SQL Server.
        /// </summary>
        public static int TruncateTable(DbContext db, string table_name)
        {
            int count = db.Database.ExecuteSqlCommand("delete from " + table_name);
            db.SaveChanges();
            return count;
        }

        /// <summary>
        /// Returns null when the statement ran and the exception message when it failed, which is
        /// how CheckTableExists tells success from failure.
        /// </summary>
        public static string ExecuteQuery(DbContext db, string query)
        {
            string _result = null;
            int affect = 0;
            try
            {
                 affect = db.Database.ExecuteSqlCommand(query);
            }
            catch(Exception ex)
            {
                _result = ex.Message;
                // The count shown is still 0 here because the exception interrupted the
                // assignment.
                MessageBox.Show(affect.ToString() + " " + _result);
            }

            return _result;

        }

        /// <summary>
        /// sqlite_sequence keeps the last AUTOINCREMENT value per table. Example: seq 41 gives 42.
        /// A table with no entry, or a failed query (SqlQuery then returns an empty list), gives 1.
        /// </summary>
        public static long GetSqliteNewRowId(DbContext db, string table_name)
        {
            var sql = "SELECT seq FROM sqlite_sequence WHERE (name = '" + table_name?.Replace("'", "''") + "')";
            var lastId = SqlQuery<long>(db, sql);

            return lastId.Count == 0 ? 1 : lastId[0] + 1;
        }

        #endregion

        ////////////////////////////////////////////////////////////////////////
        ///////////// sql query execute methods
        
        public static List<SqlServerTableConstrain> ViewTableUniqueConstrains(DbContext db, SqlServerConstrainType constrain= SqlServerConstrainType.All)
        {

             // The enum name with underscores turned into spaces is the CONSTRAINT_TYPE text, so
             // PRIMARY_KEY filters on 'PRIMARY KEY'; All adds no filter. Rows map onto
             // SqlServerTableConstrain by column name.
             string sql = @"SELECT* FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS ";

            if (constrain != SqlServerConstrainType.All)
                sql += @" where CONSTRAINT_TYPE = '" + constrain.ToString().Replace("_"," ") + "'";

            List <SqlServerTableConstrain> result = SqlQuery<SqlServerTableConstrain>(db, sql);


            return result;
        }

        /// <summary>
        /// Runs a raw query and maps each row to OutputType, by column name for classes or as a
        /// single value for scalar types such as long. Errors never reach the caller: the message
        /// is shown and an empty list is returned, so callers cannot tell a failed query from an
        /// empty one.
        /// </summary>
        public static List<OutputType> SqlQuery<OutputType>(DbContext db, string query)
        {
            try
            {
                var dbScalarRaweSqlQuery = db.Database.SqlQuery<OutputType>(query);
                if (dbScalarRaweSqlQuery.Any())
                {
                    var items = dbScalarRaweSqlQuery.ToList();
                    return items;
                }
                else
                    return (new List<OutputType>());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return new List<OutputType>();
            }
        }

        ////////////////////////////////////////////////////////////////////////
        ///////////// connection string management
        public static string GetConnectionString(string conStrName)
        {

            // Opens the config file of the executable from disk instead of the cached
            // ConfigurationManager view, so it sees values saved by UpdateConnectionString. A name
            // that is not in the section makes the indexer return null and the next line throw.
            Configuration appConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var section=(ConnectionStringsSection)appConfig.GetSection(@"connectionStrings");
            var connectionString = section.ConnectionStrings[conStrName].ConnectionString;

            return connectionString;
        }

        public static string GetDataSourceOfConnectionString(string conStrName)
        {
            // Reads through the cached ConfigurationManager view, which UpdateConnectionString
            // refreshes after saving.
            ConnectionStringSettings connectionString = ConfigurationManager.ConnectionStrings[conStrName];

            if (connectionString == null || string.IsNullOrEmpty(connectionString.ConnectionString))
            {
                // A missing or empty entry returns this text in place of a data source, so callers
                // must check the content to spot it.
                string msg = "(RALLAZO)Fatal error: Missing connection string config file";
                return msg;
            }

            string connectionStringValue = connectionString.ConnectionString;
            // Expects an Entity Framework connection string with metadata, provider and provider
            // connection string parts. The inner provider string is parsed again to get the
            // server, for example ".\SQLEXPRESS" from "Data Source=.\SQLEXPRESS;Initial
            // Catalog=X".
            EntityConnectionStringBuilder connectionBuilder = new EntityConnectionStringBuilder(connectionStringValue);
            SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionBuilder.ProviderConnectionString);

            string dataSource = sqlConnectionStringBuilder.DataSource;
            
            return dataSource;
        }

        /// <summary>
        /// Writes the new connection string into the executable's config file and refreshes the
        /// cached section so later reads see it. Returns false when the saved value differs from
        /// the previous one and true when it was already the same.
        /// </summary>
        public bool UpdateConnectionString(string conStr, string conStrName,Control control_to_load=null)
        {
            if (control_to_load != null)
                ControlLoader(control_to_load, "connecting database...");

            bool result = true;


            Configuration appConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var section = (ConnectionStringsSection)appConfig.GetSection(@"connectionStrings");
            // The old value is read before the write so it can be compared afterwards; a name that
            // is not in the section makes this line throw.
            string connectionStringValue = section.ConnectionStrings[conStrName].ConnectionString;

            section.ConnectionStrings[conStrName].ConnectionString = conStr;
            appConfig.Save();


            ConfigurationManager.RefreshSection("connectionStrings");

            if (connectionStringValue != conStr)
                return false;

            return result;
        }

        /// <summary>
        /// Restarts the application only when the connection string actually changed, so the new
        /// value is picked up from a fresh process.
        /// </summary>
        public static void UpdateConnectionStringAndRestart(string conStr,string conStrName,Control control_to_load)
        {
            using (Database db = new Database())
            {
                var res = db.UpdateConnectionString(conStr, conStrName,control_to_load);

                if (!res)
                {
                    Application.Restart();
                    // Application.Restart starts a new instance; Environment.Exit then ends the
                    // current process at once instead of returning to the caller.
                    Environment.Exit(0);
                }
            }
        }






        ///////////// finde sql instance
        public enum GetSqlInstanceResult
        {
            /// <summary>
            /// OK means a connection opened; SqlException and Exception report how the last
            /// instance failed; InstanceNotFound means the loop ran out without a result.
            /// </summary>
            OK,
            SqlException,
            Exception,
            InstanceNotFound,
        }

        /// <summary>
        /// Tries each local instance with Windows authentication and the given catalog, and returns
        /// at the first one that opens. data_source is set only on success, while connection_str
        /// keeps the last string tried. ex starts as an empty Exception, so it is never null.
        /// Example: instances "." and ".\SQLEXPRESS"; "." fails with some other SqlException
        /// number, ".\SQLEXPRESS" is still left, so the loop goes on, opens it and returns OK with
        /// data_source ".\SQLEXPRESS".
        /// </summary>
        public static GetSqlInstanceResult GetSqlInstance(string db_name, out string data_source, out string connection_str, out Exception ex)
        {
            data_source = "";
            connection_str = "";
            ex = new Exception();
            // A second copy of the instance list tracks which instances are still untried; the
            // loop reads the registry again for its own list.
            var lst_inst = SqlServerInstances.ListLocalSqlInstances().ToList();

            foreach (var inst_name in SqlServerInstances.ListLocalSqlInstances().ToList())
            {
                SqlConnectionStringBuilder connstrBuilder = new SqlConnectionStringBuilder();
                connstrBuilder.DataSource = inst_name;
                connstrBuilder.InitialCatalog = db_name;
                connstrBuilder.IntegratedSecurity = true;

                connection_str = connstrBuilder.ConnectionString;

                using (SqlConnection conn = new SqlConnection(connection_str))
                {
                    try
                    {
                        // The instance is removed before Open, so in the handlers Any() says
                        // whether other instances are left to try.
                        lst_inst.Remove(inst_name);
                        conn.Open();
                        data_source = inst_name;
                        return GetSqlInstanceResult.OK;
                    }
                    catch (SqlException s)
                    {
                        ex = s;
                        // These two error numbers always move on; if they happen on the last
                        // instance the loop ends and InstanceNotFound is returned.
                        if ((s.Number == 2) || (s.Number == 1225))
                        {

                            continue;
                        }
                        else
                        {
                            // Any other SQL error moves on while untried instances remain, and is
                            // reported only when it happens on the last one.
                            if (lst_inst.Any())
                                continue;
                            else 
                                return GetSqlInstanceResult.SqlException;
                        }
                    }
                    catch (Exception e)
                    {
                        ex = e;
                        if (lst_inst.Any())
                            continue;
                        else
                            return GetSqlInstanceResult.Exception;
                    }
                }
            }

            return GetSqlInstanceResult.InstanceNotFound;
        }


        /// <summary>
        /// Queries a row count from the set; any exception gives false, so a failed connection or a
        /// model that does not match the table also reads as a missing table.
        /// </summary>
        public static bool CheckTableExists<T>(DbContext db) where T:class
        {

            try
            {

                db.Set<T>().Count();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the given statement only when the table check fails. Returns null when the
        /// statement ran, its error message when it failed, and an empty string when the table
        /// already existed.
        /// </summary>
        public static string CheckTableExists<T>(DbContext db, string exe_query_if_false) where T:class
        {
            if (!CheckTableExists<T>(db))
            {
                // query: @"CREATE TABLE RequestTBs ( RequestTBId int IDENTITY(1,1) PRIMARY KEY)";
                string message = ExecuteQuery(db,exe_query_if_false);
                if (message == null)// executed
                {
                    return null;
                }
                else
                {
                    return message;
                }
            }
            else 
            {
                return "";
            }
            
        }



        /// <summary>
        /// default(DateTime) equals DateTime.MinValue, so both tests match the same value. For a
        /// null argument the lifted == comparison is false, so null returns false.
        /// </summary>
        public static bool IsDatetimeDefault(DateTime? date)
        {
            if (date == DateTime.MinValue || date == default(DateTime) || date == default(DateTime))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Property names match the columns of INFORMATION_SCHEMA.TABLE_CONSTRAINTS, which lets
        /// SqlQuery fill them by name.
        /// </summary>
        public class SqlServerTableConstrain
        {
            public string CONSTRAINT_CATALOG { get; set; }
            public string CONSTRAINT_SCHEMA { get; set; }
            public string CONSTRAINT_NAME { get; set; }
            public string TABLE_CATALOG { get; set; }
            public string TABLE_SCHEMA { get; set; }
            public string TABLE_NAME { get; set; }
            public string CONSTRAINT_TYPE { get; set; }
        }
        /// <summary>
        /// Names are the constraint types with spaces written as underscores; All means no filter.
        /// </summary>
        public enum SqlServerConstrainType
        {
            PRIMARY_KEY,
            FOREIGN_KEY,
            UNIQUE,
            All
        }





        /// <summary>
        /// Finds locally installed SQL Server instance names through the InstalledInstances value
        /// in the registry.
        /// </summary>
        public class SqlServerInstances
        {
            /// <summary>
            /// On a 64-bit system both the 64-bit and the 32-bit registry views are read, one after
            /// the other. The results are produced lazily, and each hive is disposed once its part
            /// of the sequence has been read.
            /// </summary>
            public static IEnumerable<string> ListLocalSqlInstances()
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    // search in a 64-bit context
                    using (var hive = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
                    {
                        foreach (var instance in ListLocalSqlInstances(hive))
                        {
                            yield return instance;
                        }
                    }

                    // search in a 32-bit context
                    using (var hive = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                    {
                        foreach (var instance in ListLocalSqlInstances(hive))
                        {
                            yield return instance;
                        }
                    }
                }
                else
                {
                    // it's pretty much impossible to run a 64-bit SQL server on a 32-bit operating system but we'll cover it anyway.
                    foreach (var instance in ListLocalSqlInstances(Microsoft.Win32.Registry.LocalMachine))
                    {
                        yield return instance;
                    }
                }
            }

            /// <summary>
            /// Turns registry instance names into data source strings: the default instance
            /// MSSQLSERVER becomes "." and any other name N becomes ".\N", for example SQLEXPRESS
            /// becomes ".\SQLEXPRESS". A missing key or value gives an empty sequence.
            /// </summary>
            private static IEnumerable<string> ListLocalSqlInstances(Microsoft.Win32.RegistryKey hive)
            {
                using (var instanceKey = hive.OpenSubKey(@"Software\Microsoft\Microsoft SQL Server", false))
                {
                    if (instanceKey == null) return Enumerable.Empty<string>();

                    var instanceNames = instanceKey.GetValue("InstalledInstances") as string[];
                    if (instanceNames == null) return Enumerable.Empty<string>();

                    for (var i = 0; i < instanceNames.Length; i++)
                    {
                        if (string.Equals(instanceNames[i], "MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
                        {
                            instanceNames[i] = ".";
                        }
                        else
                        {
                            instanceNames[i] = ".\\" + instanceNames[i];
                        }
                    }
                    // The array is fully built before the key is disposed, so returning it from
                    // inside the using block is fine.
                    return instanceNames;
                }
            }
        }








        /// <summary>
        /// Thin SQLite access over one shared connection and one shared command. Each operation
        /// writes the command text, and parameters where needed, then runs it through Select or
        /// SaveChange, which open the connection if needed and usually close it afterwards.
        /// </summary>
        public class SqliteEF: IDisposable
        {

            ////////////////////////////////////////////////////////////////////////
            ///////////// fields&properties
            public string ConnectionStr { get => Connection.ConnectionString; set => Connection.ConnectionString=value; }
            public SQLiteConnection Connection { get; set; }

            public SQLiteCommand Command { get; set; }

            public SQLiteDataAdapter DataAdaptor { get; set; }

            ////////////////////////////////////////////////////////////////////////
            ///////////// constructor
            public SqliteEF(string connection_str= "Data Source=MyDatabase.sqlite;Version=3;")
            {
                    Connection = new SQLiteConnection();
                    // ConnectionStr writes through to Connection, so the connection must be
                    // created on the line before.
                    ConnectionStr = connection_str;
                    Command = new SQLiteCommand();
                    Command.Connection= Connection;
                    DataAdaptor = new SQLiteDataAdapter();
                    // The connection stays open after construction until the first Select or
                    // SaveChange(true) closes it.
                    OpenConnection();
            }

            ////////////////////////////////////////////////////////////////////////
            ///////////// connection
            void OpenConnection()
            {
                // The state checks let Open and Close be called repeatedly without throwing.
                if (Connection.State != ConnectionState.Open)
                {
                    Connection.Open();
                }
            }

            void CloseConnection()
            {
                if (Connection.State != ConnectionState.Closed)
                {
                    Connection.Close();
                }
            }

            ////////////////////////////////////////////////////////////////////////
            ///////////// select
            public List<EntityClass> SelectAll<EntityClass>()
            {
                // The table name is the entity type name, so the class must be named like the
                // table.
                Command.CommandText = @"select * from " + typeof(EntityClass).Name;
                return Select<EntityClass>();
            }



            public List<EntityClass> Select<EntityClass>(string sql)
            {
                Command.CommandText = sql;
                return Select<EntityClass>();
            }


            /// <summary>
            /// last_insert_rowid reports the last insert on the same connection, which is why
            /// InsertGetId leaves the connection open between its insert and this call.
            /// </summary>
            public long SelectLastRowid()
            {
                String query = "select last_insert_rowid()";
                OpenConnection();
                Command.CommandText = query;
                long id = (long)Command.ExecuteScalar();
                CloseConnection();
                return id;
            }



            /// <summary>
            /// Runs whatever text and parameters Command holds at the moment, so callers set them
            /// first. The filled table is passed to Convertor.ConvertDataTableToList to produce the
            /// typed list.
            /// </summary>
            private List<EntityClass> Select<EntityClass>()
            {
                OpenConnection();
                DataAdaptor = new SQLiteDataAdapter(Command);
                DataTable table = new DataTable();
                DataAdaptor.Fill(table);
                CloseConnection();

                List<EntityClass> data = Convertor.ConvertDataTableToList<EntityClass>(table);

                return data;
            }


            ////////////////////////////////////////////////////////////////////////
            ///////////// update
            public int Update<EntityClassT>(EntityClassT obj, List<string> update_fields, string key_where)
            {
                Type _type = obj.GetType();

                List<string> fields = new List<string>();
                foreach (var item in _type.GetProperties())
                {
                    var prType = item.Name;// item.PropertyType
                    if (!update_fields.Contains(prType))// help speed
                    {
                        continue;
                    }

                    string p = (prType + @"= @" + prType);
                    fields.Add(p);
                }


                string updatefields = string.Join(@", ", fields.ToArray());
                Command.CommandText = @" update " + _type.Name + @" set " + updatefields + @" where "+ key_where + "=@"+ key_where+" ; ";
                foreach (var item in _type.GetProperties())
                {
                    var prType = item.Name;// item.PropertyType

                    if (prType == key_where)
                    {
                        // The key gets its parameter here and skips the check below, so a key also
                        // listed in update_fields is still added only once.
                        SQLiteParameter sQLiteParameter = new SQLiteParameter(prType, item.GetValue(obj));
                        Command.Parameters.Add(sQLiteParameter);
                        continue;
                    }

                    if (!update_fields.Contains(prType))// only set fields
                    {
                        continue;
                    }

                    SQLiteParameter pp = new SQLiteParameter(prType, item.GetValue(obj));
                    Command.Parameters.Add(pp);
                }


                int affect = SaveChange(true);

                return affect;
            }


            ////////////////////////////////////////////////////////////////////////
            ///////////// insert
            public int Insert<EntityClass>( EntityClass obj, List<string> ignore_fields)
            {
                InsertRow(obj, ignore_fields);
                int affect = SaveChange(true);

                return affect;
            }

            /// <summary>
            /// SaveChange(false) keeps the connection open so the row id read next belongs to this
            /// insert.
            /// </summary>
            public long InsertGetId<EntityClass>(EntityClass obj, List<string> ignore_fields)
            {
                InsertRow(obj, ignore_fields);
                SaveChange(false);
                long last_row_id = (long)SelectLastRowid();
                return last_row_id;
            }


            void InsertRow<EntityClass>( EntityClass obj, List<string> ignore_fields)
            {
                Type _type = obj.GetType();
                List<string> fields = new List<string>();
                List<string> field_data = new List<string>();

                foreach (var item in _type.GetProperties())
                {
                    var prType = item.Name;// item.PropertyType

                    if (ignore_fields != null)
                        if (ignore_fields.Contains(prType))// help speed
                        {
                            continue;
                        }

                    fields.Add(prType);
                    field_data.Add(("@" + prType));
                }

                string datafield = string.Join(@",", fields.ToArray());
                string dataParamList = string.Join(@",", field_data.ToArray());
                Command.CommandText = @" Insert into " + _type.Name + @" (" + datafield + @") Values(" + dataParamList + @"); ";
                foreach (var item in _type.GetProperties())
                {
                    var prType = item.Name;// item.PropertyType

                    if (ignore_fields != null)
                        if (ignore_fields.Contains(prType))// help speed
                        {
                            continue;
                        }

                    SQLiteParameter pp = new SQLiteParameter(prType, item.GetValue(obj));
                    Command.Parameters.Add(pp);
                }
            }



            ////////////////////////////////////////////////////////////////////////
            ///////////// save
            public int SaveChange(bool close)
            {
                OpenConnection();
                int affect = Command.ExecuteNonQuery();
                if (close)
                    CloseConnection();

                return affect;
            }

            ////////////////////////////////////////////////////////////////////////
            ///////////// where helpers

            public class WhereClause
            {
                /// <summary>
                /// Field name / Key
                /// </summary>
                public string key { get; set; }
                /// <summary>
                /// = , > , < , abs() , <>
                /// </summary>
                public string opt { get; set; }

                /// <summary>
                /// "'"+($"{TimeNow:s}")+"'" for iso date, "'d1','d2'" for in
                /// </summary>
                public object value { get; set; }
            }



            public List<TSource> Where<TSource>(List<WhereClause> where_clause, List<string> raw_where = null)
            {
                string wheres = CreateWhere<TSource>(@"select * from", where_clause,raw_where);
               return Select<TSource>();
            }


            /// <summary>
            /// Builds a raw condition comparing the absolute difference in seconds between a base
            /// time and a text column with diffSec, for example opt "&lt;" and 60 for "within a
            /// minute". Slashes become dashes so strftime can parse both values. The column is read
            /// as a date in its first 10 characters and a time from character 12 on.
            /// </summary>
            public static string DatetimeAbsDiffCheck(string base_datetime, string col_name, string opt, int diffSec)
            {
                string abs = @"abs( strftime('%s',replace('" + base_datetime + @"','/','-')) -strftime('%s', datetime(replace(substr("+col_name+@", 1, 10), '/', '-') || ' ' || substr(" + col_name + @", 12)))) " + opt +@" " + diffSec;

                return abs;
            }

            public static string DatetimeWhere(string base_datetime, string opt, string col_name)
            {
                // The base time is on the left of the operator, so opt ">" means the base time is
                // later than the column value.
                string dt = @"strftime('%s',replace('" + base_datetime + @"','/','-')) "+ opt +@" strftime('%s', datetime(replace(substr("+col_name+@", 1, 10), '/', '-') || ' ' || substr(" + col_name + @", 12))) ";

                return dt;
            }



            /// <summary>
            /// Deletes every row of the table named after T and returns the count.
            /// </summary>
            public int DeleteAll<T>()
            {
                Command.CommandText = @" delete from " + typeof(T).Name;
                int affect = SaveChange(true);

                return affect;
            }

            public int Delete<EntityClassT>(List<WhereClause> where_clause, List<string> raw_where)
            {

                // With no parameterized clauses and no raw conditions, CreateWhere adds no WHERE,
                // and every row of the table is deleted.
                string wheres = CreateWhere<EntityClassT>(@"delete from", where_clause, raw_where);
                int affect = SaveChange(true);

                return affect;
            }

            ////////////////////////////////////////////////////////////////////////
            ///////////// from, where 
            private string CreateWhere<TSource>(string first_sql, List<WhereClause> where_clause, List<string> raw_where)
            {

                // Starts the command text with the given verb and the type name as the table, then
                // appends a WHERE built from both condition lists and returns that condition text.
                Type _type = typeof(TSource);

                Command.CommandText = first_sql + @" " + _type.Name + @" ";
                
                // clear default in construct boolean values
                if (where_clause?.Count < 1) where_clause = null;
                // ?.Count on a null list gives null, and null < 1 is false, so null lists stay
                // null while empty lists become null.
                if (raw_where?.Count < 1) raw_where = null;

                // form where
                string where = "";

                // form where parameterized
                List<string> paramerterized_fields = new List<string>();
                if (where_clause != null)
                {
                    foreach (var c in where_clause)
                    {
                        // Each parameter is named after its key, so a key should appear only once
                        // in a single call.
                        string field = c.key + @" " + c.opt + @" @" + c.key;
                        paramerterized_fields.Add(field);
                    }

                    string ddl_where = string.Join(@" and ", paramerterized_fields.ToArray());
                    where = ddl_where;

                    Command.Parameters.Clear();

                    foreach (var item in where_clause)
                    {
                        string prType = item.key;// item.PropertyType
                        SQLiteParameter sQLiteParameter = new SQLiteParameter(prType, item.value);
                        Command.Parameters.Add(sQLiteParameter);
                    }
                }



                // raw where
                if (raw_where != null)
                {
                    List<string> raw_where_list = new List<string>();
                    foreach (var item in raw_where)
                    {
                        // Each raw condition is wrapped in parentheses so an OR inside it stays
                        // grouped once the conditions are joined with AND.
                        raw_where_list.Add(@"(" + item + @")");
                    }

                    string raw_where_str = string.Join(@" and ", raw_where_list.ToArray());
                    if (String.IsNullOrWhiteSpace(where))
                        where = raw_where_str;
                    else
                        where += " and " + raw_where_str;
                }


                // When both lists are empty, no WHERE is appended and the statement applies to the
                // whole table.
                if (!String.IsNullOrWhiteSpace(where))
                    Command.CommandText += @" where " + where;

                return where;
            }


            ////////////////////////////////////////////////////////////////////////
            ///////////// dispose

            public void Dispose()
            {
                // Disposing only closes the connection.
                Connection.Close();
            }
        }


        /// <summary>
        /// Row shape for ReportFromSqlServerTB; the property names match the grouped status column
        /// and the cont alias.
        /// </summary>
        public class ReportTBClass
        {
            public string status { get; set; }
            public int cont { get; set; }
        }

        #region backup&restore

        /// <summary>
        /// All the work happens in the constructors: a save dialog picks the target and
        /// FileManagement.FileCopyProgress copies the source there. A cancelled dialog or blank
        /// file name copies nothing, and the progress handler is attached only when a control is
        /// given.
        /// </summary>
        public class Backup
        {
            System.Windows.Forms.ProgressBar progressBar1;
            System.Windows.Forms.Label lbl;
            public Backup(string filter, string source, System.Windows.Forms.ProgressBar progressBar1_)
            {
                progressBar1 = progressBar1_;
                System.Windows.Forms.SaveFileDialog s = new System.Windows.Forms.SaveFileDialog();
                s.Filter = filter;
                System.Windows.Forms.DialogResult result1 = s.ShowDialog();
                if ((result1 == System.Windows.Forms.DialogResult.OK) && (!string.IsNullOrWhiteSpace(s.FileName)))
                {
                    FileManagement.FileCopyProgress fc = new FileManagement.FileCopyProgress(source, s.FileName);
                    if (progressBar1 != null)
                        fc.OnProgressChanged += X_OnProgressChanged_Progress;
                    fc.Copy();
                }
            }

            /// <summary>
            /// The bar appears once progress is above zero and hides at exactly 100.
            /// Convert.ToInt32 rounds to the nearest whole number, for example 42.4 becomes 42.
            /// </summary>
            private void X_OnProgressChanged_Progress(double Persentage, double size, ref bool Cancel)
            {
                if (Persentage > 0)
                    progressBar1.Visible = true;

                progressBar1.Value = Convert.ToInt32(Persentage);

                if (Persentage == 100)
                    progressBar1.Visible = false;
            }
            public Backup(string filter, string source, System.Windows.Forms.Label lbl_)
            {
                lbl = lbl_;
                System.Windows.Forms.SaveFileDialog s = new System.Windows.Forms.SaveFileDialog();
                s.Filter = filter;
                System.Windows.Forms.DialogResult result1 = s.ShowDialog();
                if ((result1 == System.Windows.Forms.DialogResult.OK) && (!string.IsNullOrWhiteSpace(s.FileName)))
                {
                    FileManagement.FileCopyProgress fc = new FileManagement.FileCopyProgress(source, s.FileName);
                    if (lbl != null)
                        fc.OnProgressChanged += X_OnProgressChanged_Label;
                    fc.Copy();
                }
            }

            /// <summary>
            /// The label text shows the percentage and its Tag holds the size value reported with
            /// it.
            /// </summary>
            private void X_OnProgressChanged_Label(double Persentage, double size, ref bool Cancel)
            {
                lbl.Text = Persentage.ToString();
                lbl.Tag = size;
            }
        }

        /// <summary>
        /// Mirrors Backup in the other direction: the file picked in an open dialog is copied onto
        /// the destination path.
        /// </summary>
        public class Restore
        {
            System.Windows.Forms.ProgressBar progressBar1;
            System.Windows.Forms.Label lbl;
            public Restore(string filter, string des, System.Windows.Forms.ProgressBar progressBar1_)
            {
                progressBar1 = progressBar1_;
                System.Windows.Forms.OpenFileDialog s = new System.Windows.Forms.OpenFileDialog();
                s.Filter = filter;


                System.Windows.Forms.DialogResult result1 = s.ShowDialog();
                if ((result1 == System.Windows.Forms.DialogResult.OK) && (!string.IsNullOrWhiteSpace(s.FileName)))
                {
                    FileManagement.FileCopyProgress fc = new FileManagement.FileCopyProgress(s.FileName, des);
                    if (progressBar1 != null)
                        fc.OnProgressChanged += X_OnProgressChangedProgress;
                    fc.Copy();
                }
            }

            /// <summary>
            /// Same display rules as the Backup progress handler: shown above zero, hidden at
            /// exactly 100.
            /// </summary>
            private void X_OnProgressChangedProgress(double Persentage, double size, ref bool Cancel)
            {
                if (Persentage > 0)
                    progressBar1.Visible = true;

                progressBar1.Value = Convert.ToInt32(Persentage);

                if (Persentage == 100)
                    progressBar1.Visible = false;
            }

            public Restore(string filter, string des, Label lbl_)
            {
                lbl = lbl_;
                System.Windows.Forms.OpenFileDialog s = new System.Windows.Forms.OpenFileDialog();
                s.Filter = filter;
                System.Windows.Forms.DialogResult result1 = s.ShowDialog();
                if ((result1 == System.Windows.Forms.DialogResult.OK) && (!string.IsNullOrWhiteSpace(s.FileName)))
                {
                    FileManagement.FileCopyProgress fc = new FileManagement.FileCopyProgress(s.FileName, des);
                    if (lbl != null)
                        fc.OnProgressChanged += X_OnProgressChangedLabel;
                    fc.Copy();
                }
            }
            /// <summary>
            /// The label text shows the percentage and its Tag holds the size value reported with
            /// it.
            /// </summary>
            private void X_OnProgressChangedLabel(double Persentage, double size, ref bool Cancel)
            {
                lbl.Text = Persentage.ToString();
                lbl.Tag = size;
            }

        }
        #endregion


        /// <summary>
        /// Property names match the columns of sqlite_master, which ShowTablesInSQLiteDB maps by
        /// name.
        /// </summary>
        public class SqliteShowTablesFiled
        {
            public string type { get; set; }
            public string name { get; set; }
            public string tbl_name { get; set; }
            public long rootpage { get; set; }
            public string sql { get; set; }
        }
    }
}
