/*
 * Reads, deletes and saves mutual fund SWP master rows in SQL Server through DataLib, and loads
 * the folio and fund look-up tables. Reads and deletes run single text EXECUTE statements against
 * the application database's stored procedures. SaveMaster does all of its work in one
 * transaction. SaveSWPData calls spSWPSave and writes back the assigned ID. Then either back-dated
 * installments are created through CreateTransactions, or a next withdrawal date is computed with
 * CommonMethods and stored. The date and helper fields carry state between these steps and across
 * calls on the same instance.
 */
#region Class:Mutual Fund SWP

using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{

    #region Class:Mutual Fund SWP

    /// <summary>
    /// This class is used to perform Mutual Fund SWP database operation
    /// </summary>
    internal class SWP
    {
        #region MasterColumnIndex:SWP
        /// <summary>
        /// Positions in the parameter array that SaveSWPData sends to spSWPSave. ERROR_MESSAGE and
        /// SWP_ID are input-output slots that the procedure fills. SWP_ID at 16 is the last slot,
        /// so the array needs 17 entries.
        /// </summary>
        private const int FUND_ID = 0;
        private const int FOLIO_ID = 1;
        private const int START_DATE = 2;
        private const int END_DATE = 3;
        private const int WITH_TYPE = 4;
        private const int EXIT_LODE = 5;
        private const int FREQUENCY = 6;
        private const int NO_OF_INSTALLMENT = 7;
        private const int WITH_BASIS = 8;
        private const int WITH_AMOUNT = 9;
        private const int WITH_UNIT = 10;
        private const int NEXT_SWP_DATE = 11;
        private const int REMARKS = 12;
        private const int IS_AUTO_CREATED = 13;
        private const int MODIFY_BY = 14;
        private const int ERROR_MESSAGE = 15;
        private const int SWP_ID = 16;

        #endregion

        #region SWPStoredProcedureColumnIndex:SWP

        private const int SWP_SWPID = 0;
        private const int SWP_NEXTSWPDATE = 1;

        #endregion

        #region OutwardStoredProcedureColumnIndex:SWP

        private const int OUTWARD_FOLIO_ID = 0;
        private const int OUTWARD_REGI_TRAN_NO = 1;
        private const int OUTWARD_TRANSACTION_DATE = 2;
        private const int OUTWARD_TRANSACTION_TYPE_ID = 3;
        private const int OUTWARD_FUND_ID = 4;
        private const int OUTWARD_AMOUNT = 5;
        private const int OUTWARD_UNITS = 6;
        private const int OUTWARD_NAV = 7;
        private const int OUTWARD_NETT_NAV = 8;
        private const int OUTWARD_TRAN_LOAD_PERC = 9;
        private const int OUTWARD_TRAN_LOAD_AMOUNT = 10;
        private const int OUTWARD_STT = 11;
        private const int OUTWARD_PAYMENT_MODE = 12;
        private const int OUTWARD_ENTRY_MODE = 13;
        private const int OUTWARD_WITH_AVAILABLE_DATE = 14;
        private const int OUTWARD_MODIFY_BY = 15;
        private const int OUTWARD_REMARKS = 16;
        /// <summary>
        /// Besides naming its outward position, this value of 17 sizes the spSWPSave parameter
        /// array in SaveSWPData, which matches the master slots 0 to 16.
        /// </summary>
        private const int OUTWARD_SALE_CHAN_ID = 17;
        private const int OUTWARD_BRANCH_ID = 18;
        private const int OUTWARD_BROK_FROM = 19;
        private const int OUTWARD_BROK_FROM_ID = 20;
        private const int OUTWARD_DISTRIBUTOR_ID = 21;
        private const int OUTWARD_SUPRESS_VALIDATION = 22;
        private const int OUTWARD_ERROR_MESSAGE = 23;
        private const int OUTWARD_TRANSACTION_ID = 24;

        #endregion

        #region Constants:ProcessSWP

        /// <summary>
        /// Enum for basis of WithdrawAt
        /// </summary>
        private enum WithdrawlBasis : byte
        {
            /// <summary>
            /// Units follows implicitly as 2.
            /// </summary>
            Amount = 1,
            Units
        }
        #endregion

        #region LocalVariables:ProcessSWP
        /// <summary>
        /// Daily Freqyency Type of SIP Date
        /// </summary>
        private const char FREQUENCYTYPE_DAILY = 'D';

        /// <summary>
        /// Weekly Freqyency Type of SIP Date
        /// </summary>
        private const char FREQUENCYTYPE_WEEKLY = 'W';

        /// <summary>
        /// Yearly Freqyency Type of SIP Date
        /// </summary>
        private const char FREQUENCYTYPE_YEARLY = 'Y';

        /// <summary>
        /// Foerthly Weekly Freqyency Type of SIP Date
        /// </summary>
        private const char FREQUENCYTYPE_FORTHWEEKLY = 'F';

        /// <summary>
        /// Monthly Freqyency Type of SIP Date
        /// </summary>
        private const char FREQUENCYTYPE_MONTHLY = 'M';

        /// <summary>
        /// Half Yearly Freqyency Type of SIP Date
        /// </summary>
        private const char FREQUENCYTYPE_HALFYEARLY = 'H';

        /// <summary>
        /// Quarterly Freqyency Type of SIP Date
        /// </summary>
        private const char FREQUENCYTYPE_QUARTERLY = 'Q';

        private DateTime dueDateCopy;

        /// <summary>
        /// Cursor for the next withdrawal date in SaveMaster. It starts at the same placeholder
        /// date as the other date fields and is overwritten before it is read.
        /// </summary>
        private DateTime nextSWPDate = new DateTime(1900, 1, 1);

        private DateTime startDate = new DateTime(1900, 1, 1);

        private DateTime endDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Set from the row's StarDate in SaveMaster. Comparing it with today chooses between
        /// creating back-dated installments and scheduling the next date.
        /// </summary>
        private DateTime dueDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Read from the row's Frequency column and passed to GetSIPNextDate. Convert.ToChar throws
        /// when that text is not exactly one character.
        /// </summary>
        private char frequency;

        private DateTime planNextSWPDate = new DateTime(1900, 1, 1);

        private DataTable holidayDateTable = new DataTable();

        private int navDates = 0;

        private string str = "";

        private int installments = 0;

        private bool isPlanDateBackDated = false;

        /// <summary>
        /// Recreated on every SaveMaster call. It supplies GetSIPNextDate and UpdateSWPNextDate.
        /// </summary>
        private CommonMethods commonMethods = null;

        /// <summary>
        /// Created once per SWP instance by CreateCommonLibCreateTransactionsInstance and reused
        /// afterwards.
        /// </summary>
        private CreateTransactions createTransactions = null;

        private Shared.DBParameters dbParametersInward = null;

        private Shared.DBParameters dbParametersOutward = null;

        #endregion

        /// <summary>
        /// Shared result holder. SaveSWPData and SetDBParametersForSWP each replace it with a new
        /// collection and return that same object, so a later call overwrites what an earlier call
        /// left here.
        /// </summary>
        private Bralerio.Shared.DBParameters dbParameters = null;

        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        /// <summary>
        /// Every query in this class runs through the given DataLib; nothing is opened here.
        /// </summary>
        internal SWP(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL literal, e.g. a'b
        /// becomes a''b. Null passes through as null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs spSWPGetRow with the ID converted to int, so a non-numeric string throws
        /// FormatException before any query runs and null becomes 0. When nothing matches, a new
        /// detached row carrying the result's columns comes back instead of null.
        /// </summary>
        internal DataRow GetMasterRow(object swpID)
        {

            DataTable dataTable = null;
            DataRow dataRow = null;
            try
            {
                dataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."
                            + DBSettings.DBObjectOwner + ".spSWPGetRow " + Convert.ToInt32(swpID));
                dataRow = dataTable.Rows.Count >= 1 ? dataTable.Rows[0] : dataTable.NewRow();
            }
            catch (SqlException)
            {
                // Each catch rethrows with the original stack trace intact, so callers see the
                // SqlException, OleDbException or other exception unchanged.
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return dataRow;
        }

        /// <summary>
        /// Runs spSWPDelete for the ID converted to int. The result is true whenever the statement
        /// completes; any failure is rethrown, so false is never returned.
        /// </summary>
        internal bool DeleteMaster(object swpID)
        {
            string argument = "";
            bool status = false;
            try
            {
                argument = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." +
                            DBSettings.DBObjectOwner + ".spSWPDelete " + Convert.ToInt32(swpID);
                this.dataLibrary.ExecuteNonQuery(CommandType.Text, argument);
                status = true;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return status;
        }
        /// <summary>
        /// Maps the master row onto the names that CreateTransactions.SavePreviousTransactions
        /// receives. StarDate goes in as TranDate, WithAmou as Amount, NoOfInst as NoOfTran and
        /// WithUnit as Units. Remarks is fixed text rather than the row's own remarks. A column
        /// missing from swpRow makes the indexer throw ArgumentException.
        /// </summary>
        internal Shared.DBParameters SetDBParametersForSWP(DataRow swpRow)
        {
            try
            {
                dbParameters = new Shared.DBParameters();
                dbParameters.Add(new Shared.DBParameter("SWPID", swpRow["SWPID"]));
                dbParameters.Add(new Shared.DBParameter("AMCID", swpRow["AMCID"]));
                dbParameters.Add(new Shared.DBParameter("FoliID", swpRow["FoliID"]));
                dbParameters.Add(new Shared.DBParameter("FundID", swpRow["FundID"]));
                dbParameters.Add(new Shared.DBParameter("Remarks", "Automatically created back dated transactions."));
                dbParameters.Add(new Shared.DBParameter("TranDate", swpRow["StarDate"]));
                dbParameters.Add(new Shared.DBParameter("EndDate", swpRow["EndDate"]));
                dbParameters.Add(new Shared.DBParameter("WithType", swpRow["WithType"]));
                dbParameters.Add(new Shared.DBParameter("ExitLoad", swpRow["ExitLoad"]));
                dbParameters.Add(new Shared.DBParameter("Frequency", swpRow["Frequency"]));
                dbParameters.Add(new Shared.DBParameter("Amount", swpRow["WithAmou"]));
                dbParameters.Add(new Shared.DBParameter("NoOfTran", swpRow["NoOfInst"]));
                dbParameters.Add(new Shared.DBParameter("WithBasi", swpRow["WithBasi"]));
                dbParameters.Add(new Shared.DBParameter("Units", swpRow["WithUnit"]));
                dbParameters.Add(new Shared.DBParameter("IsAutoCrea", swpRow["IsAutoCrea"]));
                dbParameters.Add(new Shared.DBParameter("NextSWPDate", swpRow["NextSWPDate"]));
                dbParameters.Add(new Shared.DBParameter("ModiBy", swpRow["ModiBy"]));
                return dbParameters;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only after the commit. Every failure rolls back and rethrows, so false
        /// never reaches the caller.
        /// </summary>
        internal bool SaveMaster(DataRow swpRow)
        {
            IDbTransaction trans = null;
            IDbConnection conne = null;
            bool status = false;
            int swpId = 0;
            // Kept so the finally block can restore the row's ID, because SaveSWPData writes the
            // new ID into swpRow before the transaction commits.
            object swpIDBeforeSave = swpRow["SWPID"];
            string message = "";

            SaveTransactionStatus saveTransactionsStatus;
            Bralerio.Shared.DBParameters dBParameters = null;
            Bralerio.AppServices.Exception.ErrorCollection errorList =
            new Bralerio.AppServices.Exception.ErrorCollection();

            try
            {
                conne = dataLibrary.GetConnection();
                // spSWPSave, the back-dated installments and the next-date update all use this
                // transaction, so they commit or roll back together.
                trans = conne.BeginTransaction();
                // Stays FullySaved unless SavePreviousTransactions reports otherwise.
                saveTransactionsStatus = SaveTransactionStatus.FullySaved;
                dBParameters = SaveSWPData(swpRow, trans);
                message = Convert.ToString(dBParameters.Item("Message").Value);
                swpId = Convert.ToInt32(dBParameters.Item("SWPID").Value);

                CreateCommonLibCreateTransactionsInstance();

                // A new CommonMethods is created for each save, before either branch below needs
                // it.
                commonMethods = new CommonMethods(this.dataLibrary);

                // A non-empty message from spSWPSave is a rule failure. Throwing it as an
                // application exception sends control to the rollback below, so the saved row is
                // undone.
                if (message != "")
                {
                    errorList.Add(message);
                    throw new Bralerio.AppServices.Exception.Exception(errorList);
                }
                // These conversions go through ToString, so a DBNull column becomes empty text and
                // Convert.ToDateTime, ToInt32 or ToChar throws FormatException.
                dueDate = Convert.ToDateTime(swpRow["StarDate"].ToString());
                installments = Convert.ToInt32(swpRow["NoOfInst"].ToString());
                endDate = Convert.ToDateTime(swpRow["EndDate"].ToString());
                frequency = Convert.ToChar(swpRow["Frequency"].ToString());

                // With PlanSave "0", only Mode "Add" does more than spSWPSave; any other mode
                // stops here. Any other PlanSave value recomputes NextSWPDate whatever the mode.
                if (swpRow["PlanSave"].ToString() == "0")
                {
                    if (swpRow["Mode"].ToString() == "Add")
                    {
                        // A start of today or earlier means installments are already due.
                        // Otherwise the start date itself is stored as the next withdrawal date.
                        if (dueDate <= DateTime.Today)
                        {

                            // Recursively save previous transaction till the current date
                            dbParameters = SetDBParametersForSWP(swpRow);
                            // The returned status can be PartiallySaved, which is flagged on the
                            // row after the commit.
                            saveTransactionsStatus = createTransactions.SavePreviousTransactions(trans, MFDEMasters.SWPEntry, dbParameters);
                        }
                        else
                        {
                            commonMethods.UpdateSWPNextDate(trans, dueDate, swpId);
                        }
                    }
                }
                else
                {
                    // Worked case: the start date is three periods back and the end date is still
                    // ahead. The cursor begins at the start date and is advanced until it is no
                    // longer before today, so the first such date is stored. A plan already past
                    // its end date gets no next date.
                    if (dueDate <= DateTime.Today)
                    {
                        if (endDate < DateTime.Today)
                        {
                            swpRow["NextSWPDate"] = DBNull.Value;

                        }
                        else
                        {
                            this.nextSWPDate = dueDate;
                            // The loop ends only when GetSIPNextDate returns a date on or after
                            // today. A start date equal to today skips the loop, and today itself
                            // is stored.
                            while (this.nextSWPDate < DateTime.Today)
                            {
                                this.nextSWPDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(swpRow["FundID"]), this.nextSWPDate, frequency, false, false);
                            }
                            swpRow["NextSWPDate"] = this.nextSWPDate;
                        }
                    }
                    else
                        swpRow["NextSWPDate"] = dueDate;

                    // When NextSWPDate is DBNull, IsNull substitutes the placeholder date built
                    // here, so the update always receives a DateTime.
                    commonMethods.UpdateSWPNextDate(trans, Convert.ToDateTime(Bralerio.Shared.DBLibrary.IsNull(swpRow["NextSWPDate"], typeof(DateTime), new System.DateTime(1900, 1, 1))), swpId);
                }
                trans.Commit();
                status = true;

                // Checked after the commit, so the flag describes data that is already stored.
                if (saveTransactionsStatus == SaveTransactionStatus.PartiallySaved)
                {
                    swpRow["IsPartiallySave"] = true;
                }
            }
            catch (Bralerio.AppServices.Exception.Exception)
            {
                // trans is null only when GetConnection or BeginTransaction failed, in which case
                // there is nothing to roll back.
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            }
            catch (SqlException)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            }
            catch (OleDbException)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            }
            catch
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the transaction and connection are released
                // either way.
                if (trans != null)
                {
                    trans.Dispose();
                }
                if (conne != null)
                {
                    conne.Close();
                }
                // A save that did not commit leaves the row with the ID it came with.
                if (!status)
                {
                    swpRow["SWPID"] = swpIDBeforeSave;
                }
                errorList = null;
                dBParameters = null;
            }
            return status;
        }

        /// <summary>
        /// Creates CreateTransactions on first use and keeps it in the field, so repeated saves on
        /// one instance share it.
        /// </summary>
        internal void CreateCommonLibCreateTransactionsInstance()
        {
            try
            {
                if (createTransactions == null)
                {
                    createTransactions = new CreateTransactions(this.dataLibrary);
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Calls spSWPSave inside the caller's transaction with 17 typed parameters placed by the
        /// master index constants. A DBNull SWPID is sent as 0. The procedure hands back the stored
        /// ID and any rule message through the two input-output parameters, and both are returned
        /// in a new DBParameters under the names Message and SWPID.
        /// </summary>
        private Bralerio.Shared.DBParameters SaveSWPData(DataRow swpRow, IDbTransaction trans)
        {
            int swpID = 0;
            string message = "";
            string strSPName = "";
            IDbDataParameter[] parameters = null;
            try
            {
                parameters = new IDbDataParameter[OUTWARD_SALE_CHAN_ID];

                if (swpRow["SWPID"] == DBNull.Value)
                {
                    swpID = 0;
                }
                else
                {
                    swpID = Convert.ToInt32(swpRow["SWPID"]);
                }

                strSPName = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." +
                            DBSettings.DBObjectOwner + ".spSWPSave ";

                #region SettingSWPParameter
                parameters[FUND_ID] = new SqlParameter("@fundID", SqlDbType.Int);
                parameters[FUND_ID].Value = swpRow["FundID"];

                parameters[FOLIO_ID] = new SqlParameter("@foliID", SqlDbType.Int);
                parameters[FOLIO_ID].Value = swpRow["FoliID"];

                parameters[START_DATE] = new SqlParameter("@starDate", SqlDbType.SmallDateTime);
                parameters[START_DATE].Value = swpRow["StarDate"];

                parameters[END_DATE] = new SqlParameter("@endDate", SqlDbType.SmallDateTime);
                parameters[END_DATE].Value = swpRow["EndDate"];

                parameters[WITH_TYPE] = new SqlParameter("@withType", SqlDbType.TinyInt);
                parameters[WITH_TYPE].Value = swpRow["WithType"];

                parameters[EXIT_LODE] = new SqlParameter("@exitLoad", SqlDbType.Decimal, 9);
                parameters[EXIT_LODE].Value = swpRow["ExitLoad"];

                parameters[FREQUENCY] = new SqlParameter("@frequency", SqlDbType.Char, 1);
                parameters[FREQUENCY].Value = swpRow["Frequency"];

                parameters[NO_OF_INSTALLMENT] = new SqlParameter("@noOfInst", SqlDbType.SmallInt);
                parameters[NO_OF_INSTALLMENT].Value = swpRow["NoOfInst"];

                parameters[WITH_BASIS] = new SqlParameter("@withBasi", SqlDbType.TinyInt);
                parameters[WITH_BASIS].Value = swpRow["WithBasi"];

                parameters[WITH_AMOUNT] = new SqlParameter("@withAmou", SqlDbType.Decimal, 9);
                parameters[WITH_AMOUNT].Value = swpRow["WithAmou"];

                parameters[WITH_UNIT] = new SqlParameter("@withUnit", SqlDbType.Decimal, 9);
                parameters[WITH_UNIT].Value = swpRow["WithUnit"];

                parameters[NEXT_SWP_DATE] = new SqlParameter("@nextSWPDate", SqlDbType.SmallDateTime);
                parameters[NEXT_SWP_DATE].Value = swpRow["NextSWPDate"];

                parameters[REMARKS] = new SqlParameter("@remarks", SqlDbType.VarChar, 100);
                parameters[REMARKS].Value = swpRow["Remarks"];

                parameters[IS_AUTO_CREATED] = new SqlParameter("@isAutoCrea", SqlDbType.Bit);
                parameters[IS_AUTO_CREATED].Value = swpRow["IsAutoCrea"];

                parameters[MODIFY_BY] = new SqlParameter("@ModiBy", SqlDbType.Int);
                parameters[MODIFY_BY].Value = swpRow["ModiBy"];

                parameters[ERROR_MESSAGE] = new SqlParameter("@errorMessage", SqlDbType.VarChar, 250);
                parameters[ERROR_MESSAGE].Direction = ParameterDirection.InputOutput;

                parameters[SWP_ID] = new SqlParameter("@swpID", SqlDbType.Int);
                parameters[SWP_ID].Direction = ParameterDirection.InputOutput;
                // 0 for a new plan. spSWPSave returns the ID it used through the same parameter.
                parameters[SWP_ID].Value = swpID;

                #endregion

                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, strSPName, parameters);

                // Convert.ToString turns a DBNull or null result into an empty string, which
                // SaveMaster treats as success.
                message = Convert.ToString(parameters[ERROR_MESSAGE].Value);
                // Assigned to the row before the commit, and SaveMaster restores the earlier value
                // if the save then fails. A DBNull output here throws InvalidCastException.
                swpRow["SWPID"] = swpID = Convert.ToInt32(parameters[SWP_ID].Value);

                dbParameters = new Shared.DBParameters();
                dbParameters.Add(new Shared.DBParameter("Message", message));
                dbParameters.Add(new Shared.DBParameter("SWPID", swpID));
                return dbParameters;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                parameters = null;
            }
        }

        /// <summary>
        /// Runs spSWPGetKeyRows with the sort column escaped, bracketed and quoted, e.g. FundName
        /// becomes '[FundName]'. A blank or whitespace-only column sends '' instead, and a null
        /// column throws at Trim.
        /// </summary>
        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable dataTable = null;
            string orderBySortText = "";
            try
            {
                orderBySortText = (orderByColumn.Trim() != "") ? "'[" + EscapeQuotes(orderByColumn) + "]'" : "''";
                dataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."
                           + DBSettings.DBObjectOwner + ".spSWPGetKeyRows " + orderBySortText);
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return dataTable;
        }

        /// <summary>
        /// Runs spTransactionGetLookUp with the parameter values inlined as text. An empty
        /// parameter collection leaves argument empty, so the comma-trimming Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
        {
            DataSet dataset = null;
            string argument = "";

            try
            {

                // Builds a positional argument list in enumeration order. DateTime and string
                // values are quoted, a date in ISO form, e.g. '2011-04-01T00:00:00', DBNull goes
                // in as NULL and other values go in raw. A null Value throws on GetType.
                foreach (Bralerio.Shared.DBParameter dbParameter in parameters)
                {
                    Type dataType = dbParameter.Value.GetType();
                    if (dataType == typeof(DateTime) || dataType == typeof(string))
                    {
                        argument = argument + "'" + EscapeQuotes(dataType == typeof(DateTime) ? ((DateTime)dbParameter.Value).ToString("s") : dbParameter.Value.ToString()) + "'";
                    }
                    else
                    {
                        argument += (dataType == typeof(DBNull) ? "NULL" : dbParameter.Value.ToString());
                    }
                    argument += ",";
                }

                //removing last comma
                argument = argument.Substring(0, argument.Length - 1);

                dataset = this.dataLibrary.ExecuteDataset(CommandType.Text,
                            "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." +
                            DBSettings.DBObjectOwner + ".spTransactionGetLookUp " + argument);

                // The procedure must return at least two result sets. With fewer, renaming the
                // tables throws IndexOutOfRangeException.
                dataset.Tables[0].TableName = "FolioData";
                dataset.Tables[1].TableName = "FundData";

            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return dataset;
        }
    }

    #endregion

}

#endregion
