using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace RALLAZO
{
    public class Convertor
    {
        /// <summary>
        /// One T a row. A column fills the public writable property of the same name, converted to
        /// its type; DBNull leaves the default and a column with no property is skipped.
        /// </summary>
        public static List<T> ConvertDataTableToList<T>(DataTable dt)
        {
            List<T> list = new List<T>();
            List<DataColumn> columns = dt.Columns.Cast<DataColumn>().Where(x => typeof(T).GetProperty(x.ColumnName)?.CanWrite == true).ToList();
            foreach (DataRow row in dt.Rows)
            {
                T item = Activator.CreateInstance<T>();
                foreach (DataColumn column in columns)
                {
                    if (row[column] != DBNull.Value)
                        ClassManagement.SetProperty(column.ColumnName, item, row[column]);
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Gives dt the grid's columns by header text and copies at most count grid rows from the
        /// index start, leaving out the new-row placeholder.
        /// </summary>
        public static void MakeDataTableFromDGV(DataGridView dgv, DataTable dt, int count, int start)
        {
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                dt.Columns.Add(column.HeaderText, typeof(object));
            }
            for (int i = start; i < start + count && i < dgv.Rows.Count; i++)
            {
                if (dgv.Rows[i].IsNewRow)
                    continue;
                dt.Rows.Add(dgv.Rows[i].Cells.Cast<DataGridViewCell>().Select(x => x.Value).ToArray());
            }
        }

        public static int InchToPixel(float inch, float dpi)
        {
            return (int)(inch * dpi);
        }

        /// <summary>
        /// The grid's rows as a table whose columns are named after the bound properties
        /// (DataPropertyName, else the column name).
        /// </summary>
        public static DataTable DGVSourceToDataTable(DataGridView dgv)
        {
            DataTable dt = new DataTable();
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                dt.Columns.Add(string.IsNullOrEmpty(column.DataPropertyName) ? column.Name : column.DataPropertyName, typeof(object));
            }
            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (row.IsNewRow)
                    continue;
                dt.Rows.Add(row.Cells.Cast<DataGridViewCell>().Select(x => x.Value).ToArray());
            }
            return dt;
        }

        public class IEnumerableToDatatable
        {
            /// <summary>
            /// A column a public property (nullable types by their underlying type), a row an item.
            /// </summary>
            public static DataTable CopyToDataTable<T>(IEnumerable<T> source)
            {
                DataTable dt = new DataTable(typeof(T).Name);
                PropertyInfo[] properties = typeof(T).GetProperties().Where(x => x.GetIndexParameters().Length == 0).ToArray();
                foreach (PropertyInfo property in properties)
                {
                    dt.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                }
                foreach (T item in source)
                {
                    dt.Rows.Add(properties.Select(x => x.GetValue(item) ?? DBNull.Value).ToArray());
                }
                return dt;
            }
        }

        public static bool IsValidEmail(string email)
        {
            try
            {
                return new System.Net.Mail.MailAddress(email).Address == email;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
