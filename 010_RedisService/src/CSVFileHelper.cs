namespace RedisService
{
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>Writes a table as a CSV file.</summary>
    public class CSVFileHelper
    {
        /// <summary>
        /// Writes the column captions and then each row, comma-separated, in the system's default
        /// encoding; the folder is created when missing and an existing file is replaced.
        /// </summary>
        public void SaveCSV_EncodingDefault(DataTable dt, string fullPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullPath)));
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => Cell(c.Caption))));
            foreach (DataRow r in dt.Rows)
                sb.AppendLine(string.Join(",", r.ItemArray.Select(v => Cell(v.ToString()))));
            File.WriteAllText(fullPath, sb.ToString(), Encoding.Default);
        }

        /// <summary>A value holding a comma, quote or line break goes in quotes, its quotes doubled.</summary>
        static string Cell(string s)
        {
            return s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
        }
    }
}
