/*
 * Reads, saves and deletes upfront reconciliation statements through stored procedures. The
 * internal UpfrontReconcillationStatement builds and runs the SQL, and the public
 * UpfrontReconcillationStatementMaster exposes it through the master-data interface, creating a
 * new helper for each call on the shared DataLib. GetMasterRow appends four period date columns to
 * the fetched row, and SaveMaster reads those same columns back into its parameters, so any row
 * passed to SaveMaster must carry them. Saving runs inside a transaction, and any text returned in
 * the @message output parameter counts as a failure that rolls the transaction back.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;

using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using System.Data;

using System.Data.SqlClient;
using System.Data.OleDb;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{

    internal class UpfrontReconcillationStatement
    {
        DataLib dataLibrary = null;

        #region Command Params Property



        /// <summary>
        /// Positions in the thirteen-slot parameter array built by SaveMaster. They must stay
        /// distinct and below 13. ERROR_MESSAGE, the last slot, is read back after the procedure
        /// runs.
        /// </summary>
        const int CMD_PARAMS_DISTRIBUTOR_ID = 0;
        const int CMD_PARAMS_BROKERAGE_FROM = 1;
        const int CMD_PARAMS_BROKERAGE_FROM_ID = 2;
        const int CMD_PARAMS_STATEMENT_DATE = 3;
        const int CMD_PARAMS_PERIOD_FROM = 4;
        const int CMD_PARAMS_PERIOD_TO = 5;
        const int CMD_PARAMS_STATEMENT_ID = 6;
        const int CMD_PARAMS_MODIFY_BY = 7;
        const int CMD_PARAMS_FIRST_PERIOD_FROM = 8;
        const int CMD_PARAMS_FIRST_PERIOD_TO = 9;
        const int CMD_PARAMS_SECOND_PERIOD_FROM = 10;
        const int CMD_PARAMS_SECOND_PERIOD_TO = 11;
        const int CMD_PARAMS_ERROR_MESSAGE = 12;

        #endregion Command Params Property


        internal UpfrontReconcillationStatement(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        //to retrieve the master record
        internal DataRow GetMasterRow(object statementID)
        {
            DataTable statementRows = null;
            DataRow statementRow = null;

            try
            {
                // The id goes through Convert.ToInt32, so a null id becomes 0 and a non-numeric
                // one throws before any database call. For example, "5" produces
                // "...spUpfrontReconcillationGetRow 5".
                statementRows = dataLibrary.GetDataTable(" EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner 
                + ".spUpfrontReconcillationGetRow " + System.Convert.ToInt32(statementID));


                /*For add and edit mode page gets disturbed because of tz values present. 
                 * It will give error as timestamp difference between local computer and server.
                 * For this creating new colums with same name and passing the result.
                 */
                statementRows.Columns.Add("FirstPeriFrom", typeof(System.DateTime));
                // The columns are added after the query returns, so a fetched row holds DBNull in
                // all four. SaveMaster then sends DBNull for the first and second period
                // parameters unless the caller fills these columns in.
                statementRows.Columns.Add("FirstPeriTo", typeof(System.DateTime));
                statementRows.Columns.Add("SecondPeriFrom", typeof(System.DateTime));
                statementRows.Columns.Add("SecondPeriTo", typeof(System.DateTime));
                // When no statement matches, NewRow returns a blank row that is not attached to
                // the table but has the same schema, including the four added columns. Callers
                // therefore get a usable row rather than null.
                statementRow = (statementRows.Rows.Count >= 1 ? statementRows.Rows[0] : statementRows.NewRow());
            }
            catch (SqlException ex)
            {
                // Every catch rethrows unchanged, so conversion failures from the id also reach
                // the caller from here.
                throw;
            }
            catch (OleDbException ex)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return statementRow;
        }

        //to delete the selected key
        internal bool DeleteMaster(object statementID)
        {
            string spDeleteStatementCmd = "";
            bool deleted = false;

            try
            {
                // The id is converted the same way as in GetMasterRow and appended to a text
                // command rather than passed as a parameter.
                spDeleteStatementCmd = "EXECUTE " 
                + /* inserted db name */ DBSettings.AppDBName(dataLibrary.DBInUse) + "." 
                + /* inserted object owner */ DBSettings.DBObjectOwner + ".spUpfrontReconcillationDelete " 
                + System.Convert.ToInt32(statementID);

                dataLibrary.ExecuteNonQuery(CommandType.Text, spDeleteStatementCmd);

                // Set whenever ExecuteNonQuery returns without throwing. The affected row count is
                // not examined, so an id that matches nothing still yields true.
                deleted = true;
            }
            catch (SqlException ex)
            {
                throw;
            }
            catch (OleDbException ex)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return deleted;
        }

        //to save the master
        internal bool SaveMaster(System.Data.DataRow upfrontReconcillationRow)
        {
            string spName = "";
            string errorMessage = "";

            // to handle tranctions.
            IDbTransaction trans = null;
            IDbConnection connection = null;

            IDbDataParameter[] cmdParams = null;
            bool saved = false;

            Bralerio.AppServices.Exception.ErrorCollection errorCollection = null;

            try
            {
                spName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUpfrontReconcillationSave";

                errorCollection = new Bralerio.AppServices.Exception.ErrorCollection();

                // Thirteen slots, one for each index constant from 0 to 12.
                cmdParams = new IDbDataParameter[13];

                // Values are read from the row by column name. A column missing from the row
                // throws ArgumentException here, before any connection or transaction is opened.
                cmdParams[CMD_PARAMS_DISTRIBUTOR_ID] = new SqlParameter("@distID", SqlDbType.Int); cmdParams[CMD_PARAMS_DISTRIBUTOR_ID].Value = upfrontReconcillationRow["DistID"];
                cmdParams[CMD_PARAMS_BROKERAGE_FROM] = new SqlParameter("@brokFrom", SqlDbType.Int); cmdParams[CMD_PARAMS_BROKERAGE_FROM].Value = upfrontReconcillationRow["BrokFrom"];
                cmdParams[CMD_PARAMS_BROKERAGE_FROM_ID] = new SqlParameter("@brokfromID", SqlDbType.Int); cmdParams[CMD_PARAMS_BROKERAGE_FROM_ID].Value = upfrontReconcillationRow["BrokFromID"];
                cmdParams[CMD_PARAMS_STATEMENT_DATE] = new SqlParameter("@statDate", SqlDbType.SmallDateTime); cmdParams[CMD_PARAMS_STATEMENT_DATE].Value = upfrontReconcillationRow["StatDate"];
                cmdParams[CMD_PARAMS_PERIOD_FROM] = new SqlParameter("@periFrom", SqlDbType.SmallDateTime); cmdParams[CMD_PARAMS_PERIOD_FROM].Value = upfrontReconcillationRow["PeriFrom"];
                cmdParams[CMD_PARAMS_PERIOD_TO] = new SqlParameter("@periTo", SqlDbType.SmallDateTime); cmdParams[CMD_PARAMS_PERIOD_TO].Value = upfrontReconcillationRow["PeriTo"];
                cmdParams[CMD_PARAMS_STATEMENT_ID] = new SqlParameter("@statID", SqlDbType.Int); cmdParams[CMD_PARAMS_STATEMENT_ID].Value = upfrontReconcillationRow["StatID"];
                cmdParams[CMD_PARAMS_MODIFY_BY] = new SqlParameter("@ModiBy", SqlDbType.Int); cmdParams[CMD_PARAMS_MODIFY_BY].Value = upfrontReconcillationRow["ModiBy"];
                // These four read the columns that GetMasterRow appends, so a row built elsewhere
                // must define FirstPeriFrom, FirstPeriTo, SecondPeriFrom and SecondPeriTo.
                cmdParams[CMD_PARAMS_FIRST_PERIOD_FROM] = new SqlParameter("@FirstPeriFrom", SqlDbType.DateTime); cmdParams[CMD_PARAMS_FIRST_PERIOD_FROM].Value = upfrontReconcillationRow["FirstPeriFrom"];
                cmdParams[CMD_PARAMS_FIRST_PERIOD_TO] = new SqlParameter("@FirstPeriTo", SqlDbType.DateTime); cmdParams[CMD_PARAMS_FIRST_PERIOD_TO].Value = upfrontReconcillationRow["FirstPeriTo"];
                cmdParams[CMD_PARAMS_SECOND_PERIOD_FROM] = new SqlParameter("@SecondPeriFrom", SqlDbType.DateTime); cmdParams[CMD_PARAMS_SECOND_PERIOD_FROM].Value = upfrontReconcillationRow["SecondPeriFrom"];
                cmdParams[CMD_PARAMS_SECOND_PERIOD_TO] = new SqlParameter("@SecondPeriTo", SqlDbType.DateTime); cmdParams[CMD_PARAMS_SECOND_PERIOD_TO].Value = upfrontReconcillationRow["SecondPeriTo"];
                // Seeded with an empty string and marked InputOutput so the procedure can send
                // back error text. An empty value after execution means success.
                cmdParams[CMD_PARAMS_ERROR_MESSAGE] = new SqlParameter("@message", SqlDbType.VarChar, 100); cmdParams[CMD_PARAMS_ERROR_MESSAGE].Direction = ParameterDirection.InputOutput; cmdParams[CMD_PARAMS_ERROR_MESSAGE].Value = "";

                connection  = dataLibrary.GetConnection();
                // The transaction is started only after every parameter is built, and it is passed
                // to ExecuteNonQuery so that the procedure runs inside it.
                trans = connection.BeginTransaction();

                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, spName, cmdParams);

                // Convert.ToString turns both null and DBNull into an empty string, so a NULL
                // message from the procedure also counts as success.
                errorMessage = System.Convert.ToString(cmdParams[CMD_PARAMS_ERROR_MESSAGE].Value);

                // A non-empty message is wrapped in the error collection and thrown. The first
                // catch block then rolls back, so the commit below is skipped.
                if (errorMessage != "")
                {
                    errorCollection.Add(errorMessage);

                    throw new Bralerio.AppServices.Exception.Exception(errorCollection);
                }

                // The commit happens only after the message check passes.
                trans.Commit();

                saved = true;
            }
            catch (Bralerio.AppServices.Exception.Exception vmGoldEx)
            {
                // Every catch rolls back only when a transaction exists. A null trans means the
                // failure came before BeginTransaction, for example while reading row columns, so
                // there is nothing to undo.
                if (trans != null)
                {
                    trans.Rollback();
                }

                throw;
            }
            catch (SqlException ex)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }

                throw;
            }
            catch (OleDbException ex)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                
                throw;
            }
            catch (System.Exception ex)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }

                throw;
            }
            finally
            {
                if (trans != null)
                {
                    // Runs on every path, after either the commit or a rollback.
                    trans.Dispose();
                }
                cmdParams = null;
                errorCollection = null;
            }

            // This line is reached only after a commit, so the value returned is always true;
            // every failure leaves through an exception instead.
            return saved;
        }

        //to get the key data
        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable statementKeyRows = null;
            string sortColumn = "";

            try
            {
                // The column is bracketed and its quote characters are doubled, so it travels as
                // one SQL string literal. For example, Stat]Date becomes '[Stat]]Date]', and a
                // blank or whitespace-only value becomes ''. A null orderByColumn throws at Trim.
                sortColumn = (orderByColumn.Trim() != "" ? "'[" + orderByColumn.Replace("]", "]]").Replace("'", "''") + "]'" : "''");

                // The bracketed name is passed as a string argument to the key-rows procedure,
                // which receives it as its sort column.
                statementKeyRows = dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) 
                    + "." + DBSettings.DBObjectOwner + ".spUpfrontReconcillationGetKeyRows " + sortColumn);
            }
            catch (SqlException ex)
            {
                throw;
            }
            catch (OleDbException ex)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return statementKeyRows;
        }

    }
}



namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class UpfrontReconcillationStatementMaster : IDEMasterDALNew
    {
        DataLib dataLibrary = null;

        /// <summary>
        /// constructor that sets the datalib instance
        /// </summary>
        public UpfrontReconcillationStatementMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }



        /// <summary>
        /// Filtering is not supported: an assigned value is discarded and reads always return null.
        /// </summary>
        public Bralerio.Shared.DBParameters FilterParameters
        {
            set
            {
            }
            get
            {
                return null;
            }
        }

        /// <summary>
        /// There is no lookup view for statements, so this always returns null.
        /// </summary>
        public System.Data.DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
        {
            return null;
        }

        /// <summary>
        /// Returns false without examining the row.
        /// </summary>
        public bool ValidateMaster(System.Data.DataRow masterRow)
        {
            return false;
        }

        /// <summary>
        /// Each public method creates a new UpfrontReconcillationStatement on the shared DataLib,
        /// calls its matching method and returns that result, with exceptions passing through
        /// unchanged.
        /// </summary>
        public System.Data.DataRow GetMasterRow(object statementID)
        {
            UpfrontReconcillationStatement statement = null;

            try
            {
                statement = new UpfrontReconcillationStatement(dataLibrary);

                return statement.GetMasterRow(statementID);
            }
            catch
            {
                throw;
            }
            finally
            {
                statement = null;
            }
        }

        public System.Data.DataTable GetMasterKeyData(string sortColumn)
        {
            UpfrontReconcillationStatement statement = null;

            try
            {
                statement = new UpfrontReconcillationStatement(dataLibrary);

                return statement.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
            finally
            {
                statement = null;
            }
        }

        public bool DeleteMaster(object statementID)
        {
            UpfrontReconcillationStatement statement = null;

            try
            {
                statement = new UpfrontReconcillationStatement(dataLibrary);

                return statement.DeleteMaster(statementID);
            }
            catch
            {
                throw;
            }
            finally
            {
                statement = null;
            }
        }

        public bool SaveMaster(System.Data.DataRow statementRow)
        {
            UpfrontReconcillationStatement statement = null;

            try
            {
                statement = new UpfrontReconcillationStatement(dataLibrary);

                return statement.SaveMaster(statementRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                statement = null;
            }
        }

    }
}
