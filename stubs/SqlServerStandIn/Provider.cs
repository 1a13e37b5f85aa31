// SQL Server stand-in (see README): the ADO.NET provider through which DataLib reaches the
// in-memory database of a StandInServer. It is not SQL Server and speaks no T-SQL beyond the
// command shapes StandInServer reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>
    /// The provider factory of one server: connections, commands and data adapters.
    /// </summary>
    public class StandInFactory : DbProviderFactory
    {
        private readonly StandInServer server;

        internal StandInFactory(StandInServer server)
        {
            this.server = server;
        }

        public override DbConnection CreateConnection() => new StandInConnection(server);
        public override DbCommand CreateCommand() => new StandInCommand();
        /// <summary>
        /// CreateParameter is not overridden, so this factory gives null for it, unlike
        /// SqlClientFactory, which returns a new SqlParameter.
        /// </summary>
        public override DbDataAdapter CreateDataAdapter() => new StandInDataAdapter();
    }

    /// <summary>
    /// Reads a command's result sets into a data set: Table, Table1, ...
    /// </summary>
    public class StandInDataAdapter : DbDataAdapter
    {
    }

    /// <summary>
    /// A failure the server reports, as SQL Server reports its errors.
    /// </summary>
    public class StandInException : DbException
    {
        public StandInException(string message) : base(message)
        {
        }
    }

    public class StandInConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        internal StandInConnection(StandInServer server)
        {
            Server = server;
        }

        internal StandInServer Server { get; }
        public override string ConnectionString { get; set; } = "";
        /// <summary>
        /// Fixed to App whatever ConnectionString holds, and ChangeDatabase below does nothing;
        /// SqlConnection reports and switches the real database.
        /// </summary>
        public override string Database => "App";
        public override string DataSource => "stand-in";
        public override string ServerVersion => "stand-in";
        public override ConnectionState State => state;
        public override void Open()
        {
            // Opening a connection that is already open is ignored here, where SqlConnection
            // throws InvalidOperationException.
            if (state != ConnectionState.Open)
                Server.OpenConnections++;
            state = ConnectionState.Open;
        }

        public override void Close()
        {
            if (state == ConnectionState.Open)
                Server.OpenConnections--;
            state = ConnectionState.Closed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        public override void ChangeDatabase(string databaseName) { }
        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

        /// <summary>
        /// Keeps a copy of the data, which a rollback puts back.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (state != ConnectionState.Open)
                throw new InvalidOperationException("BeginTransaction requires an open connection.");
            // The transaction copies all of the server's data, and a rollback puts that whole copy
            // back whatever the isolation level; SQL Server undoes only this transaction's own
            // changes and keeps other sessions' work.
            return new StandInTransaction(this, isolationLevel, Server.Data.Copy());
        }
    }

    public class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection connection;
        private readonly IsolationLevel isolationLevel;
        private DataSet snapshot;

        internal StandInTransaction(StandInConnection connection, IsolationLevel isolationLevel, DataSet snapshot)
        {
            this.connection = connection;
            this.isolationLevel = isolationLevel;
            this.snapshot = snapshot;
        }

        public override IsolationLevel IsolationLevel => isolationLevel;
        protected override DbConnection DbConnection => connection;

        public override void Commit()
        {
            Complete();
        }

        public override void Rollback()
        {
            connection.Server.Data = Complete();
        }

        private DataSet Complete()
        {
            DataSet kept = snapshot ?? throw new InvalidOperationException("This transaction has completed; it is no longer usable.");
            snapshot = null;
            return kept;
        }
    }

    public class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection parameters = new StandInParameterCollection();

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        public override void Cancel() { }
        public override void Prepare() { }
        /// <summary>
        /// Throws, where SqlCommand.CreateParameter returns a new SqlParameter, so parameters have
        /// to be made by other means and added to the collection.
        /// </summary>
        protected override DbParameter CreateDbParameter() => throw new NotSupportedException();

        public override int ExecuteNonQuery()
        {
            Run();
            // Always -1, where SqlCommand returns the number of rows affected by INSERT, UPDATE
            // and DELETE statements.
            return -1;
        }

        public override object ExecuteScalar()
        {
            DataTable[] tables = Run();
            return tables.Length > 0 && tables[0].Rows.Count > 0 ? tables[0].Rows[0][0] : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            DataTable[] tables = Run();
            return new DataTableReader(tables.Length > 0 ? tables : new[] { new DataTable() });
        }

        private DataTable[] Run()
        {
            if (!(Connection is StandInConnection connection) || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command needs an open connection.");
            if (Transaction != null && Transaction.Connection != connection)
                throw new InvalidOperationException("The transaction is not on the command's connection.");
            return connection.Server.Execute(CommandType, CommandText, parameters.Items);
        }
    }

    /// <summary>
    /// The parameters of a command, in the order they were added.
    /// </summary>
    public class StandInParameterCollection : DbParameterCollection
    {
        internal readonly List<DbParameter> Items = new List<DbParameter>();

        public override int Count => Items.Count;
        public override object SyncRoot => Items;
        public override int Add(object value) { Items.Add((DbParameter)value); return Items.Count - 1; }
        public override void AddRange(Array values) { foreach (object value in values) Add(value); }
        public override void Clear() => Items.Clear();
        public override bool Contains(object value) => Items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => Items.GetEnumerator();
        public override int IndexOf(object value) => Items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => Items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => Items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => Items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => Items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => Items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => Items[index];
        protected override DbParameter GetParameter(string parameterName) => Items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => Items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => Items[IndexOf(parameterName)] = value;
    }
}
