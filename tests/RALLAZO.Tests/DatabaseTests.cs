/*
 * Tests RALLAZO's database helpers, mostly against new SQLite databases from TestDb.Create. The
 * SQL Server context and registry tests use an in-memory configuration and the registry instead.
 * Covered are: filling DataTable columns, the action log, entity add, remove and select, raw SQL
 * whose errors go to message boxes, writing grid rows, the SqliteEF query class, and file backup
 * and restore with progress controls. ActionLog and ShopContext serve only as types for the
 * generic helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using Xunit;
using Where = RALLAZO.Database.SqliteEF.WhereClause;

namespace RALLAZO.Tests
{
    /// <summary>
    /// Empty, because the helper uses only the type. The row lands in a table named ActionLog and
    /// is read back into LogRow.
    /// </summary>
    public class ActionLog { }

    /// <summary>
    /// Has no sets; the test only inspects the provider and connection string the context was
    /// configured with.
    /// </summary>
    public class ShopContext : Microsoft.EntityFrameworkCore.DbContext
    {
        public ShopContext(DbContextOptions<ShopContext> options) : base(options) { }
    }

    public class DatabaseTests
    {
        /// <summary>
        /// The property names match ActionLog's columns, so raw SqlQuery can map a row onto them.
        /// </summary>
        class LogRow { public string title { get; set; } public string date { get; set; } public string value { get; set; } public string user { get; set; } public string log { get; set; } }

        [Fact]
        public void AddValueToAllDataTableRows_SetsEveryRow_BadExpressionIgnored()
        {
            var dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("status");
            dt.Rows.Add("a", null);
            dt.Rows.Add("b", "old");
            // The third argument is an expression: 'sent' is a string literal. It is written into
            // every row, including the one whose status was null.
            ActionManagement.DB.AddValueToAllDataTableRows(dt, "status", "'sent'");
            Assert.Equal(new[] { "sent", "sent" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["status"]));
            // A malformed expression (an unclosed quote) changes nothing and does not throw: the
            // first name stays a.
            ActionManagement.DB.AddValueToAllDataTableRows(dt, "name", "'unclosed");
            Assert.Equal("a", dt.Rows[0]["name"]);
        }

        [Fact]
        public void AddActionLogToDb_WritesRowWithTodayAndQuotes()
        {
            using (var db = TestDb.Create())
            {
                // Returns null on success. The value it's keeps its apostrophe in the stored row,
                // and the date column holds today as yyyyMMdd text.
                Assert.Null(ActionManagement.DB.AddActionLogToDb<ActionLog>(db, "login", "it's", "ali", "ok"));
                var row = db.Database.SqlQuery<LogRow>("select * from ActionLog").Single();
                Assert.Equal(new[] { "login", DateTime.Now.ToString("yyyyMMdd"), "it's", "ali", "ok" }, new[] { row.title, row.date, row.value, row.user, row.log });
            }
        }

        [Fact]
        public void CreateContext_UsesSqlServerWithConfiguredConnectionString()
        {
            // An in-memory configuration supplies the key Db:Shop. No server is contacted, since
            // only the context's options are inspected.
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Db:Shop"] = "Server=.;Database=Shop;Trusted_Connection=True" }).Build();
            using (var ctx = Database.CreateContext<ShopContext>(config, "Db:Shop"))
            {
                Assert.Equal("Microsoft.EntityFrameworkCore.SqlServer", ctx.Database.ProviderName);
                // Gets the options the context was built with from its internal service provider,
                // to read the SqlServer extension's connection string.
                var options = ((IInfrastructure<IServiceProvider>)ctx).Instance.GetService(typeof(IDbContextOptions)) as IDbContextOptions;
                Assert.Equal("Server=.;Database=Shop;Trusted_Connection=True", options.FindExtension<SqlServerOptionsExtension>().ConnectionString);
            }
        }

        [Fact]
        public void EntityRemoveAll_CheckTableExists_CreatesMissingTable()
        {
            using (var db = TestDb.Create())
            {
                Database.EntityAdd(db, new Person { name = "ali", age = 30 });
                // SaveChanges follows, so the removal is committed before the select checks for an
                // empty table.
                Database.EntityRemoveAll<Person>(db);
                db.SaveChanges();
                Assert.Empty(Database.SqlQuery<long>(db, "select ID from Person"));
                // The table exists here, and the result is an empty string.
                Assert.Equal("", Database.CheckTableExists<Person>(db, "create table Person (x)"));
                db.Database.ExecuteSqlCommand("drop table Person");
                // Without a statement the method returns whether the table exists. With one, on a
                // missing table it returns null, and the table exists afterwards.
                Assert.False(Database.CheckTableExists<Person>(db));
                Assert.Null(Database.CheckTableExists<Person>(db, "create table Person (ID integer primary key, name text, age integer)"));
                Assert.True(Database.CheckTableExists<Person>(db));
            }
        }

        [Fact]
        public void EntityAdd_EntitySelect_NewRowId()
        {
            using (var db = TestDb.Create())
            {
                // The next row id is one past the last id: 1 on an empty table and 3 after two
                // inserts.
                Assert.Equal(1, Database.GetSqliteNewRowId(db, "Person"));
                Database.EntityAdd(db, new Person { name = "ali", age = 30 });
                Database.EntityAdd(db, new Person { name = "sara", age = 25 });
                // EntitySelect maps raw SQL rows to Person, and only sara is under 28.
                Assert.Equal(new[] { "sara" }, Database.EntitySelect<Person>(db, "select * from Person where age < 28").Select(p => p.name));
                Assert.Equal(3, Database.GetSqliteNewRowId(db, "Person"));
            }
        }

        [Fact]
        public void SqlQuery_ExecuteQuery_TruncateTable_ResultsAndErrorMessages()
        {
            using (var db = TestDb.Create())
            {
                // ExecuteQuery returns null on success and the error message on failure. The
                // failure case below also expects that message in a message box, prefixed with "0
                // ".
                Assert.Null(Database.ExecuteQuery(db, "insert into Person (name, age) values ('ali', 3)"));
                Assert.Null(Database.ExecuteQuery(db, "insert into Person (name, age) values ('sara', 4)"));
                // Ages come back as long, SQLite's integer type.
                Assert.Equal(new long[] { 3, 4 }, Database.SqlQuery<long>(db, "select age from Person order by age"));
                Assert.Empty(Database.SqlQuery<long>(db, "select age from Person where age > 5"));
                Assert.Contains("Person", Database.ShowTablesInSQLiteDB(db).Where(t => t.type == "table").Select(t => t.name));
                // Returns the number of rows removed, 2 here.
                Assert.Equal(2, Database.TruncateTable(db, "Person"));
                Assert.Empty(Database.SqlQuery<long>(db, "select age from Person"));
                string shown = null;
                Ui.OnMessageBox(t => shown = t);
                // A failing query gives an empty result and shows SQLite's error in a message box
                // instead of throwing.
                Assert.Empty(Database.SqlQuery<long>(db, "select age from Nowhere"));
                Assert.Contains("no such table: Nowhere", shown);
                Ui.OnMessageBox(t => shown = t);
                var message = Database.ExecuteQuery(db, "delete from Nowhere");
                Assert.Contains("no such table: Nowhere", message);
                Assert.Equal("0 " + message, shown);
            }
        }

        [Fact]
        public void GridRows_InsertedAndCellWrittenBack()
        {
            using (var db = TestDb.Create())
            {
                var dgv = new DataGridView { AllowUserToAddRows = false };
                dgv.Columns.Add("name", "name");
                dgv.Rows.Add("o'neil");
                dgv.Rows.Add("bob");
                // Each grid row becomes one insert. The dictionary adds age = 7 to every row, the
                // name with an apostrophe is stored intact, and the result is the row count, 2.
                Assert.Equal(2, Database.InserRowToTable(db, "Person", dgv, new Dictionary<string, string> { ["age"] = "7" }, ""));
                Assert.Equal(new[] { "o'neil:7", "bob:7" }, Database.SqlQuery<string>(db, "select name || ':' || age from Person order by ID"));

                var grid = new DataGridView { AllowUserToAddRows = false };
                grid.Columns.Add("ID", "ID");
                grid.Columns.Add("name", "name");
                grid.Rows.Add(2L, "bo'b");
                // Writes row 0's name cell back to the Person row whose ID is in the ID column
                // (2), with its apostrophe kept.
                Database.UpdateDgvCellValueToDb<Person>(grid, 0, "ID", "name", db);
                Assert.Equal(new[] { "o'neil", "bo'b" }, db.Database.SqlQuery<string>("select name from Person order by ID"));

                // A header with a space, and a grid that keeps its new-row placeholder.
                Database.ExecuteQuery(db, "create table Sheet ([first name] text)");
                // This grid keeps AllowUserToAddRows at its default of true, so its empty new-row
                // line must be skipped and only 1 row inserted. The column header, first name,
                // serves as the table column, not the column name c.
                var sheet = new DataGridView();
                sheet.Columns.Add("c", "first name");
                sheet.Rows.Add("ali");
                Assert.Equal(1, Database.InserRowToTable(db, "Sheet", sheet, null, ""));
                Assert.Equal(new[] { "ali" }, Database.SqlQuery<string>(db, "select [first name] from Sheet"));
            }
        }

        [Fact]
        public void IsDatetimeDefault_OnlyForMinValue()
        {
            // Only default(DateTime), which equals DateTime.MinValue, counts as the default.
            Assert.True(Database.IsDatetimeDefault(default(DateTime)));
            Assert.False(Database.IsDatetimeDefault(DateTime.Now));
        }

        [Fact]
        public void SqlServerInstances_ReadFromRegistry_NoneFoundWithoutThem()
        {
            const string path = @"Software\Microsoft\Microsoft SQL Server";
            // With no SQL Server key in the registry, the lookup reports InstanceNotFound and the
            // list is empty.
            Assert.Equal(Database.GetSqlInstanceResult.InstanceNotFound, Database.GetSqlInstance("Shop", out var source, out var cs, out var ex));
            Assert.Empty(Database.SqlServerInstances.ListLocalSqlInstances());
            // Remove afterwards the first key of the path that was not there before.
            string created = new[] { @"Software\Microsoft", path }.FirstOrDefault(k => Registry.LocalMachine.OpenSubKey(k) == null);
            Assert.NotNull(created);
            try
            {
                // The default instance MSSQLSERVER is expected to be listed as ".", and a named
                // instance as .\NAME.
                using (var key = Registry.LocalMachine.CreateSubKey(path))
                    key.SetValue("InstalledInstances", new[] { "MSSQLSERVER", "SQLEXPRESS" }, RegistryValueKind.MultiString);
                // Mono's registry has one view, so the 64- and 32-bit searches both list them.
                Assert.Equal(new[] { ".", @".\SQLEXPRESS", ".", @".\SQLEXPRESS" }, Database.SqlServerInstances.ListLocalSqlInstances());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(created, false);
            }
        }

        // The connection string of a new TestDb file, for the helpers that open their own connection.
        static string NewSqlite()
        {
            // Only the connection string is kept, with Version=3; appended for the helpers that
            // open their own SQLite connection.
            using (var db = TestDb.Create())
                return db.Database.Connection.ConnectionString + ";Version=3;";
        }

        /// <summary>
        /// Columns left out of inserts, so the database assigns ID.
        /// </summary>
        static readonly List<string> NoId = new List<string> { "ID" };

        [Fact]
        public void SqliteEF_InsertsAndSelectsRows()
        {
            using (var ef = new Database.SqliteEF(NewSqlite()))
            {
                // Insert returns the number of rows affected (1); InsertGetId returns the new
                // row's ID (2).
                Assert.Equal(1, ef.Insert(new Person { name = "ali", age = 30 }, NoId));
                Assert.Equal(2, ef.InsertGetId(new Person { name = "sara", age = 25 }, NoId));
                Assert.Equal(new[] { "1 ali 30", "2 sara 25" }, ef.SelectAll<Person>().Select(p => p.ID + " " + p.name + " " + p.age));
            }
        }

        [Fact]
        public void SqliteEF_WhereUpdateDelete()
        {
            using (var ef = new Database.SqliteEF(NewSqlite()))
            {
                ef.Insert(new Person { name = "ali", age = 30 }, NoId);
                ef.Insert(new Person { name = "sara", age = 25 }, NoId);
                ef.Insert(new Person { name = "reza", age = 40 }, NoId);
                // Leaving age out as well stores a null age. Read into Person, the null age comes
                // back as 0 and the null name prints as empty text, hence "4  0" below.
                ef.Insert(new Person { name = null, age = 50 }, new List<string> { "ID", "age" });
                Assert.Equal(new[] { "sara" }, ef.Where<Person>(new List<Where> { new Where { key = "age", opt = "<", value = 28 } }).Select(p => p.name));
                // The raw condition is applied as a whole, together with age > 26: sara (25) fails
                // the age test and ali fails the name test, so only reza is left.
                Assert.Equal(new[] { "reza" }, ef.Where<Person>(new List<Where> { new Where { key = "age", opt = ">", value = 26 } }, new List<string> { "name = 'reza' or name = 'sara'" }).Select(p => p.name));
                Assert.Equal(new[] { "4  0" }, ef.Where<Person>(null, new List<string> { "age is null" }).Select(p => p.ID + " " + p.name + " " + p.age));

                // Only the listed column age is written, matched on ID. The name x is ignored, so
                // row 2 becomes sara 26.
                Assert.Equal(1, ef.Update(new Person { ID = 2, name = "x", age = 26 }, new List<string> { "age" }, "ID"));
                Assert.Equal("sara 26", ef.Select<Person>("select * from Person where ID = 2").Select(p => p.name + " " + p.age).Single());

                // Deletes ali (30) and sara (26). The row with a null age does not match age < 35
                // and stays.
                Assert.Equal(2, ef.Delete<Person>(new List<Where> { new Where { key = "age", opt = "<", value = 35 } }, null));
                Assert.Equal(new[] { "reza", null }, ef.SelectAll<Person>().Select(p => p.name));
                Assert.Equal(2, ef.DeleteAll<Person>());
                Assert.Empty(ef.SelectAll<Person>());
            }
        }

        // A file of random bytes in a new folder of its own (deleted by the test).
        static string BigFile(int bytes)
        {
            // Seed 7 makes the content the same on every run.
            var data = new byte[bytes];
            new Random(7).NextBytes(data);
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "data.db");
            File.WriteAllBytes(path, data);
            return path;
        }

        [Fact]
        public void Backup_CopiesToChosenFile_ProgressBarHiddenAtEnd()
        {
            string source = BigFile(2_500_000), dest = source + ".bak";
            var bar = new ProgressBar();
            // The save dialog is answered with dest, so Backup copies there without user input.
            Ui.AnswerFileDialog(dest);
            // The constructor finishes the whole copy before returning: the bytes, the bar at 100
            // and the hidden bar are checked right after.
            new Database.Backup("All files|*.*", source, bar);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(dest));
            Assert.Equal(100, bar.Value);
            Assert.False(bar.Visible);
            Directory.Delete(Path.GetDirectoryName(source), true);
        }

        [Fact]
        public void Restore_CopiesChosenFile_LabelShowsLastPercentAndSize_CancelCopiesNothing()
        {
            string backup = BigFile(1_500_000), dest = backup + ".restored";
            var label = new Label();
            Ui.AnswerFileDialog(backup);
            new Database.Restore("All files|*.*", dest, label);
            Assert.Equal(File.ReadAllBytes(backup), File.ReadAllBytes(dest));
            Assert.Equal("100", label.Text);
            // The label's Tag holds the file size in bytes as a double.
            Assert.Equal(1_500_000d, label.Tag);

            // A dialog handler that chooses no file acts as a cancelled dialog, and Restore is
            // then expected to write nothing.
            Ui.OnFileDialog(f => { });
            new Database.Restore("All files|*.*", dest + "2", label);
            Assert.False(File.Exists(dest + "2"));
            Directory.Delete(Path.GetDirectoryName(dest), true);
        }
    }
}
