// SQL Server stand-in (see README): one in-memory database whose tables live in a DataSet, and
// the procedures and statements the DAL sends, run in C# on that data. The database and owner
// parts of a name (App.dbo.spX) are ignored, so the application and common databases are one.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// One server: its data, its provider factory, and its procedures (Procedures.cs).
    /// </summary>
    public partial class StandInServer
    {
        private static readonly Regex Select = new Regex(@"^\s*select\s+(?:count\s*\(\s*(?<count>\w+)\s*\)|(?<column>\w+))\s+from\s+(?<table>[\w.]+)\s+where\s+(?<where>\w+)\s*=\s*(?<value>-?\d+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Exec = new Regex(@"^\s*(?:exec(?:ute)?\s+)?(?<name>[\w.]+)(?<args>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly Dictionary<string, Func<Call, DataTable[]>> procedures = new Dictionary<string, Func<Call, DataTable[]>>(StringComparer.OrdinalIgnoreCase);

        public StandInServer()
        {
            Factory = new StandInFactory(this);
            RegisterProcedures();
        }

        /// <summary>
        /// The provider to hand to DataLib.
        /// </summary>
        public StandInFactory Factory { get; }

        /// <summary>
        /// The connections opened and not closed yet, as a server counts its sessions.
        /// </summary>
        public int OpenConnections { get; internal set; }

        /// <summary>
        /// The database's tables.
        /// </summary>
        public DataSet Data { get; internal set; } = new DataSet("App");

        /// <summary>
        /// Seeds a row: Add("Fund", "FundID", 1, "AMCID", 5).
        /// </summary>
        public DataRow Add(string table, params object[] namesAndValues)
        {
            DataRow row = Table(table).NewRow();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                row[(string)namesAndValues[i]] = namesAndValues[i + 1] ?? DBNull.Value;
            row.Table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// The rows of a table, in the order they were stored.
        /// </summary>
        public DataRow[] Rows(string table) => Table(table).Select();

        /// <summary>
        /// The table, made with its schema's columns the first time it is used.
        /// </summary>
        internal DataTable Table(string name)
        {
            if (!Data.Tables.Contains(name))
            {
                if (!Schema.TryGetValue(name, out string[] columns))
                    throw new StandInException("Invalid object name '" + name + "'.");
                DataTable table = Data.Tables.Add(name);
                foreach (string column in columns)
                    table.Columns.Add(column, typeof(object));
            }
            return Data.Tables[name];
        }

        internal DataTable[] Execute(CommandType commandType, string commandText, List<DbParameter> parameters)
        {
            Call call;
            string name;

            if (commandType == CommandType.StoredProcedure)
            {
                name = commandText.Trim();
                call = new Call(parameters.Select(p => p.Value).ToList(), parameters);
            }
            else
            {
                Match select = Select.Match(commandText);
                if (select.Success)
                    return RunSelect(select);
                Match execute = Exec.Match(commandText);
                if (!execute.Success)
                    throw new StandInException("Incorrect syntax near '" + commandText.Trim() + "'.");
                name = execute.Groups["name"].Value;
                call = new Call(ParseArgs(execute.Groups["args"].Value, parameters), null);
            }

            name = name.Substring(name.LastIndexOf('.') + 1);
            if (!procedures.TryGetValue(name, out Func<Call, DataTable[]> procedure))
                throw new StandInException("Could not find stored procedure '" + name + "'.");
            return procedure(call);
        }

        /// <summary>
        /// SELECT column FROM table WHERE column = number, or SELECT COUNT(column) ...
        /// </summary>
        private DataTable[] RunSelect(Match select)
        {
            string tableName = select.Groups["table"].Value;
            DataRow[] rows = Where(tableName.Substring(tableName.LastIndexOf('.') + 1), select.Groups["where"].Value, int.Parse(select.Groups["value"].Value));

            if (select.Groups["count"].Success)
                return Scalar(rows.Length);
            return new[] { Project(rows, select.Groups["column"].Value) };
        }

        /// <summary>
        /// Comma separated arguments: 'text' with '' for a quote, NULL, numbers, @name (that
        /// command parameter's value) and bare words. An empty argument is a syntax error.
        /// </summary>
        private static List<object> ParseArgs(string text, List<DbParameter> parameters)
        {
            List<object> args = new List<object>();
            int i = 0;

            text = text.Trim();
            if (text.EndsWith(","))
                throw new StandInException("Incorrect syntax near ','.");
            while (i < text.Length)
            {
                while (char.IsWhiteSpace(text[i])) i++;
                if (text[i] == '\'')
                {
                    StringBuilder value = new StringBuilder();
                    for (i++; !(text[i] == '\'' && (i + 1 >= text.Length || text[i + 1] != '\'')); i++)
                    {
                        value.Append(text[i]);
                        if (text[i] == '\'') i++;
                    }
                    args.Add(value.ToString());
                    i = text.IndexOf(',', i) < 0 ? text.Length : text.IndexOf(',', i) + 1;
                }
                else
                {
                    int comma = text.IndexOf(',', i);
                    string token = (comma < 0 ? text.Substring(i) : text.Substring(i, comma - i)).Trim();
                    i = comma < 0 ? text.Length : comma + 1;
                    if (token == "")
                        throw new StandInException("Incorrect syntax near ','.");
                    if (token.Equals("NULL", StringComparison.OrdinalIgnoreCase))
                        args.Add(DBNull.Value);
                    else if (token.StartsWith("@"))
                        args.Add(parameters.First(p => string.Equals(p.ParameterName, token, StringComparison.OrdinalIgnoreCase)).Value);
                    else if (decimal.TryParse(token, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number))
                        args.Add(number == decimal.Truncate(number) && Math.Abs(number) <= int.MaxValue ? (object)(int)number : number);
                    else
                        args.Add(token);
                }
            }
            return args;
        }

        #region Helpers of the procedures

        /// <summary>
        /// One cell.
        /// </summary>
        internal static DataTable[] Scalar(object value)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Column1", typeof(object));
            table.Rows.Add(value ?? DBNull.Value);
            return new[] { table };
        }

        /// <summary>
        /// The rows whose column equals the value.
        /// </summary>
        internal DataRow[] Where(string table, string column, object value) => Rows(table).Where(row => Same(row[column], value)).ToArray();

        /// <summary>
        /// The rows as a table of their own, with the named columns.
        /// </summary>
        internal static DataTable Project(IEnumerable<DataRow> rows, params string[] columns)
        {
            DataTable result = new DataTable();
            foreach (string column in columns)
                result.Columns.Add(column, typeof(object));
            foreach (DataRow row in rows)
                result.Rows.Add(columns.Select(column => row[column]).ToArray());
            return result;
        }

        /// <summary>
        /// Rows of the table as a table of their own, with all its columns.
        /// </summary>
        internal DataTable Project(string table, IEnumerable<DataRow> rows) => Project(rows, Table(table).Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray());

        /// <summary>
        /// All rows ordered by the column in '[Col]' (]] for ]), or by the key for ''.
        /// </summary>
        internal DataTable[] KeyRows(string table, string key, Call call)
        {
            string column = call.Str(0).Trim();
            column = column == "" ? key : column.Substring(1, column.Length - 2).Replace("]]", "]");
            if (!Table(table).Columns.Contains(column))
                throw new StandInException("Invalid column name '" + column + "'.");
            return new[] { Project(table, Rows(table).OrderBy(row => row[column], Comparer<object>.Create(Compare))) };
        }

        /// <summary>
        /// The row with that key, or an empty table with the columns.
        /// </summary>
        internal DataTable[] GetRow(string table, string key, object id) => new[] { Project(table, Where(table, key, id)) };

        internal DataTable[] Delete(string table, string key, object id)
        {
            foreach (DataRow row in Where(table, key, id))
                row.Delete();
            Table(table).AcceptChanges();
            return new DataTable[0];
        }

        /// <summary>
        /// Stores argument i under the i-th name of the list ("-" skips it); a key of 0 or NULL inserts
        /// with the next key, any other replaces that row's values. Text in a ...Date column is
        /// read as a date. A list without the key takes keyValue as the key. The key goes back in
        /// the key's parameter when it is an output.
        /// </summary>
        internal int Save(string table, string key, Call call, string columnList, object keyValue = null)
        {
            string[] columns = columnList.Split(' ').Select(column => column == "-" ? null : column).ToArray();
            int keyIndex = Array.IndexOf(columns, key);
            keyValue = keyIndex >= 0 ? call[keyIndex] : keyValue ?? DBNull.Value;
            int id = keyValue == DBNull.Value ? 0 : Convert.ToInt32(keyValue);
            DataRow row = id == 0 ? null : Where(table, key, id).FirstOrDefault();

            if (row == null)
            {
                id = id != 0 ? id : NextKey(table, key);
                row = Table(table).NewRow();
                Table(table).Rows.Add(row);
            }
            for (int i = 0; i < columns.Length && i < call.Count; i++)
            {
                if (columns[i] != null)
                    row[columns[i]] = columns[i].EndsWith("Date") && call[i] is string ? call.Date(i) : call[i];
            }
            row[key] = id;
            call.Out(keyIndex, id);
            return id;
        }

        internal int NextKey(string table, string key) => Rows(table).Select(row => Convert.ToInt32(row[key])).DefaultIfEmpty(0).Max() + 1;

        /// <summary>
        /// The rows other than the one with key id whose columns equal the values: "Col", value, ...
        /// </summary>
        internal DataRow[] Others(string table, string key, object id, params object[] columnsAndValues)
        {
            return Rows(table).Where(row => !Same(row[key], id)
                && Enumerable.Range(0, columnsAndValues.Length / 2).All(i => Same(row[(string)columnsAndValues[2 * i]], columnsAndValues[2 * i + 1]))).ToArray();
        }

        /// <summary>
        /// Orders NULL first, then dates, numbers (text against a number is read as one) and text
        /// without regard to case, as SQL Server compares them.
        /// </summary>
        internal static int Compare(object a, object b)
        {
            bool aNull = a == null || a == DBNull.Value, bNull = b == null || b == DBNull.Value;
            if (aNull || bNull)
                return aNull.CompareTo(bNull) * -1;
            if (a is DateTime || b is DateTime)
                return ToDate(a).CompareTo(ToDate(b));
            if ((!(a is string) || !(b is string)) && Number(a, out decimal x) && Number(b, out decimal y))
                return x.CompareTo(y);
            return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture).Trim(), Convert.ToString(b, CultureInfo.InvariantCulture).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        internal static bool Same(object a, object b) => Compare(a, b) == 0;

        private static bool Number(object value, out decimal number)
        {
            if (value is bool flag)
            {
                number = flag ? 1 : 0;
                return true;
            }
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// A date from a date, from yyyyMMdd text or from text SQL Server reads as a date.
        /// </summary>
        internal static DateTime ToDate(object value)
        {
            if (value is DateTime date)
                return date;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            return Regex.IsMatch(text, @"^\d{8}$")
                ? DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture)
                : DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        #endregion
    }

    /// <summary>
    /// The arguments of one call, by position, and its output parameters.
    /// </summary>
    public class Call
    {
        private readonly List<object> args;
        private readonly List<DbParameter> outputs;

        internal Call(List<object> args, List<DbParameter> outputs)
        {
            this.args = args;
            this.outputs = outputs;
        }

        internal int Count => args.Count;
        internal object this[int i] => i < args.Count && args[i] != null ? args[i] : DBNull.Value;
        internal bool IsNull(int i) => this[i] == DBNull.Value;
        internal string Str(int i) => Convert.ToString(this[i], CultureInfo.InvariantCulture);
        internal int Int(int i) => Convert.ToInt32(this[i] is string text ? text.Trim() : this[i], CultureInfo.InvariantCulture);
        internal DateTime Date(int i) => StandInServer.ToDate(this[i]);

        /// <summary>
        /// Sets the value of an Output or InputOutput parameter at that position.
        /// </summary>
        internal void Out(int i, object value)
        {
            if (outputs != null && i >= 0 && i < outputs.Count && outputs[i].Direction != ParameterDirection.Input)
                outputs[i].Value = value;
        }
    }
}
