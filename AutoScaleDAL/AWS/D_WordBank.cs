using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace AutoScale.DAL.AWS
{
    /// <summary>
    /// Looks into the tables that hold the program's words in several languages: whether a
    /// column exists, and which column holds a language's text.
    /// </summary>
    public class D_WordBank
    {
        private dbHelper.DB _db;

        public D_WordBank()
        {
            _db = new dbHelper.DB();
        }

        public D_WordBank(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
        }

        /// <summary>The columns of [dbName].dbo.[tableName]; an empty dbName is the current database.</summary>
        private DataTable GetColumns(string dbName, string tableName)
        {
            string db = string.IsNullOrWhiteSpace(dbName) ? string.Empty : "[" + dbName.Replace("]", "]]") + "].";
            return _db.ExecuteDataTable("select name from " + db + "sys.columns where object_id = object_id(@table)",
                new SqlParameter("@table", db + "dbo.[" + tableName.Replace("]", "]]") + "]"));
        }

        /// <summary>Non-null when [dbName].dbo.[tableName] has the column; null otherwise.</summary>
        public object CheckLanguageIsExist(string dbName, string tableName, string columnName)
        {
            return GetColumns(dbName, tableName).AsEnumerable()
                .Where(r => string.Equals(r.Field<string>("name"), columnName, System.StringComparison.OrdinalIgnoreCase))
                .Select(r => (object)r.Field<string>("name")).FirstOrDefault();
        }

        /// <summary>
        /// The column of [dbName].dbo.[tableName] that holds the text of <paramref name="language"/>:
        /// the column named as the language code (zh-CN), or written with an underscore (zh_CN), or by
        /// its language part alone (zh). When none exists the code itself is returned.
        /// </summary>
        public string GetLanguageCode(string dbName, string tableName, string language)
        {
            string code = (language ?? string.Empty).Trim();
            var columns = GetColumns(dbName, tableName).AsEnumerable().Select(r => r.Field<string>("name")).ToList();
            foreach (string candidate in new[] { code, code.Replace('-', '_'), code.Split('-')[0] })
            {
                string found = columns.FirstOrDefault(c => string.Equals(c, candidate, System.StringComparison.OrdinalIgnoreCase));
                if (found != null) return found;
            }
            return code;
        }
    }
}
