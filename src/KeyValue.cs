using System.Data;
using System.Linq;

namespace RALLAZO
{
    public class KeyValue
    {
        /// <summary>
        /// Equal: the table's column names must be exactly the expected names, in any order.
        /// Contain: every expected name must be present; extra columns are allowed.
        /// </summary>
        public enum DataTableHeaderCheckType
        {
            Equal,
            Contain
        }

        /// <summary>
        /// Returns "true" when the rule holds, otherwise the message of the first problem found.
        /// </summary>
        public static string CheckDataTableHeaders(DataTable dt, string[] main_headers, DataTableHeaderCheckType check_type)
        {
            if (check_type == DataTableHeaderCheckType.Equal)
                return AccessManagement.CheckAccessHeaders(dt, main_headers);

            var headers = dt.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
            foreach (var item in main_headers)
            {
                if (!headers.Contains(item))
                    return "file does not have column: " + item;
            }
            return "true";
        }
    }
}
