/*
 * Supplies the EF6 wiring and test schema the other tests run on. A DbConfiguration registers the
 * SQLite providers, entity classes map to the Setting and Person tables, and a DbContext's Create
 * makes a new database file and builds the tables with SQL. The context turns off EF's
 * initializer, so these CREATE statements are the only source of schema and must match the entity
 * attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.IO;

namespace RALLAZO.Tests
{
    // What a caller of the library supplies for EF6 on SQLite.
    public class SqliteConfiguration : DbConfiguration
    {
        public SqliteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", System.Data.SQLite.EF6.SQLiteProviderFactory.Instance);
            // Provider services come from the EF6 factory's service lookup and are registered
            // under the System.Data.SQLite name, the same name as the factory registered two lines
            // above.
            SetProviderServices("System.Data.SQLite", (DbProviderServices)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new Resolver());
        }

        class Resolver : IDbProviderFactoryResolver
        {
            /// <summary>
            /// Entity connections resolve to EF's own factory, and every other connection,
            /// including the SQLiteConnection TestDb is built on, resolves to the plain SQLite
            /// factory.
            /// </summary>
            public DbProviderFactory ResolveProviderFactory(DbConnection connection) =>
                connection is System.Data.Entity.Core.EntityClient.EntityConnection ? System.Data.Entity.Core.EntityClient.EntityProviderFactory.Instance : (DbProviderFactory)SQLiteFactory.Instance;
        }
    }

    [Table("Setting")]
    public class Setting
    {
        /// <summary>
        /// The string key is the primary key, matching the text primary key column in Create; the
        /// lower-case property names match the lower-case columns.
        /// </summary>
        [Key]
        public string key { get; set; }
        public string value { get; set; }
    }

    [Table("Person")]
    public class Person
    {
        public long ID { get; set; }
        public string name { get; set; }
        public long age { get; set; }
    }

    public class TestDb : DbContext
    {
        /// <summary>
        /// A null initializer keeps EF from creating or checking the schema on first use, leaving
        /// that to Create.
        /// </summary>
        static TestDb() { System.Data.Entity.Database.SetInitializer<TestDb>(null); }

        /// <summary>
        /// Passing true makes the context dispose the connection along with itself.
        /// </summary>
        public TestDb(string path) : base(new SQLiteConnection("Data Source=" + path), true) { }

        public DbSet<Setting> Setting { get; set; }
        public DbSet<Person> Person { get; set; }

        /// <summary>A new database file with the Setting and Person tables.</summary>
        public static TestDb Create()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite");
            var db = new TestDb(path);
            db.Database.ExecuteSqlCommand("create table Setting ([key] text primary key, value text)");
            db.Database.ExecuteSqlCommand("create table Person (ID integer primary key autoincrement, name text, age integer)");
            // ActionLog has no DbSet on this context; it is created only as a table.
            db.Database.ExecuteSqlCommand("create table ActionLog (title text, [date] text, value text, [user] text, [log] text)");
            return db;
        }
    }
}
