using System;
using System.Data;
using System.Data.Common;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// Runs SQL on the provider chosen by its maker: SqlClientFactory.Instance for SQL Server, or
    /// any other DbProviderFactory. A command without a transaction opens its own connection and
    /// closes it afterwards; a command with a transaction runs on that transaction's connection.
    /// </summary>
    public class DataLib
    {
        private DbProviderFactory factory = null;
        private string connectionString = "";
        private string dbInUse = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="factory">The provider that gives connections, commands and adapters</param>
        /// <param name="connectionString">The connection string of the server</param>
        /// <param name="dbInUse">The database set in use, see DBSettings</param>
        public DataLib(DbProviderFactory factory, string connectionString, string dbInUse)
        {
            this.factory = factory;
            this.connectionString = connectionString;
            this.dbInUse = dbInUse;
        }

        /// <summary>
        /// The database set in use, handed to DBSettings.AppDBName and CommonDBName.
        /// </summary>
        public string DBInUse
        {
            get
            {
                return dbInUse;
            }
        }

        /// <summary>
        /// Returns an open connection; the caller may begin a transaction on it at once.
        /// </summary>
        public IDbConnection GetConnection()
        {
            IDbConnection connection = null;

            try
            {
                connection = factory.CreateConnection();
                connection.ConnectionString = connectionString;
                connection.Open();
                return connection;
            }
            catch
            {
                if (connection != null)
                    connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The first table of the SQL text's result.
        /// </summary>
        public DataTable GetDataTable(string sqlText)
        {
            return ExecuteDataset(CommandType.Text, sqlText).Tables[0];
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(commandType, commandText, null);
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText, IDbDataParameter[] parameters)
        {
            return Run(null, null, commandType, commandText, parameters, command => command.ExecuteNonQuery());
        }

        public int ExecuteNonQuery(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(transaction, commandType, commandText, null);
        }

        public int ExecuteNonQuery(IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] parameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, parameters, command => command.ExecuteNonQuery());
        }

        public DataSet ExecuteDataset(CommandType commandType, string commandText)
        {
            return ExecuteDataset(commandType, commandText, null);
        }

        public DataSet ExecuteDataset(CommandType commandType, string commandText, IDbDataParameter[] parameters)
        {
            return Run(null, null, commandType, commandText, parameters, Fill);
        }

        public DataSet ExecuteDataset(IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] parameters)
        {
            return Run(transaction.Connection, transaction, commandType, commandText, parameters, Fill);
        }

        public DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText, IDbDataParameter[] parameters)
        {
            return Run(connection, null, commandType, commandText, parameters, Fill);
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            return ExecuteScalar(commandType, commandText, null);
        }

        public object ExecuteScalar(CommandType commandType, string commandText, IDbDataParameter[] parameters)
        {
            return Run(null, null, commandType, commandText, parameters, command => command.ExecuteScalar());
        }

        /// <summary>
        /// Fills a data set through the factory's adapter; the tables are named Table, Table1, ...
        /// </summary>
        private DataSet Fill(DbCommand command)
        {
            DataSet dataSet = new DataSet();
            DbDataAdapter adapter = null;

            try
            {
                adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
                return dataSet;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (adapter != null)
                    adapter.Dispose();
            }
        }

        /// <summary>
        /// Builds the command on the given connection, or on a connection of its own that it
        /// closes afterwards, runs it, and takes the parameters off it again so that their output
        /// values stay readable and they can be handed to another command.
        /// </summary>
        private T Run<T>(IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDbDataParameter[] parameters, Func<DbCommand, T> execute)
        {
            bool ownConnection = (connection == null);
            DbCommand command = null;

            try
            {
                if (ownConnection)
                    connection = GetConnection();

                command = (DbCommand)connection.CreateCommand();
                command.CommandType = commandType;
                command.CommandText = commandText;
                command.Transaction = (DbTransaction)transaction;
                if (parameters != null)
                {
                    foreach (IDbDataParameter parameter in parameters)
                    {
                        if (parameter != null)
                            command.Parameters.Add(parameter);
                    }
                }

                return execute(command);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (command != null)
                {
                    command.Parameters.Clear();
                    command.Dispose();
                }
                if (ownConnection && connection != null)
                    connection.Dispose();
            }
        }
    }
}
