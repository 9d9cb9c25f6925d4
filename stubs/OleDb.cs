// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0, "Excel 8.0; HDR=YES"), which exists only on Windows:
// the System.Data.OleDb members that sm_cig_pdf calls, working on the .xls file named by "Data Source" through NPOI.
// The first row of a sheet holds the column names; cells come out as Jet hands them (number: double, date: DateTime,
// text: string, empty: DBNull). Statements: SELECT COUNT(*) | * | column FROM [Sheet$] [WHERE column = or > value],
// INSERT INTO [Sheet$] (columns) VALUES (? or 'text', ...), the row written to the file at once.
// Compiled into the program only where the real provider is missing (see src/sm_cig_pdf.csproj).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal HSSFWorkbook workbook;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        private string Source
        {
            get { return Regex.Match(ConnectionString, "Data Source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value; }
        }

        /// <summary>
        /// Calling Open on an already open connection simply rereads the file here, whereas the
        /// real OleDbConnection throws InvalidOperationException.
        /// </summary>
        public void Open()
        {
            using (FileStream stream = File.OpenRead(Source))
            {
                workbook = new HSSFWorkbook(stream);
            }
        }

        internal void Save()
        {
            using (FileStream stream = File.Create(Source))
            {
                workbook.Write(stream);
            }
        }

        internal ISheet Sheet(string name)
        {
            if (workbook == null)
            {
                throw new InvalidOperationException("Connessione chiusa");
            }
            return workbook.GetSheet(name) ?? throw new InvalidOperationException("Foglio " + name + " assente");
        }

        public void Close()
        {
            workbook = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class OleDbParameter
    {
        public object Value { get; set; }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
        /// <summary>
        /// parameterName is dropped and values fill the ? marks in the order they were added; the
        /// real provider also binds positionally but keeps the name on the parameter.
        /// </summary>
        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            OleDbParameter parameter = new OleDbParameter { Value = value };
            Add(parameter);
            return parameter;
        }
    }

    public class OleDbCommand
    {
        private static readonly Regex select = new Regex(@"^\s*SELECT\s+(?<what>.+?)\s+FROM\s+\[(?<sheet>[^\]]+)\$\](\s+WHERE\s+(?<column>\w+)\s*(?<op>[=>])\s*(?<value>\S+))?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex insert = new Regex(@"^\s*INSERT\s+INTO\s+\[(?<sheet>[^\]]+)\$\]\s*\((?<columns>[^)]*)\)\s*VALUES\s*\((?<values>[^)]*)\)\s*$", RegexOptions.IgnoreCase);

        public OleDbCommand()
        {
            Parameters = new OleDbParameterCollection();
        }

        public OleDbCommand(string commandText, OleDbConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; }

        public OleDbDataReader ExecuteReader()
        {
            Match statement = Parse(select);
            // With Connection left null this throws NullReferenceException, while the real
            // OleDbCommand throws InvalidOperationException for a missing connection.
            ISheet sheet = Connection.Sheet(statement.Groups["sheet"].Value);
            List<string> header = Header(sheet);
            List<object[]> rows = new List<object[]>();
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                object[] values = header.Select((name, c) => Value(row?.GetCell(c))).ToArray();
                if (values.Any(v => v != DBNull.Value) && Where(statement, header, values))
                {
                    rows.Add(values);
                }
            }
            return new OleDbDataReader(header, rows);
        }

        // the program asks only SELECT COUNT(*) of it
        public object ExecuteScalar()
        {
            return ExecuteReader().Count;
        }

        public int ExecuteNonQuery()
        {
            Match statement = Parse(insert);
            ISheet sheet = Connection.Sheet(statement.Groups["sheet"].Value);
            List<string> header = Header(sheet);
            string[] columns = statement.Groups["columns"].Value.Split(',').Select(c => c.Trim().Trim('[', ']')).ToArray();
            string[] values = statement.Groups["values"].Value.Split(',').Select(v => v.Trim()).ToArray();
            IRow row = sheet.CreateRow(sheet.LastRowNum + 1);
            int parameter = 0;
            for (int i = 0; i < columns.Length; i++)
            {
                object value = values[i] == "?" ? Parameters[parameter++].Value : values[i].Trim('\'');
                ICell cell = row.CreateCell(Column(header, columns[i]));
                if (value is string text)
                {
                    cell.SetCellValue(text);
                }
                else
                {
                    cell.SetCellValue(Convert.ToDouble(value));
                }
            }
            Connection.Save();
            return 1;
        }

        private Match Parse(Regex form)
        {
            Match statement = form.Match(CommandText);
            if (!statement.Success)
            {
                throw new InvalidOperationException("Istruzione non gestita: " + CommandText);
            }
            return statement;
        }

        private static bool Where(Match statement, List<string> header, object[] values)
        {
            if (!statement.Groups["column"].Success)
            {
                return true;
            }
            object value = values[Column(header, statement.Groups["column"].Value)];
            if (value == DBNull.Value || !double.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), out double number))
            {
                return false;
            }
            double limit = double.Parse(statement.Groups["value"].Value, CultureInfo.InvariantCulture);
            return statement.Groups["op"].Value == "=" ? number == limit : number > limit;
        }

        internal static int Column(List<string> header, string name)
        {
            int column = header.FindIndex(h => string.Equals(h, name.Trim(), StringComparison.OrdinalIgnoreCase));
            if (column < 0)
            {
                throw new IndexOutOfRangeException(name);
            }
            return column;
        }

        private static List<string> Header(ISheet sheet)
        {
            IRow first = sheet.GetRow(sheet.FirstRowNum);
            List<string> header = new List<string>();
            for (int c = 0; first != null && c < first.LastCellNum; c++)
            {
                header.Add(first.GetCell(c)?.ToString().Trim() ?? "");
            }
            return header;
        }

        private static object Value(ICell cell)
        {
            if (cell == null)
            {
                return DBNull.Value;
            }
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            if (type == CellType.Numeric)
            {
                return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
            }
            if (type == CellType.String && cell.StringCellValue.Length > 0)
            {
                return cell.StringCellValue;
            }
            if (type == CellType.Boolean)
            {
                return cell.BooleanCellValue;
            }
            return DBNull.Value;
        }
    }

    public class OleDbDataReader : IDisposable
    {
        private readonly List<string> header;
        private readonly List<object[]> rows;
        private int current = -1;

        internal OleDbDataReader(List<string> header, List<object[]> rows)
        {
            this.header = header;
            this.rows = rows;
        }

        internal int Count
        {
            get { return rows.Count; }
        }

        public bool Read()
        {
            current++;
            return current < rows.Count;
        }

        public object this[string name]
        {
            get
            {
                int column = OleDbCommand.Column(header, name);
                if (current < 0 || current >= rows.Count)
                {
                    throw new InvalidOperationException("Nessun dato per la riga/colonna");
                }
                return rows[current][column];
            }
        }

        /// <summary>
        /// Does nothing here, so Read still works after Close, whereas the real reader throws
        /// InvalidOperationException once closed.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
