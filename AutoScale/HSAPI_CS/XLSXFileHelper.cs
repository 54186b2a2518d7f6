using System.Data;
using System.IO;
using ExcelDataReader;

namespace AutoScale.HSAPI_CS
{
    /// <summary>Reads a sheet of an Excel file (.xlsx or .xls) into a table.</summary>
    public class XLSXFileHelper
    {
        /// <summary>
        /// The first <paramref name="columnCount"/> columns of sheet <paramref name="sheetIndex"/>;
        /// with <paramref name="hasHeader"/> the first row names them; blank rows are left out unless
        /// <paramref name="keepEmptyRows"/>.
        /// </summary>
        public DataTable GetDataTable(string path, int sheetIndex, bool hasHeader, int columnCount, bool keepEmptyRows)
        {
            DataTable table = new DataTable(Path.GetFileNameWithoutExtension(path));
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                for (int i = 0; i < sheetIndex && reader.NextResult(); i++) { }
                bool first = true;
                while (reader.Read())
                {
                    int count = System.Math.Min(columnCount, reader.FieldCount);
                    if (first)
                    {
                        for (int c = 0; c < columnCount; c++)
                        {
                            string name = hasHeader && c < count && reader.GetValue(c) != null ? reader.GetValue(c).ToString() : "Column" + (c + 1);
                            table.Columns.Add(table.Columns.Contains(name) ? name + (c + 1) : name);
                        }
                        first = false;
                        if (hasHeader) continue;
                    }
                    object[] values = new object[columnCount];
                    bool empty = true;
                    for (int c = 0; c < count; c++)
                    {
                        values[c] = reader.GetValue(c);
                        if (values[c] != null && values[c].ToString().Trim().Length > 0) empty = false;
                    }
                    if (!empty || keepEmptyRows) table.Rows.Add(values);
                }
            }
            return table;
        }
    }
}
