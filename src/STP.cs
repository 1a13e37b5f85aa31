/*
 * Reads, deletes, lists and saves STP master rows by calling stored procedures through the shared
 * DataLib. Reads, deletes, key listings and lookups build EXECUTE text by concatenation.
 * SaveMaster instead opens a transaction and writes the row through spSTPSave with a 32-slot
 * parameter array. Then, depending on the row's PlanSave and Mode values, it either records
 * back-dated transactions through CreateTransactions or works out and stores the next STP date
 * through CommonMethods, and only then commits. The instance fields carry state between those save
 * steps, so an STP object holds one save's dates, frequency and helpers, and STPMaster builds a
 * new one for every call. Any failure in the save rolls the transaction back, puts the row's
 * original STPID back and rethrows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.Exception;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{


    /// <summary>
    /// Holds no connection of its own: every method goes through the DataLib given to the
    /// constructor, and SaveMaster overwrites the date and helper fields on each save, so one
    /// instance should not run two saves at once.
    /// </summary>
    internal class STP
    {
        #region Enums

        /// <summary>
        /// Type of Transaction Save
        /// </summary>
        public enum STPSaveType : byte
        {
            None,
            Both,
            STPIn,
            STPOut
        }

        /// <summary>
        /// Type of Modes
        /// </summary>
        private enum WithdrawlBasis : byte
        {
            Amount = 1,
            Units = 2
        }

        #endregion

        #region Constants

        //Parameter For DEMaster/MF/STP
        private const int FOLIO_ID = 0;
        /// <summary>
        /// Each constant is a slot in SaveSTPData's 32-entry parameter array; they run from 0 to 31
        /// with no gaps so every slot is filled, and adding a parameter needs a new index and a
        /// larger array.
        /// </summary>
        private const int FUND_ID_FROM = 1;
        private const int FUND_ID_TO = 2;
        private const int REMARKS = 3;
        private const int START_DATE = 4;
        private const int END_DATE = 5;
        private const int EXIT_LODE = 6;
        private const int ENTRY_LODE = 7;
        private const int TRAN_TYPE = 8;
        private const int FREQUENCY = 9;
        private const int NO_OF_TRANSFER = 10;
        private const int WITH_BASIS = 11;
        private const int WITH_AMOUNT = 12;
        private const int WITH_UNIT = 13;
        private const int NEXT_STP_DATE = 14;
        private const int IS_AUTO_CREATED = 15;
        private const int MODIFY_BY = 16;
        private const int BROK_FROM = 17;
        private const int BROK_FROM_ID = 18;
        private const int SALE_CHAN_ID = 19;
        private const int BRANCH_ID = 20;
        private const int DIST_ID = 21;
        private const int DIVI_OPTI = 22;
        private const int DIVI_REMI_BY = 23;
        private const int SWEEP_FUND = 24;
        private const int ERROR_MESSAGE = 25;
        private const int STP_ID = 26;
        private const int BROK_RATE = 27;
        private const int CALC_ON = 28;
        private const int REGITRANNUMB = 29;
        private const int UPLOADFILELOGID = 30;
        private const int CEASDATE = 31;


        //Parameter For DEMaster/MF/STP/GetMasterRow
        private const int STP_NEXTSTPDATE = 0;
        private const int STP_STPID = 1;
        private const char FREQUENCYTYPE_DAILY = 'D';
        private const char FREQUENCYTYPE_WEEKLY = 'W';
        private const char FREQUENCYTYPE_YEARLY = 'Y';
        private const char FREQUENCYTYPE_FORTHWEEKLY = 'F';
        private const char FREQUENCYTYPE_MONTHLY = 'M';
        private const char FREQUENCYTYPE_HALFYEARLY = 'H';
        private const char FREQUENCYTYPE_QUARTERLY = 'Q';
        #endregion

        #region DataMembers
        /// <summary>
        /// Starts at 1900-01-01 and is set in SaveMaster's plan branch to the first scheduled date
        /// that is not before today.
        /// </summary>
        private DateTime nextSTPDate = new System.DateTime(1900, 1, 1);
        private DateTime planNextSTPDate = new System.DateTime(1900, 1, 1);
        private DateTime startDate = new System.DateTime(1900, 1, 1);
        private DateTime endDate = new System.DateTime(1900, 1, 1);
        /// <summary>
        /// Taken from the row's StarDate in SaveMaster; comparing it with today decides between the
        /// back-dated and the future-start paths.
        /// </summary>
        private DateTime dueDate = new System.DateTime(1900, 1, 1);
        private DateTime dueDateCopy;
        private DataTable holidayDateTable = new DataTable();
        private DataSet transactionDataSet = null;
        private DataTable navDateTable;
        private DataTable navTransactionData;
        private int navDates = 0;
        private string str = "";
        private string insufficientUnitsDates = "";
        private string strInsufficientUnits = "";
        private int noOfTransfers = 0;
        /// <summary>
        /// Read from the row's Frequency text; Convert.ToChar throws unless that text is exactly
        /// one character long.
        /// </summary>
        private char frequency;
        private CommonMethods commonMethods = null;
        /// <summary>
        /// Created lazily by CreateCommonLibCreateTransactionsInstance and reused for the life of
        /// this instance.
        /// </summary>
        private CreateTransactions createTransactions = null;
        /// <summary>
        /// Filled by SetDBParametersForSTP and handed to CreateTransactions for back-dated saves.
        /// </summary>
        private Bralerio.Shared.DBParameters dbParameters = null;
        private DBParameters dbParametersInward = null;
        private DBParameters dbParametersOutward = null;
        private bool isPlanDateBackDated = false;

        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the data library; the helper objects are created later, during SaveMaster.
        /// </summary>
        internal STP(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }
        #endregion

        # region Methods

        #region GetMasterRow

        /// <summary>
        /// Converts the id to an int before putting it in the command text, so a non-numeric id
        /// fails with a format or cast exception before any query runs. When the procedure returns
        /// no row, a new detached row with the result's columns is returned, which gives callers a
        /// blank record to fill; with several rows only the first is used.
        /// </summary>
        internal DataRow GetMasterRow(object stpID)
        {
            DataTable dt = null;
            DataRow dr = null;
            try
            {
                dt = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTPGetRow " + Convert.ToInt32(stpID));

                dr = dt.Rows.Count >= 1 ? dt.Rows[0] : dt.NewRow();
            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return dr;
        }
        #endregion

        #region DeleteMaster

        /// <summary>
        /// Returns true once the delete command runs without throwing; a failure surfaces as the
        /// rethrown exception, not as false. The id goes through Convert.ToInt32 so only a whole
        /// number is placed in the command text.
        /// </summary>
        internal bool DeleteMaster(object stpID)
        {
            String sqlStrDelete = "";
            bool deleteStatus = false;
            try
            {
                sqlStrDelete = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTPDelete " + Convert.ToInt32(stpID);

                this.dataLibrary.ExecuteNonQuery(CommandType.Text, sqlStrDelete);
                deleteStatus = true;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return deleteStatus;
        }
        #endregion

        #region SaveMaster

        /// <summary>
        /// Returns true whenever it finishes without throwing, even if the back-dated transactions
        /// were only partly saved; that case is flagged on the row instead. The row must carry
        /// STPID, StarDate, NoOfTran, EndDate, Frequency, PlanSave and Mode, plus every column
        /// SaveSTPData and SetDBParametersForSTP read, or the indexer throws.
        /// </summary>
        internal bool SaveMaster(DataRow stpRow)
        {
            IDbTransaction trans = null;
            IDbConnection conn = null;
            bool saveStatus = false;
            int stpID = 0;
            // Captured before SaveSTPData writes the new id into the row, so the finally block can
            // restore it.
            object stpIDBeforeSave = stpRow["STPID"];
            string errorString = "";
            SaveTransactionStatus saveTransactionStatus;
            ErrorCollection errCollection = null;
            object[] result = null;
            try
            {

                //Create instances
                errCollection = new ErrorCollection();

                conn = this.dataLibrary.GetConnection();

                //Initialises a new SqlTransaction object.
                trans = conn.BeginTransaction();

                //Initialise a SaveTransactionStatus as FullySaved
                saveTransactionStatus = SaveTransactionStatus.FullySaved;

                //Save the Data in the MF_STP table
                result = this.SaveSTPData(stpRow, trans);
                // A non-empty error text from the procedure aborts the save through the exception
                // below, which the catch block turns into a rollback.
                errorString = Convert.ToString(result[0]);
                stpID = Convert.ToInt32(result[1]);


                //If Error message is Not blank
                if (errorString != "")
                {
                    //Add it to ErrorMessage and throw it.
                    errCollection.Add(errorString);
                    throw new Bralerio.AppServices.Exception.Exception(errCollection);
                }



                // These values are read only after the master row is written, so a bad value here
                // also rolls back that write; dates are parsed from the column's text form using
                // the current culture.
                this.dueDate = Convert.ToDateTime(stpRow["StarDate"].ToString());

                //No Of Transfer which has to be carried out.
                this.noOfTransfers = Convert.ToInt32(stpRow["NoOfTran"].ToString());

                this.endDate = Convert.ToDateTime(stpRow["EndDate"].ToString());

                // Convert.ToChar on a string throws unless it is exactly one character, so a blank
                // Frequency fails the whole save.
                this.frequency = Convert.ToChar(stpRow["Frequency"].ToString());




                // Both helpers receive the open transaction below, so their transactions and
                // next-date updates commit or roll back together with the master row.
                this.CreateCommonLibCreateTransactionsInstance();

                this.commonMethods = new CommonMethods(this.dataLibrary);

                //If the PlanSave is OFF i.e. 0, save the regular transactions from the STP master
                if (stpRow["PlanSave"].ToString() == "0")
                {
                    //If the Mode is Add then directly save the transaction
                    if (stpRow["Mode"].ToString() == "Add")
                    {
                        //If the Date is a back date then save the transactions in the back date also.
                        if (dueDate <= System.DateTime.Today)
                        {
                            // Back-dated Add: transactions from the start date up to today are
                            // created through CreateTransactions in the same transaction. Any Mode
                            // other than Add with PlanSave 0 saves only the master row.
                            dbParameters = this.SetDBParametersForSTP(stpRow);

                            //Save transaction
                            saveTransactionStatus = createTransactions.SavePreviousTransactions(trans, MFDEMasters.STPEntry, dbParameters);
                        }
                        else
                        {
                            //Update the NextSTPDate with the DueDate
                            commonMethods.UpdateSTPNextDate(trans, dueDate, stpID);
                        }
                    }

                }
                else
                {
                    //Do the calculation of Next STP date and save the transactions plan for the STP

                    //This condition is added here for Backdated STP.

                    if (dueDate <= System.DateTime.Today)
                    {
                        // This branch runs for Add and Modify alike. A plan whose end date has
                        // already passed gets no next date; otherwise the loop below steps forward
                        // from the start date by the row's frequency.
                        if (endDate < System.DateTime.Today)
                        {
                            //Set the next STP Date to null as no need to save the plan since the end date is earlier than today.
                            stpRow["NextSTPDate"] = DBNull.Value;
                        }
                        else
                        {
                            nextSTPDate = dueDate;
                            // Ends only when GetSIPNextDate returns a date on or after today, so
                            // each call must move the date forward; the fund passed in is the
                            // target fund FundIDTo.
                            while (nextSTPDate < System.DateTime.Today)
                            {
                                nextSTPDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(stpRow["FundIDTo"]), nextSTPDate, frequency, false, false);
                            }
                            // Written to the row so the next-date update that follows reads it
                            // from there.
                            stpRow["NextSTPDate"] = nextSTPDate;

                        }

                    }

                    else
                    {
                        // A future start date is itself the next STP date.
                        stpRow["NextSTPDate"] = dueDate;

                    }

                    //Update the NextSTPDate
                    commonMethods.UpdateSTPNextDate(trans, Convert.ToDateTime(DBLibrary.IsNull(stpRow["NextSTPDate"], typeof(DateTime), new DateTime(1900, 1, 1))), stpID);

                }


                // Commits only after the master row and any transactions or next-date update are
                // written. The partial-save flag is set on the row after the commit, so this call
                // never sends it to the database.
                trans.Commit();
                saveStatus = true;
                // PartiallySaved can only come from SavePreviousTransactions; the plan and
                // future-date paths keep the FullySaved status set at the start.
                if (saveTransactionStatus == SaveTransactionStatus.PartiallySaved)
                {
                    stpRow["IsPartiallySave"] = true;
                }
            }
            catch (Bralerio.AppServices.Exception.Exception)
            {
                // Each catch rolls back only if the transaction was begun; a failure in
                // GetConnection or BeginTransaction leaves trans null and just rethrows.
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
            catch (System.Data.OleDb.OleDbException)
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
                // Dispose runs after a commit or a rollback; the connection is closed after it.
                if (trans != null)
                {
                    trans.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                }
                // A save that did not commit leaves the row with the ID it came with.
                if (!saveStatus)
                {
                    stpRow["STPID"] = stpIDBeforeSave;
                }
                errCollection = null;
                result = null;
            }
            saveStatus = true;
            return saveStatus;


        }
        #region Save STP Data
        /// <summary>
        /// Saves the data of the STP Master
        /// </summary>
        /// <param name="stpRow">DataRow containing the values for Saving in the STP table</param>
        /// <param name="trans">Transaction started</param>
        /// <returns>stpID and error string</returns>
        private object[] SaveSTPData(DataRow stpRow, IDbTransaction trans)
        {
            // A row whose STPID is DBNull sends 0 in the in-out @stpID parameter, any other row
            // sends its own id; the value the procedure writes back becomes the returned id.
            int stpID = 0;
            string errorString = "";
            string sqlStrSave = "";
            object[] result = null;
            IDbDataParameter[] dbParams = null;
            try
            {
                result = new object[2];
                // Sized to match the index constants, whose highest value is 31.
                dbParams = new IDbDataParameter[32];

                // Only the procedure name is built here; the call below runs it as
                // CommandType.StoredProcedure with the parameter array, so row values are not
                // concatenated into text.
                sqlStrSave = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTPSave ";

                //Checking the mode Add or Modify
                if (stpRow["STPID"] == System.DBNull.Value)
                {
                    stpID = 0;
                }
                else
                {
                    stpID = Convert.ToInt32(stpRow["STPID"]);
                }

                //Setting the parameters for Master tables
                dbParams[FOLIO_ID] = new SqlParameter("@foliID", SqlDbType.Int);
                // Row values are passed as they are, so a DBNull column reaches the procedure as a
                // database null.
                dbParams[FOLIO_ID].Value = stpRow["FoliID"];

                dbParams[FUND_ID_FROM] = new SqlParameter("@fundIDFrom", SqlDbType.Int);
                dbParams[FUND_ID_FROM].Value = stpRow["FundIDFrom"];

                dbParams[FUND_ID_TO] = new SqlParameter("@fundIDTo", SqlDbType.Int);
                dbParams[FUND_ID_TO].Value = stpRow["FundIDTo"];

                dbParams[REMARKS] = new SqlParameter("@remarks", SqlDbType.VarChar, 100);
                dbParams[REMARKS].Value = stpRow["Remarks"];

                dbParams[START_DATE] = new SqlParameter("@starDate", SqlDbType.DateTime);
                dbParams[START_DATE].Value = stpRow["StarDate"];

                dbParams[END_DATE] = new SqlParameter("@endDate", SqlDbType.DateTime);
                dbParams[END_DATE].Value = stpRow["EndDate"];

                dbParams[EXIT_LODE] = new SqlParameter("@exitLoad", SqlDbType.Decimal, 9);
                dbParams[EXIT_LODE].Value = stpRow["ExitLoad"];

                dbParams[ENTRY_LODE] = new SqlParameter("@entrLoad", SqlDbType.Decimal, 9);
                dbParams[ENTRY_LODE].Value = stpRow["EntrLoad"];

                dbParams[FREQUENCY] = new SqlParameter("@frequency", SqlDbType.Char, 1);
                dbParams[FREQUENCY].Value = stpRow["Frequency"];

                dbParams[NO_OF_TRANSFER] = new SqlParameter("@noOfTran", SqlDbType.Int);
                dbParams[NO_OF_TRANSFER].Value = stpRow["NoOfTran"];

                dbParams[TRAN_TYPE] = new SqlParameter("@tranType", SqlDbType.TinyInt);
                dbParams[TRAN_TYPE].Value = stpRow["TranType"];

                dbParams[WITH_BASIS] = new SqlParameter("@withBasi", SqlDbType.TinyInt);
                dbParams[WITH_BASIS].Value = stpRow["WithBasi"];

                dbParams[WITH_AMOUNT] = new SqlParameter("@withAmou", SqlDbType.Decimal, 9);
                dbParams[WITH_AMOUNT].Value = stpRow["WithAmou"];

                dbParams[WITH_UNIT] = new SqlParameter("@withUnit", SqlDbType.Decimal, 9);
                dbParams[WITH_UNIT].Value = stpRow["WithUnit"];

                dbParams[NEXT_STP_DATE] = new SqlParameter("@nextSTPDate", SqlDbType.DateTime);
                dbParams[NEXT_STP_DATE].Value = stpRow["NextSTPDate"];

                dbParams[IS_AUTO_CREATED] = new SqlParameter("@isAutoCrea", SqlDbType.Bit);
                dbParams[IS_AUTO_CREATED].Value = stpRow["IsAutoCrea"];

                dbParams[MODIFY_BY] = new SqlParameter("@ModiBy", SqlDbType.Int);
                dbParams[MODIFY_BY].Value = stpRow["ModiBy"];

                dbParams[BROK_FROM] = new SqlParameter("@brokFrom", SqlDbType.TinyInt);
                dbParams[BROK_FROM].Value = stpRow["BrokFrom"];

                dbParams[BROK_FROM_ID] = new SqlParameter("@brokFromID", SqlDbType.Int);
                dbParams[BROK_FROM_ID].Value = stpRow["BrokFromID"];

                dbParams[SALE_CHAN_ID] = new SqlParameter("@saleChanID", SqlDbType.Int);
                dbParams[SALE_CHAN_ID].Value = stpRow["SaleChanID"];

                dbParams[BRANCH_ID] = new SqlParameter("@branID", SqlDbType.Int);
                dbParams[BRANCH_ID].Value = stpRow["BranID"];

                dbParams[DIST_ID] = new SqlParameter("@distID", SqlDbType.SmallInt);
                dbParams[DIST_ID].Value = stpRow["DistID"];

                dbParams[DIVI_OPTI] = new SqlParameter("@diviOpti", SqlDbType.TinyInt);
                dbParams[DIVI_OPTI].Value = stpRow["DiviOpti"];

                dbParams[DIVI_REMI_BY] = new SqlParameter("@diviRemiBy", SqlDbType.TinyInt);
                dbParams[DIVI_REMI_BY].Value = stpRow["DiviRemiBy"];

                dbParams[SWEEP_FUND] = new SqlParameter("@sweeFundID", SqlDbType.Int);
                dbParams[SWEEP_FUND].Value = stpRow["SweeFundID"];

                dbParams[ERROR_MESSAGE] = new SqlParameter("@errorMessage", SqlDbType.VarChar, 250);
                // Given no input value; only its output is read after the call. Convert.ToString
                // turns a DBNull output into an empty string, which SaveMaster treats as success.
                dbParams[ERROR_MESSAGE].Direction = ParameterDirection.InputOutput;

                dbParams[STP_ID] = new SqlParameter("@stpID", SqlDbType.Int);
                dbParams[STP_ID].Direction = ParameterDirection.InputOutput;
                dbParams[STP_ID].Value = stpID;

                dbParams[BROK_RATE] = new SqlParameter("@brokRateOffe", SqlDbType.Decimal, 9);
                dbParams[BROK_RATE].Value = stpRow["BrokRateOffe"];

                dbParams[CALC_ON] = new SqlParameter("@calcOn", SqlDbType.TinyInt);
                dbParams[CALC_ON].Value = stpRow["CalcOn"];

                dbParams[REGITRANNUMB] = new SqlParameter("@RegiTranNumb", SqlDbType.VarChar, 50);
                dbParams[REGITRANNUMB].Value = stpRow["RegiTranNumb"];

                dbParams[UPLOADFILELOGID] = new SqlParameter("@UploadFileLogID", SqlDbType.Int);
                dbParams[UPLOADFILELOGID].Value = stpRow["UploadFileLogID"];

                dbParams[CEASDATE] = new SqlParameter("@CeasDate", SqlDbType.SmallDateTime);
                dbParams[CEASDATE].Value = stpRow["CeasDate"];

                //Executing 
                this.dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sqlStrSave, dbParams);

                //Gets the error string n stpID
                errorString = Convert.ToString(dbParams[ERROR_MESSAGE].Value);

                // The later steps read the new id from the row; SaveMaster puts the old one back
                // when the save does not commit.
                stpRow["STPID"] = stpID = Convert.ToInt32(dbParams[STP_ID].Value);

                // Slot 0 holds the error text and slot 1 the id, the order in which SaveMaster
                // reads them.
                result[0] = errorString;
                result[1] = stpID;

                return result;
            }
            catch (Bralerio.AppServices.Exception.Exception)
            {
                throw;

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                dbParams = null;
            }

        }
        #endregion

        #endregion

        #region Create instances

        /// <summary>
        /// This method checks whether the objects have been created or not, if not creates them		
        /// </summary>

        internal void CreateCommonLibCreateTransactionsInstance()
        {
            try
            {
                // Only the first call builds the helper; later calls on the same instance reuse
                // it.
                if (this.createTransactions == null)
                {
                    this.createTransactions = new CreateTransactions(this.dataLibrary);
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }


        #endregion

        #region SetDBParametersForSTP

        /// <summary>
        /// Builds a name-keyed parameter set for CreateTransactions rather than SQL parameters.
        /// Some names differ from their source columns: TranDate takes StarDate, Amount takes
        /// WithAmou, Units takes WithUnit, and Remarks is replaced by fixed text marking the rows
        /// as created for back dates. It also reads AMCID and BrokRate, which SaveSTPData does not
        /// send, so the row must have those columns. The result is stored in the dbParameters field
        /// as well as returned.
        /// </summary>
        internal Bralerio.Shared.DBParameters SetDBParametersForSTP(DataRow stpRow)
        {
            try
            {
                this.dbParameters = new Bralerio.Shared.DBParameters();

                this.dbParameters.Add(new Bralerio.Shared.DBParameter("STPID", stpRow["STPID"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("AMCID", stpRow["AMCID"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("FoliID", stpRow["FoliID"])); ;
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("FundIDFrom", stpRow["FundIDFrom"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("FundIDTo", stpRow["FundIDTo"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("Remarks", "Automatically created back dated transactions."));    //Magic string
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("TranDate", stpRow["StarDate"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("EndDate", stpRow["EndDate"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("TranType", stpRow["TranType"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("ExitLoad", stpRow["ExitLoad"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("EntrLoad", stpRow["EntrLoad"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("Frequency", stpRow["Frequency"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("Amount", stpRow["WithAmou"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("NoOfTran", stpRow["NoOfTran"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("WithBasi", stpRow["WithBasi"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("Units", stpRow["WithUnit"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("IsAutoCrea", stpRow["IsAutoCrea"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("BrokFrom", stpRow["BrokFrom"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("BrokFromID", stpRow["BrokFromID"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("SaleChanID", stpRow["SaleChanID"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("BranID", stpRow["BranID"]));
                // Taken from the row as it stands; on the Add path that calls this method,
                // SaveMaster has not changed it.
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("NextSTPDate", stpRow["NextSTPDate"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("DistID", stpRow["DistID"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("ModiBy", stpRow["ModiBy"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("DiviOpti", stpRow["DiviOpti"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("DiviRemiBy", stpRow["DiviRemiBy"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("SweeFundID", stpRow["SweeFundID"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("BrokRate", stpRow["BrokRate"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("BrokRateOffe", stpRow["BrokRateOffe"]));
                this.dbParameters.Add(new Bralerio.Shared.DBParameter("CalcOn", stpRow["CalcOn"]));
                return this.dbParameters;

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetMasterKeyData

        /// <summary>
        /// A blank or whitespace-only column name sends the empty literal ''; any other name is
        /// wrapped in brackets inside a quoted literal with single quotes doubled, so FoliID
        /// becomes '[FoliID]'. A null name throws on Trim.
        /// </summary>
        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable dt = null;
            string keys = "";
            try
            {
                keys = orderByColumn.Trim() != "" ? "'[" + orderByColumn.Replace("'", "''") + "]'" : "''";
                dt = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTPGetKeyRows " + keys);

            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return dt;
        }
        #endregion

        #region GetLookUpViewData
        /// <summary>
        /// Writes the parameters as a comma-separated list of SQL literals in collection order, so
        /// that order must match the procedure's argument order. For a number 5 followed by the
        /// text A'B, the command ends with 5,'A''B'. A null Value throws on GetType, and an empty
        /// collection makes the Substring call fail because there is no trailing comma to remove.
        /// </summary>
        internal DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
        {
            DataSet dataset = null;
            string strParam = "";

            try
            {
                foreach (Bralerio.Shared.DBParameter dbpMember in parameters)
                {
                    Type paramType = dbpMember.Value.GetType();
                    if (paramType == typeof(DateTime) || paramType == typeof(String))
                    {
                        // Dates and strings are quoted, a date in ISO form.
                        strParam = strParam + "'" + (paramType == typeof(DateTime) ? ((DateTime)dbpMember.Value).ToString("s") : (dbpMember.Value).ToString()).Replace("'", "''") + "'";
                    }
                    else if (IsNumericOrBooleanType(paramType) || paramType == typeof(DBNull))
                    {
                        // Numbers and booleans go in unquoted; a boolean is written as True or
                        // False, and DBNull as NULL.
                        strParam = strParam + (paramType == typeof(DBNull) ? "NULL" : ((dbpMember.Value)).ToString());
                    }
                    else
                    {
                        // Every other type, including enums and chars, is quoted using its
                        // ToString text, so an enum goes in by name rather than number.
                        strParam = strParam + "'" + (dbpMember.Value).ToString().Replace("'", "''") + "'";
                    }
                    strParam = strParam + ",";

                }

                // Drops the comma added after the last value.
                strParam = strParam.Substring(0, strParam.Length - 1);
                dataset = this.dataLibrary.ExecuteDataset(CommandType.Text, "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spTransactionGetLookUp " + strParam);
                // The procedure must return at least four tables; they are renamed by position,
                // and fewer tables make the indexing throw.
                dataset.Tables[0].TableName = "FolioData";
                dataset.Tables[1].TableName = "FundData";
                dataset.Tables[2].TableName = "TransferredFundData";
                dataset.Tables[3].TableName = "SweepFundData";
            }
            catch (SqlException)
            {
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return dataset;
        }

        /// <summary>
        /// Enums are excluded first because Type.GetTypeCode reports an enum by its underlying
        /// integer code, which would otherwise send it unquoted. Char, DateTime and String fall to
        /// the default case and return false.
        /// </summary>
        private static bool IsNumericOrBooleanType(Type type)
        {
            if (type.IsEnum)
            {
                return false;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
        #endregion



        #endregion
    }
}
