using System;
using System.Data;
using System.Linq;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using SqlServerStandIn;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// A fresh SQL Server stand-in for each test, and a DataLib on it as a business layer makes one.
    /// </summary>
    public abstract class StandInTest
    {
        protected readonly StandInServer server = new StandInServer();

        protected DataLib Lib => new DataLib(server.Factory, "", "App");

        /// <summary>
        /// Sets the row's columns: Set(row, "FundID", 7, "ModiBy", 1).
        /// </summary>
        protected static DataRow Set(DataRow row, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
                row[(string)namesAndValues[i]] = namesAndValues[i + 1] ?? DBNull.Value;
            return row;
        }

        /// <summary>
        /// The message of the business exception the action throws.
        /// </summary>
        protected static string Refusal(Action action) => Assert.Throws<Bralerio.AppServices.Exception.Exception>(action).Message;

        /// <summary>
        /// The column's values, row by row.
        /// </summary>
        protected static object[] Column(DataTable table, string column) => table.Rows.Cast<DataRow>().Select(row => row[column]).ToArray();

        /// <summary>
        /// Lookup parameters with the values, in order.
        /// </summary>
        protected static DBParameters Lookup(params object[] values)
        {
            DBParameters parameters = new DBParameters();
            foreach (object value in values)
                parameters.Add(new DBParameter("P" + parameters.Count(), value));
            return parameters;
        }

        /// <summary>
        /// A one-row table with the columns and values, as the online callers hand their input.
        /// </summary>
        protected static DataTable Input(params object[] namesAndValues)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                table.Columns.Add((string)namesAndValues[i], namesAndValues[i + 1]?.GetType() ?? typeof(object));
            Set(table.Rows.Add(), namesAndValues);
            return table;
        }
    }
}
