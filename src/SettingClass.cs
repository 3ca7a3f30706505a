/*
 * Keeps application settings as key/value rows in a database table named after the entity type,
 * and versions that table's schema. Reads, inserts and updates mostly go through raw SQL strings
 * with single quotes doubled, while InitiateSetting loads and adds entities and saves once at the
 * end. Missing rows are created with only a key, so later value reads and updates find a row.
 * SetDefaultSetting snapshots current values as JSON under "default_setting", and
 * RestoreDefaultSetting writes that snapshot back through InitiateSetting. Most public operations
 * return an empty string or the database result on success, and an exception or validation message
 * on failure.
 */
using log4net.Filter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace RALLAZO
{
    public class SettingClass<SettingEntity> where SettingEntity : class {
        private string setting_table_name;
        /// <summary>
        /// Static, so it is shared by every instance for every entity type, and each constructor
        /// call replaces it.
        /// </summary>
        static DbContext db;
        Database rallazo_database = new Database();
        public SettingClass(DbContext db_ = null)
        {
            db = db_;
            // The table name is the entity type's name, so the two must match.
            setting_table_name = typeof(SettingEntity).Name;
        }
        private static string EscapeSql(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }
        public bool CheckSetting(string is_set_key, Type setting_enum_type, Dictionary<string, string> kv) {
            // When the flag is unset, the given defaults are written and false tells the caller
            // that first-run setup happened.
            if (!CheckSettingIsSet(is_set_key, setting_enum_type)) {
                InitiateSetting(kv);
                return false;
            } 
            return true;
        }
        /// <summary>
        /// Runs at most one migration step per call. For example, a stored "1" and an assembly
        /// major version 2 execute the query keyed "1", then store "2". Returns false only when no
        /// version is stored.
        /// </summary>
        public bool MigrateDatabase(Dictionary<string, string> migration_version_query, Assembly assembly, string db_key) {
            var db_version = GetDbVersion(db_key);
            if (string.IsNullOrWhiteSpace(db_version)) {
                return false;
            }
            var current_version = Security.GetAppVersion(assembly).Major.ToString();
            if (db_version == current_version) return true;
            string exe_query = "";
            if (db_version != null)
                if (migration_version_query.ContainsKey(db_version))
                    exe_query = migration_version_query[db_version];
            // A stored version with no matching query still gets the version number updated.
            UpdateTableSchema(exe_query, current_version);
            
            return true;


        }
        public void InitiateSetting(Dictionary<string, string> keyValuesetting) {
            SettingEntity setting;
            // Keys that already exist are overwritten and new keys are added as entities; keys not
            // in the dictionary are left untouched.
            foreach (KeyValuePair<string, string> p in keyValuesetting) {
                List<SettingEntity> dbsetting = Database.EntitySelect<SettingEntity>(db, "select * from " + setting_table_name + " where [key]='" + EscapeSql(p.Key) + "'");
                if (dbsetting.Any())
                {
                    setting = (SettingEntity)dbsetting.First();
                    ClassManagement.SetProperty("value", setting, p.Value);
                    // The value is written both on the loaded entity and through a direct UPDATE
                    // statement.
                    ExecuteUpdateSettingTable(p.Key, p.Value);
                }
                else {
                    setting = ClassManagement.CreateInstance<SettingEntity>();
                    ClassManagement.SetProperty("key", setting, p.Key);
                    ClassManagement.SetProperty("value", setting, p.Value);
                    Database.EntityAdd<SettingEntity>(db, setting);

                }
            }
            // New entities are saved together only after the loop.
            db.SaveChanges();

        }
        /// <summary>
        /// Defaults are stored as strings. "setting_is_set" is "true" so CheckSettingIsSet reports
        /// the table as set afterwards, and "db_version" starts at "1".
        /// </summary>
        public static Dictionary <string,string> CreateKeyValueSetting() {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            keyValuePairs["setting_is_set"] = "true";
            keyValuePairs["form_font_size"] = "11";
            keyValuePairs["menu_font_size"] = "11";
            keyValuePairs["child_width_relative"] = "0/9";
            keyValuePairs["child_height_relative"] = "0/9";
            keyValuePairs["font_name"] = "B Koodak";
            keyValuePairs["form_back_color"] = "Control";
            keyValuePairs["menu_back_color"] = "Control";
            keyValuePairs["font_factor"] = "1/003";
            keyValuePairs["print_width1"] = "4";
            keyValuePairs["print_height1"] = "3";
            keyValuePairs["print_width_container_plus1"] = "3";
            keyValuePairs["print_height_container_plus1"] = "76";
            keyValuePairs["printer_name"] = "Fax";
            keyValuePairs["db_version"] = "1";
            return keyValuePairs;
        }
        public string GetDbVersion(string db_key) {
            // Ensures the row exists first; a newly inserted row has no value set, so the read can
            // return null and MigrateDatabase then returns false.
            AddKeyToSettingTB(db_key);
            var current_version = SqlQuerySettingTable(db_key);
            return current_version;

        }
        /// <summary>
        /// Returns true only when a new row, holding just the key, was inserted.
        /// </summary>
        public bool AddKeyToSettingTB(string key) {
            var sql = "select * from " + setting_table_name + " where [key]='" + EscapeSql(key) + "'";
            var result = Database.SqlQuery<object>(db, sql);
            if (result == null || (!result.Any())) {
                sql = "insert into " + setting_table_name + " ([key]) values('" + EscapeSql(key) + "')";
                Database.ExecuteQuery(db, sql);
                return true;
            }
            return false;
        }
        public string SetDefaultSetting() {
            string hataMessage = string.Empty;
            try
            {
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                string sql = "select [key], value from " + setting_table_name;
                List<DefaultSetting> lst_kv = Database.SqlQuery<DefaultSetting>(db,sql);
                foreach (var row in lst_kv) {
                    // If a key appears more than once, the last row read wins.
                    keyValues[row.key] = row.value;
                }
                // The snapshot leaves out itself and the schema version, so restoring it never
                // rolls either back.
                keyValues.Remove("default_setting");
                keyValues.Remove("db_version");
                var strKeyValues = Newtonsoft.Json.JsonConvert.SerializeObject(keyValues);
                sql = "select value from " + setting_table_name + " where [key]='default_setting' ";
                var value = Database.SqlQuery<string>(db, sql).DefaultIfEmpty(null).FirstOrDefault();
                if (value == null)
                {
                    // Inserts the snapshot the first time, and replaces it in place on later
                    // calls.
                    sql = "insert into " + setting_table_name + " ([key], value) values ('default_setting', '" + EscapeSql(strKeyValues) + "') ";
                    Database.ExecuteQuery(db, sql);
                }
                else {
                    sql = "update " + setting_table_name + " set value='" + EscapeSql(strKeyValues) + "' where  [key] ='default_setting' ";
                    Database.ExecuteQuery(db, sql);

                }
            }
            catch (Exception ex)
            {
                hataMessage = (ex.Message);
            }
            return hataMessage;

        }
        public string RestoreDefaultSetting() {
            string hataMessage = string.Empty;
            try
            {
                string sql = "select value from " + setting_table_name + " where [key]='default_setting' ";
                var value = Database.SqlQuery<string>(db, sql).DefaultIfEmpty(null).FirstOrDefault();
                if (value == null) {
                    hataMessage = ("no app default setting found");
                    return hataMessage;
                }
                if (!Json.IsJson(value)) {
                    hataMessage = ("app default setting not saved in json format");
                    return hataMessage;
                }
                
                var s = JsonConvert.DeserializeObject<Dictionary<string, string>>(value);
                // Both excluded keys are written back with their current values, so
                // InitiateSetting leaves them as they are.
                s["default_setting"] = value;
                s["db_version"] = SqlQuerySettingTable("db_version");



                InitiateSetting(s);
            }
            catch (Exception ex)
            { 
            hataMessage = (ex.Message);
            }
            return hataMessage;

        }

        public void ShowSettingInControls(Control form_font_size=null , Control font_factor=null) {
            if (form_font_size != null)
                form_font_size.Text = SqlQuerySettingTable("form_font_size");
            if (font_factor != null)
                font_factor.Text = SqlQuerySettingTable("font_factor");
        }
        /// <summary>
        /// When both values are given, only the result of the second update is returned.
        /// </summary>
        public string UpdateSetting(string form_font_size=null, string font_factor=null) {
            string hataMessage = string.Empty;
            if (form_font_size != null)
                hataMessage = ExecuteUpdateSettingTable("form_font_size",form_font_size);
            if (font_factor != null)
                hataMessage = ExecuteUpdateSettingTable("font_factor",font_factor);

            return hataMessage;



        }
        public string ExecuteUpdateSettingTable(string key , string value) {
            var sql = "update " + setting_table_name + " set value='" + EscapeSql(value) + "' where [key]='" + EscapeSql(key) + "'";
            var result = Database.ExecuteQuery(db, sql);
            return result;
        }
        public bool CheckSettingIsSet(string is_set_key, Type setting_enum_type)
        {
            var q = SqlQuerySettingTable(is_set_key);
            // Every name in the enum gets a row, so later reads and updates of those keys find
            // one.
            foreach (var setKey in Enum.GetValues(setting_enum_type)) // creating setting enum key if not created
            {
                AddKeyToSettingTB(setKey.ToString());
            }
            // Only a missing value or the exact string "false" counts as unset; any other text,
            // including "False", counts as set.
            return !(q == null || q == "false");
        }
        public void UpdateTableSchema(string exe_query, string new_version) {
            // A null or empty query skips the schema change but still stores the new version.
            if (exe_query != null && exe_query != "")
                Database.ExecuteQuery(db, exe_query);
            ExecuteUpdateSettingTable("db_version", new_version);
        

        }
        /// <summary>
        /// Returns the first matching value. For example, a missing key and a row whose value is
        /// null both yield default_if_empty.
        /// </summary>
        public string SqlQuerySettingTable(string key , string default_if_empty=null)
        {
            var sql = "select value from " + setting_table_name + " where [key]='" + EscapeSql(key) + "'";
            var li = Database.SqlQuery<string>(db, sql);

            if (li == null) { return default_if_empty; }
            var li_default_if_empty = li.DefaultIfEmpty(default_if_empty);
            var value = li_default_if_empty.FirstOrDefault();
            value = value == null ? default_if_empty : value;
            return value;
        }
        /// <summary>
        /// Row shape for the key/value query in SetDefaultSetting.
        /// </summary>
        class DefaultSetting {
            public string key { get; set; }
            public string value { get; set; }
        }
    }
}
