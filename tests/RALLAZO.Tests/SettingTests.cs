/*
 * Checks the settings store against a fresh SQLite file in each test. The tests cover first-run
 * seeding and its once-only rule, reading with fallback values, and showing and updating two
 * values through text boxes. They also cover saving and restoring a JSON snapshot of the settings,
 * and migration driven by a stored version. Each test creates and disposes its own TestDb, so no
 * state carries across tests. Seeded runs CheckSetting with the library's default key-value set,
 * so later steps start from a filled table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RALLAZO.Tests
{
    public class SettingTests
    {
        enum AppKeys { setting_is_set, form_font_size, theme }

        static SettingClass<Setting> Seeded(TestDb db)
        {
            var settings = new SettingClass<Setting>(db);
            settings.CheckSetting("setting_is_set", typeof(AppKeys), SettingClass<Setting>.CreateKeyValueSetting());
            return settings;
        }

        [Fact]
        public void CheckSetting_SeedsOnce_ValuesReadAndUpdated()
        {
            using (var db = TestDb.Create())
            {
                var settings = new SettingClass<Setting>(db);
                var kv = SettingClass<Setting>.CreateKeyValueSetting();
                // The first call finds no flag, seeds the defaults and returns false; the second
                // call sees the flag stored and returns true.
                Assert.False(settings.CheckSetting("setting_is_set", typeof(AppKeys), kv));
                Assert.True(settings.CheckSetting("setting_is_set", typeof(AppKeys), kv));
                // After two calls the table still holds one row per default pair plus one more, so
                // the second call added no rows.
                Assert.Equal(kv.Count + 1, db.Database.SqlQuery<int>("select count(*) from Setting").Single());
                // With no fallback given, theme reads as null; the second argument is the value
                // returned for a key the table lacks, so "nothing" yields "dark".
                Assert.Null(settings.SqlQuerySettingTable("theme"));
                Assert.Equal("dark", settings.SqlQuerySettingTable("nothing", "dark"));

                var size = new TextBox();
                var factor = new TextBox();
                // The first box gets the font size and the second the factor, both taken from the
                // seeded defaults.
                settings.ShowSettingInControls(size, factor);
                Assert.Equal(new[] { "11", "1/003" }, new[] { size.Text, factor.Text });

                // A null result means the update succeeded, and the new pair is what the next
                // ShowSettingInControls reads back.
                Assert.Null(settings.UpdateSetting("14", "1/5"));
                settings.ShowSettingInControls(size, factor);
                Assert.Equal(new[] { "14", "1/5" }, new[] { size.Text, factor.Text });
            }
        }

        [Fact]
        public void CheckSetting_FalseValueCountsAsNotSet()
        {
            using (var db = TestDb.Create())
            {
                var settings = Seeded(db);
                // With the flag stored as the text "false", CheckSetting treats the table as
                // unseeded: it returns false and writes the given pairs. The earlier 20 becomes 11
                // and the flag becomes "true".
                settings.ExecuteUpdateSettingTable("setting_is_set", "false");
                settings.ExecuteUpdateSettingTable("form_font_size", "20");
                Assert.False(settings.CheckSetting("setting_is_set", typeof(AppKeys), new Dictionary<string, string> { ["setting_is_set"] = "true", ["form_font_size"] = "11" }));
                Assert.Equal("11", settings.SqlQuerySettingTable("form_font_size"));
                Assert.Equal("true", settings.SqlQuerySettingTable("setting_is_set"));
            }
        }

        [Fact]
        public void SetDefaultSetting_ThenRestore_PutsValuesBack()
        {
            using (var db = TestDb.Create())
            {
                var settings = Seeded(db);
                // An empty string means success. The second call after UpdateSetting overwrites
                // the snapshot, so the restore below brings back 14 and 1/5, not the seeded values
                // or the later 16 and 2.
                Assert.Equal("", settings.SetDefaultSetting());
                settings.UpdateSetting("14", "1/5");
                Assert.Equal("", settings.SetDefaultSetting());
                settings.UpdateSetting("16", "2");
                // Written after the last snapshot, so the restore below must leave it at 3 rather
                // than reset or remove it.
                settings.ExecuteUpdateSettingTable("db_version", "3");
                var snapshot = settings.SqlQuerySettingTable("default_setting");
                Assert.DoesNotContain("db_version", snapshot);

                // The restore writes the snapshot's pairs back but leaves the default_setting row
                // unchanged, and that row stays single.
                Assert.Equal("", settings.RestoreDefaultSetting());
                Assert.Equal("14", settings.SqlQuerySettingTable("form_font_size"));
                Assert.Equal("1/5", settings.SqlQuerySettingTable("font_factor"));
                Assert.Equal("3", settings.SqlQuerySettingTable("db_version"));
                Assert.Equal(snapshot, settings.SqlQuerySettingTable("default_setting"));
                Assert.Equal(1, db.Database.SqlQuery<int>("select count(*) from Setting where [key] = @key", new System.Data.SQLite.SQLiteParameter("@key", "default_setting")).Single());
            }
        }

        [Fact]
        public void RestoreDefaultSetting_MissingOrNotJsonObject()
        {
            using (var db = TestDb.Create())
            {
                var settings = Seeded(db);
                // Failures come back as message strings rather than exceptions: first for a
                // missing default_setting row, then for a value that is not a JSON object.
                Assert.Equal("no app default setting found", settings.RestoreDefaultSetting());
                settings.AddKeyToSettingTB("default_setting");
                settings.ExecuteUpdateSettingTable("default_setting", "plain text");
                Assert.Equal("app default setting not saved in json format", settings.RestoreDefaultSetting());
                // A JSON object holding only some keys is accepted, and only form_font_size
                // changes.
                settings.ExecuteUpdateSettingTable("default_setting", "{\"form_font_size\":\"9\"}");
                Assert.Equal("", settings.RestoreDefaultSetting());
                Assert.Equal("9", settings.SqlQuerySettingTable("form_font_size"));
            }
        }

        [Fact]
        public void MigrateDatabase_RunsQueryForStoredVersion_RaisesToAssemblyMajor()
        {
            using (var db = TestDb.Create())
            {
                var assembly = typeof(SettingClass<>).Assembly;
                string major = assembly.GetName().Version.Major.ToString();
                var migrations = new Dictionary<string, string> { ["0"] = "create table Extra (x integer)" };
                var settings = new SettingClass<Setting>(db);
                // With no db_version row stored, MigrateDatabase runs nothing and returns false.
                Assert.False(settings.MigrateDatabase(migrations, assembly, "db_version"));

                settings.ExecuteUpdateSettingTable("db_version", "0");
                // Stored version 0 selects the migration keyed "0", which creates the empty Extra
                // table, and the stored version is then raised to the assembly's major version
                // number.
                Assert.True(settings.MigrateDatabase(migrations, assembly, "db_version"));
                Assert.Equal(major, settings.SqlQuerySettingTable("db_version"));
                Assert.Equal(0, db.Database.SqlQuery<long>("select count(*) from Extra").Single());

                // A stored version with no matching migration still returns true and is raised to
                // the assembly's major version.
                settings.ExecuteUpdateSettingTable("db_version", "7");
                Assert.True(settings.MigrateDatabase(migrations, assembly, "db_version"));
                Assert.Equal(major, settings.SqlQuerySettingTable("db_version"));
            }
        }
    }
}
