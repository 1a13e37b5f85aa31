/*
 * Stores, reads and rebuilds SIP plan records in SQL Server through one DataLib: it fetches a plan
 * row or the key list, deletes a plan, and saves a plan through SaveMaster. SaveMaster opens one
 * connection and transaction and writes the plan header through SaveSIPData, which fills a 48-slot
 * parameter array indexed by the SIP_SAVE constants and returns the error text and the plan ID. It
 * then rebuilds the schedule of due dates as detail rows with SaveSIPDetailData, stepping dates
 * with CommonMethods by frequency and due day. Finally it either creates back-dated transactions
 * or sets the next due date, updates the mapped data and commits; any exception rolls all of it
 * back and puts the row's original SIPID back. Fields such as frequency, endDate, errormessage,
 * dbParameters and createTransactions live on the instance, so they carry over from one call to
 * the next.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.Exception;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Data-access class for SIP plans. Every query goes through the DataLib passed to the
    /// constructor. SaveMaster keeps its working values (frequency, endDate, nextSIPDate,
    /// errormessage, dbParameters) in fields rather than locals, so each save overwrites what the
    /// previous save on the same instance left there.
    /// </summary>
    internal class SIP
    {
        //SIP Column bind
        const int SIP_SAVE_FUND_ID = 0;
        /// <summary>
        /// The SIP_SAVE values, 0 to 47, are slots in the 48-element array that SaveSIPData passes
        /// to spSIPSave. The slot order comes from these values, not from the order in which the
        /// parameters are assigned; for example, the bank account number (13) is filled before the
        /// MICR number (11).
        /// </summary>
        const int SIP_SAVE_FOLIO_ID = 1;
        const int SIP_SAVE_START_DATE = 2;
        const int SIP_SAVE_END_DATE = 3;
        const int SIP_SAVE_AMOUNT = 4;
        const int SIP_SAVE_FREQUENCY = 5;
        const int SIP_SAVE_NO_OF_INSTALLMENT = 6;
        const int SIP_SAVE_ENTRY_LODE = 7;
        const int SIP_SAVE_PAYMENT_MODE = 8;
        const int SIP_SAVE_BANK_NAME = 9;
        const int SIP_SAVE_BANK_BRAN = 10;
        const int SIP_SAVE_MICR_NO = 11;
        const int SIP_SAVE_BANK_ACCOUNT_TYPE = 12;
        const int SIP_SAVE_BANK_ACCOUNT_NO = 13;
        const int SIP_SAVE_BROK_FROM = 14;
        const int SIP_SAVE_BROK_FROM_ID = 15;
        const int SIP_SAVE_SALE_CHAN_ID = 16;
        const int SIP_SAVE_BRANCH_ID = 17;
        const int SIP_SAVE_NEXT_SIP_DATE = 18;
        const int SIP_SAVE_DIST_ID = 19;
        const int SIP_SAVE_IS_AUTO_CREATED = 20;
        const int SIP_SAVE_REMARKS = 21;
        const int SIP_SAVE_MODIFY_BY = 22;
        const int SIP_SAVE_DIVI_OPTI = 23;
        const int SIP_SAVE_DIVI_REMI_BY = 24;
        const int SIP_SAVE_SWEEP_FUND = 25;
        const int SIP_SAVE_ERROR_MESSAGE = 26;
        const int SIP_SAVE_SIP_ID = 27;
        const int SIP_SAVE_CEASE_DATE = 28;
        const int SIP_SAVE_SIP_DAY = 29;
        const int SIP_SAVE_REGI_TRAN_NUMB = 30;
        const int SIP_SAVE_ENTR_MODE = 31;
        const int SIP_SAVE_BROKERAGE_RATE = 32;
        const int SIP_SAVE_CALCULATE_ON = 33;
        const int SIP_SAVE_OBJECTIVE = 34;
        const int SIP_SAVE_IHNO = 35;
        const int SIP_SAVE_REGIID = 36;
        const int SIP_SAVE_REGIFUNDCODE = 37;
        const int SIP_SAVE_SIP_DAY2 = 38;
        const int SIP_SAVE_SIP_DAY3 = 39;
        const int SIP_SAVE_SIP_DAY4 = 40;
        const int SIP_SAVE_SIP_DAY5 = 41;
        const int SIP_SAVE_SIP_DISTCODE = 42;
        const int SIP_SAVE_STATUS = 43;
        const int SIP_SAVE_UPLOADFILELOGID = 44;
        const int SIP_SAVE_REGIDATE = 45;
        const int SIP_SAVE_SIPREGINO = 46;
        const int SIP_SAVE_SIP_DAY6 = 47;
        /// <summary>
        /// These are the single-character codes compared with the Frequency column. SaveMaster
        /// tests only the daily and weekly codes itself: both take the due day from StarDate, and
        /// daily also changes the flags passed to GetSIPNextDate.
        /// </summary>
        const char FREQUENCYTYPE_DAILY = 'D';
        const char FREQUENCYTYPE_WEEKLY = 'W';
        const char FREQUENCYTYPE_YEARLY = 'Y';
        const char FREQUENCYTYPE_FORTHWEEKLY = 'F';
        const char FREQUENCYTYPE_MONTHLY = 'M';
        const char FREQUENCYTYPE_HALFYEARLY = 'H';
        const char FREQUENCYTYPE_QUARTERLY = 'Q';

        const int FOLIO_ID = 0;
        const int REGI_TRAN_NO = 1;
        const int TRANSACTION_DATE = 2;
        const int TRANSACTION_TYPE_ID = 3;
        const int FUND_ID = 4;
        const int AMOUNT = 5;
        const int UNITS = 6;
        const int NAV = 7;
        const int NETT_NAV = 8;
        const int TRAN_LOAD_PERC = 9;
        const int TRAN_LOAD_AMOUNT = 10;
        const int STT = 11;
        const int PAYMENT_MODE = 12;
        const int ENTRY_MODE = 13;
        const int LOCK_IN_UNIT = 14;
        const int LOCK_IN_PERIOD = 15;
        const int WITH_AVAILABLE_DATE = 16;
        const int MODIFY_BY = 17;
        const int REMARKS = 18;
        const int DIVI_OPTI = 19;
        const int APPLICATION_NO = 20;
        const int DIVI_REMI_BY = 21;
        const int BANK_NAME = 22;
        const int BANK_BRANCH = 23;
        const int MICR_NO = 24;
        const int BANK_ACCOUNT_NO = 25;
        const int CHEQUE_NO = 26;
        const int CHEQUE_DATE = 27;
        const int SALE_CHAN_ID = 28;
        const int BRANCH_ID = 29;
        const int BROK_FROM = 30;
        const int BROK_FROM_ID = 31;
        const int BROK_RATE = 32;
        const int BROK_RECEIVABLE = 33;
        const int DISTRIBUTOR_ID = 34;
        const int SWEEP_FUND_ID = 35;
        const int SUPRESS_VALIDATION = 36;
        const int REGI_ID = 37;
        const int ERROR_MESSAGE = 38;
        const int TRANSACTION_ID = 39;

        const int SIPFUND_ID = 0;
        const int SIPFOLIO_ID = 1;
        const int SIPAMOUNT = 2;

        const int TRANMAST_SIPID = 0;
        const int TRANMAST_TRANNATU = 1;
        const int TRANMAST_TRANTYPE = 2;
        const int TRANMAST_MEMBID = 3;
        const int TRANMAST_PLANCREAON = 4;
        const int TRANMAST_FUNDID = 5;
        const int TRANMAST_APPLNO = 6;
        const int TRANMAST_FOLINO = 7;
        const int TRANMAST_AMOUNT = 8;
        const int TRANMAST_UNITS = 9;
        const int TRANMAST_ENTRLOAD = 10;
        const int TRANMAST_NAV = 11;
        const int TRANMAST_PAYMMODE = 12;
        const int TRANMAST_ACCOID = 13;
        const int TRANMAST_CHEQUEID = 14;
        const int TRANMAST_BUSIFROMTYPE = 15;
        const int TRANMAST_BUSIFROMID = 16;
        const int TRANMAST_BROKFROMTYPE = 17;
        const int TRANMAST_BROKFROMID = 18;
        const int TRANMAST_ISRECOONLY = 19;
        const int TRANMAST_ENTRMODE = 20;
        const int TRANMAST_ENTRDATE = 21;
        const int TRANMAST_USERID = 22;
        const int TRANMAST_DISTID = 23;
        const int TRANMAST_BRANID = 24;
        const int TRANMAST_STATUS = 25;
        const int TRANMAST_STT = 26;

        /// <summary>
        /// Equals one more than the last TRANMAST index, 26, and so matches the number of TRANMAST
        /// positions.
        /// </summary>
        const int TRANMAST_COUNT = 27;

        const int SIP_FUNDID = 0;
        const int SIP_NAV_DATE = 1;

        /// <summary>
        /// This is the same 1 January 1900 value that SaveMaster passes to UpdateSIPNextDate when
        /// the row's NextSIPDate is null.
        /// </summary>
        DateTime planNextSIPDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// Assigned only in SaveMaster's forward branch, where it is stepped from the start date up
        /// to today.
        /// </summary>
        DateTime nextSIPDate;
        /// <summary>
        /// Read from the row's EndDate in SaveMaster. It decides whether a plan that has already
        /// started still gets a next date.
        /// </summary>
        DateTime endDate;
        /// <summary>
        /// Created anew on every SaveMaster call, just before the schedule is built. The
        /// date-stepping calls below need it to be non-null.
        /// </summary>
        CommonMethods commonMethods = null;
        /// <summary>
        /// Created on first use by CreateCommonLibCreateTransactionsInstance and then reused for
        /// every later save on this instance.
        /// </summary>
        CreateTransactions createTransactions = null;
        /// <summary>
        /// Overwritten by SetDBParametersForSIP each time that method runs; SaveMaster sets it only
        /// on the back-dated Add path.
        /// </summary>
        DBParameters dbParameters = null;
        DataTable holidayDateTable = new DataTable();
        DataTable sipNAVRegiData;
        /// <summary>
        /// Holds the error text output by spSIPSave on the last header save. SaveMaster aborts the
        /// save and rolls it back when this is not empty.
        /// </summary>
        string errormessage = "";
        /// <summary>
        /// The plan's frequency code, read from the row in SaveMaster and passed to every
        /// CommonMethods date call.
        /// </summary>
        char frequency;
        DataLib dataLibrary = null;

        /// <summary>
        /// Keeps the given DataLib; connection, database name and execution all come from it.
        /// </summary>
        internal SIP(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        //Function to Get Details of the Given Master ID 
        internal DataRow GetMasterRow(object sipID)
        {
            // Builds EXECUTE text for spSIPGetRow with the ID converted by Convert.ToInt32, so a
            // value that cannot be converted throws before any query runs.
            DataTable retTable = null;
            DataRow retRow = null;
            try
            {
                retTable = dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSIPGetRow "
                                                  + Convert.ToInt32(sipID));

                // Returns the first row when the procedure finds one, and ignores any further
                // rows. When nothing matches, it returns a new detached row with the result's
                // columns, so the caller always gets a row with the right schema, for example to
                // fill in as a new plan.
                if (retTable.Rows.Count >= 1)
                    retRow = retTable.Rows[0];
                else
                    retRow = retTable.NewRow();
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            return retRow;
        }

        //Function to Delete the given Master ID
        internal Boolean DeleteMaster(Object sipID)
        {
            // Deletes the plan in its own statement, outside any transaction.
            String sqlText = "";
            Boolean retVal = false;
            try
            {
                sqlText = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSIPDelete " + Convert.ToInt32(sipID);
                dataLibrary.ExecuteNonQuery(CommandType.Text, sqlText);
                // True is set only after ExecuteNonQuery returns. Every exception is rethrown, so
                // the method returns true or throws and never returns false.
                retVal = true;
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            return retVal;
        }
        //Save the SIP . Value can be zero(Then Insert, New Record) and non zero (then update)
        internal bool SaveMaster(DataRow sipRow)
        {
            IDbTransaction trans = null;
            IDbConnection connection = null;
            Int32 sipID = 0, dayCount = 0, cnt = 0, dueDay = 0;
            Boolean retValue = false, rollback = false;
            DateTime sipStartDate, sipNextDueDate;
            object[] outParamValArr = null;
            ErrorCollection userMessage = null;
            Bralerio.Shared.VMGold.MF.SaveTransactionStatus oStatus = Bralerio.Shared.VMGold.MF.SaveTransactionStatus.Pending;
            int sipUploadFileLogID = 0;
            // Kept because SaveSIPData writes the ID given by the database back into the row. The
            // finally block restores this value when the save rolls back, so a failed new plan
            // does not keep an ID that was never committed.
            object sipIDBeforeSave = sipRow["SIPID"];
            try
            {
                userMessage = new ErrorCollection();
                connection = dataLibrary.GetConnection();
                // All writes in this save share this one transaction: the header, the delete and
                // rewrite of the detail rows, the back-dated transactions, the next-date update
                // and the mapped data. A failure at any step undoes them all.
                trans = connection.BeginTransaction();

                // A null SIPID is a new plan and reads as 0. A null UploadFileLogID fails to
                // convert and leaves it at 0.
                try
                {
                    sipID = (sipRow["SIPID"] == DBNull.Value ? 0 : Convert.ToInt32(sipRow["SIPID"]));
                    sipUploadFileLogID = Convert.ToInt32(sipRow["UploadFileLogID"]);
                }
                catch { }

                // The header is written unless the row already has an ID and its Mode is the empty
                // string. A new plan (ID 0) is therefore always saved; an existing plan is
                // rewritten when Mode is, for example, "Edit". When the header save is skipped,
                // the code goes on with the ID already in the row.
                if (!(sipID != 0 && sipRow["Mode"].ToString() == ""))
                {
                    outParamValArr = SaveSIPData(sipRow, trans);
                    errormessage = Convert.ToString(outParamValArr[0]);
                    // For a new plan this is the ID that spSIPSave returned through its
                    // input-output @sipID parameter. Every later step keys its detail rows and
                    // updates on it.
                    sipID = Convert.ToInt32(outParamValArr[1]);
                }
                // A non-empty error text from the procedure is thrown as the application
                // exception. The outer handler then marks the transaction for rollback.
                if (errormessage != "")
                {
                    userMessage.Add(errormessage);
                    throw new Bralerio.AppServices.Exception.Exception(userMessage);
                }

                // SIPTranDate is the first due date of the schedule. sipStartDate keeps it for the
                // back-dated check, the forward next-date calculation and the fallback rebuild.
                sipStartDate = sipNextDueDate = Convert.ToDateTime(sipRow["SIPTranDate"].ToString());
                // NoOfInst is the total number of detail rows wanted. With more than one due day
                // it is shared out between the days below.
                dayCount = Convert.ToInt32(sipRow["NoOfInst"].ToString());
                endDate = Convert.ToDateTime(sipRow["EndDate"].ToString());
                frequency = Convert.ToChar(sipRow["Frequency"]);
                // Daily and weekly plans take the due day from StarDate's day of the month; a
                // StarDate on the 15th gives dueDay 15. All other frequencies use the SIPDay
                // column.
                if (frequency == FREQUENCYTYPE_WEEKLY || frequency == FREQUENCYTYPE_DAILY)
                {
                    dueDay = Convert.ToDateTime(sipRow["StarDate"].ToString()).Day;
                }
                else
                {
                    dueDay = Convert.ToInt32(sipRow["SIPDay"]);
                }

                // createTransactions must exist before SavePreviousTransactions is called further
                // down, so it is created here, ahead of any branching.
                CreateCommonLibCreateTransactionsInstance();
                commonMethods = new CommonMethods(dataLibrary);

                // When editing, all existing detail rows of the plan are deleted first, so the
                // schedule below replaces the old dates instead of being added to them.
                if ((sipRow["Mode"].ToString() == "Edit"))
                { DeleteSIPDetailData(trans, sipID); }

                try
                {
                    int totalday = 1;
                    // totalday starts at 1 for SIPDay and adds one for each of SIPDay2 to SIPDay6
                    // that is not null and greater than 0. For example, SIPDay 5 with SIPDay2 20
                    // and the rest null gives totalday 2.
                    for (int i = 1; i < 6; i++)
                    {
                        if (sipRow["SIPDay" + (i + 1)] != System.DBNull.Value)
                        {
                            if (System.Convert.ToInt32(sipRow["SIPDay" + (i + 1)]) > 0)
                            { totalday += 1; }
                        }
                    }
                    if (totalday > 1)
                    {
                        // Integer division shares the instalments equally between the due days and
                        // drops the remainder. For example, NoOfInst 13 with totalday 2 gives 6
                        // dates per day, 12 rows in all.
                        int total_SIP = dayCount / totalday;
                        if (dueDay != sipNextDueDate.Day)
                        {
                            if (sipNextDueDate != Convert.ToDateTime(sipRow["SIPTranDate"].ToString()))
                            { sipNextDueDate = commonMethods.AddFrequencyMonths(sipNextDueDate, frequency); }
                            // GetSIPStartDate receives the date, the due day and the frequency,
                            // and its result becomes the first due date for the primary day.
                            sipNextDueDate = commonMethods.GetSIPStartDate(sipNextDueDate, dueDay, frequency);
                        }

                        // Writes total_SIP rows for the primary due day. Each following date comes
                        // from GetSIPNextDate with both flags false and the same due day.
                        for (cnt = 0; cnt < total_SIP; cnt++)
                        {
                            SaveSIPDetailData(sipID, sipNextDueDate, trans);
                            sipNextDueDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(sipRow["FundID"]), sipNextDueDate, frequency, false, false, dueDay);
                        }

                        // Each extra due day restarts from the plan start date and writes its own
                        // run of total_SIP dates. The rows are therefore grouped by due day, not
                        // interleaved by date. Empty extra days are skipped.
                        for (int ctr = 1; ctr < 6; ctr++)
                        {
                            // Each extra day starts again from StarDate, not from SIPTranDate or
                            // from the last date written.
                            sipNextDueDate = Convert.ToDateTime(sipRow["StarDate"].ToString());
                            // IsNull turns a null SIPDay column into 0, so the check below skips
                            // that day instead of failing on the conversion.
                            dueDay = Convert.ToInt32(Bralerio.Shared.DBLibrary.IsNull(sipRow["SIPDay" + (ctr + 1)], typeof(int), 0));
                            if (dueDay <= 0)
                            { continue; }
                            // The date is moved on by AddFrequencyMonths only when StarDate
                            // differs from SIPTranDate and the extra due day also differs from
                            // StarDate's day. After that, GetSIPStartDate places the first date on
                            // that day.
                            if (sipNextDueDate != Convert.ToDateTime(sipRow["SIPTranDate"].ToString()))
                            {
                                if (dueDay != sipNextDueDate.Day)
                                { sipNextDueDate = commonMethods.AddFrequencyMonths(sipNextDueDate, frequency); }
                            }
                            sipNextDueDate = commonMethods.GetSIPStartDate(sipNextDueDate, dueDay, frequency);
                            for (cnt = 0; cnt < total_SIP; cnt++)
                            {
                                SaveSIPDetailData(sipID, sipNextDueDate, trans);
                                sipNextDueDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(sipRow["FundID"]), sipNextDueDate, frequency, false, false, dueDay);

                            }
                        }
                    }
                    else
                    {
                        // With a single due day, exactly NoOfInst rows are written. Daily plans
                        // pass true for both GetSIPNextDate flags, and every other frequency
                        // passes false.
                        for (cnt = 0; cnt < dayCount; cnt++)
                        {
                            if (frequency == FREQUENCYTYPE_DAILY)
                            {
                                SaveSIPDetailData(sipID, sipNextDueDate, trans);
                                sipNextDueDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(sipRow["FundID"]), sipNextDueDate, frequency, true, true, dueDay);
                            }
                            else
                            {
                                SaveSIPDetailData(sipID, sipNextDueDate, trans);
                                sipNextDueDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(sipRow["FundID"]), sipNextDueDate, frequency, false, false, dueDay);
                            }

                        }
                    }
                }
                catch
                {
                    // Falls back to one run of NoOfInst dates from the transaction date, in place
                    // of the rows written before the failure.
                    DeleteSIPDetailData(trans, sipID);
                    // Any exception raised while the schedule is built is caught here and not
                    // rethrown. Only an exception inside this fallback loop reaches the outer
                    // handlers and rolls the save back.
                    sipNextDueDate = sipStartDate;
                    for (cnt = 0; cnt < dayCount; cnt++)
                    {
                        SaveSIPDetailData(sipID, sipNextDueDate, trans);
                        sipNextDueDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(sipRow["FundID"]), sipNextDueDate, frequency, false, false, dueDay);
                    }
                }

                // PlanSave "0" handles back-dated transactions or sets the next date for new
                // plans, and clears the pending log for edits. Any other value works out and
                // stores the next due date instead.
                if (sipRow["PlanSave"].ToString() == "0")
                {
                    if (sipRow["Mode"].ToString() == "Add")
                    {
                        //Back Dated SIP Calling Start
                        if (sipStartDate < DateTime.Today)
                        {
                            // The parameters are built only here, when the plan's first date lies
                            // before today. The returned status is checked after the commit.
                            dbParameters = SetDBParametersForSIP(sipRow);
                            oStatus = createTransactions.SavePreviousTransactions(trans, MFDEMasters.SIPEntry, dbParameters);
                        }
                        else
                            commonMethods.UpdateSIPNextDate(trans, sipStartDate, sipID);

                        //Back Dated SIP Calling End
                    }
                    else if (sipRow["Mode"].ToString() == "Edit")
                    {
                        //To Delete Auto transaction pending log while cease date is changing start//
                        if (sipRow["CeasDate"] != DBNull.Value)
                        {
                            // Passes the new cease date so the pending auto-transaction log
                            // entries for this plan can be removed inside the same transaction.
                            DeleteAutoTransactionPendingLog(trans, sipID, (int)MFScheduleJobs.oSIP, Convert.ToDateTime(sipRow["CeasDate"]));
                        }
                        //To Delete Auto transaction pending log while cease date is changing End//
                    }


                    // Mapped data is updated only when UploadFileLogID is 0, which includes a null
                    // value, since that leaves the variable at 0. Rows that carry an upload log ID
                    // skip this step.
                    if (sipUploadFileLogID == 0)
                    {
                        SaveMappedSIPData(trans, sipID);
                    }
                }
                else
                {
                    //Forward Transaction Calling Start
                    if (sipStartDate <= DateTime.Today)
                    {
                        // A plan that has started but not yet ended gets the first due date on or
                        // after today. A plan that has ended gets a null next date, and a plan
                        // that has not started gets its start date.
                        if (endDate >= DateTime.Today)
                        {
                            nextSIPDate = sipStartDate;
                            // The loop ends only when GetSIPNextDate returns a later date each
                            // time. For example, if it moved a monthly date on by one month, a
                            // start on the 10th of January with today the 25th of March would stop
                            // on the 10th of April.
                            while (nextSIPDate < DateTime.Today)
                            {
                                nextSIPDate = commonMethods.GetSIPNextDate(trans, Convert.ToInt32(sipRow["FundID"]), nextSIPDate, frequency, false, false, dueDay);
                            }
                            sipRow["NextSIPDate"] = nextSIPDate;
                        }
                        else
                            sipRow["NextSIPDate"] = DBNull.Value;
                    }
                    else
                        sipRow["NextSIPDate"] = sipStartDate;

                    // A null NextSIPDate reaches UpdateSIPNextDate as 1 January 1900 through
                    // IsNull's default.
                    commonMethods.UpdateSIPNextDate(trans, Convert.ToDateTime(Bralerio.Shared.DBLibrary.IsNull(sipRow["NextSIPDate"], typeof(DateTime), new DateTime(1900, 1, 1))), sipID);

                    if (sipUploadFileLogID == 0)
                    {
                        SaveMappedSIPData(trans, sipID);
                    }

                }

                // Nothing written above is committed until this point. The partial-save flag is
                // set only after the commit succeeds.
                trans.Commit();
                if (oStatus == Bralerio.Shared.VMGold.MF.SaveTransactionStatus.PartiallySaved)
                {
                    // Set only when SavePreviousTransactions returned PartiallySaved, that is when it
                    // could not create the transactions of every past due date.
                    sipRow["IsPartiallySave"] = true;
                }

            }
            catch (Bralerio.AppServices.Exception.Exception)
            {
                // Each handler only sets the rollback flag and rethrows. The finally block does
                // the actual rollback, so the caller still receives the original exception.
                rollback = true;
                throw;
            }
            catch (SqlException)
            {
                rollback = true;
                throw;
            }
            catch (OleDbException)
            {
                rollback = true;
                throw;
            }
            catch
            {
                rollback = true;
                throw;
            }
            finally
            {
                // A save that failed is rolled back and its transaction disposed here. Setting
                // trans to null keeps the next block from disposing it a second time.
                if ((trans != null) && (rollback))
                {
                    trans.Rollback();
                    trans.Dispose();
                    trans = null;
                    // A save that did not commit leaves the row with the ID it came with.
                    sipRow["SIPID"] = sipIDBeforeSave;
                }
                // Reached with a live transaction only after a commit; it is disposed without
                // being rolled back.
                if (trans != null)
                {
                    trans.Dispose();
                    trans = null;
                }
                // The connection is closed on success and on failure alike.
                if (connection != null)
                {
                    connection.Close();
                }
            }
            // Reached only when no exception escaped, so every failure reaches the caller as an
            // exception and the method never returns false.
            retValue = true;
            return retValue;
        }

        /// <summary>
        /// Passes 0 first, then the plan ID and the SIP job code taken directly from
        /// MFScheduleJobs.oSIP, then the cease date.
        /// </summary>
        private void DeleteAutoTransactionPendingLog(IDbTransaction trans, int sipID, int planType, DateTime ceaseDate)
        {
            int noUsed = 0;
            try
            {
                // The date is formatted dd/MMM/yyyy with the invariant culture, so the month is
                // always the English three-letter abbreviation, whatever the server's culture.
                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spAutoTransactionPendingLogDelete "
                     + noUsed + ", " + sipID + ", " + (int)MFScheduleJobs.oSIP + ", '" + ceaseDate.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "'");
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
        }

        /// <summary>
        /// Copies the named columns of the plan row into a new DBParameters, which it stores in the
        /// dbParameters field and returns. A column missing from the row makes the DataRow indexer
        /// throw.
        /// </summary>
        internal DBParameters SetDBParametersForSIP(DataRow sipRow)
        {
            try
            {
                dbParameters = new DBParameters();
                dbParameters.Add(new DBParameter("SIPID", sipRow["SIPID"]));
                dbParameters.Add(new DBParameter("AMCID", sipRow["AMCID"]));
                dbParameters.Add(new DBParameter("FoliID", sipRow["FoliID"]));
                dbParameters.Add(new DBParameter("FundID", sipRow["FundID"]));
                // Remarks is a fixed text here, not the row's own remarks, so it marks the
                // transactions created for past due dates.
                dbParameters.Add(new DBParameter("Remarks", "Automatically created back dated transactions."));
                dbParameters.Add(new DBParameter("TranDate", sipRow["SIPTranDate"]));
                dbParameters.Add(new DBParameter("EndDate", sipRow["EndDate"]));
                dbParameters.Add(new DBParameter("Frequency", sipRow["Frequency"]));
                dbParameters.Add(new DBParameter("Amount", sipRow["Amount"]));
                dbParameters.Add(new DBParameter("NoOfInst", sipRow["NoOfInst"]));
                dbParameters.Add(new DBParameter("EntrLoad", sipRow["EntrLoad"]));
                dbParameters.Add(new DBParameter("PaymMode", sipRow["PaymMode"]));
                dbParameters.Add(new DBParameter("BankName", sipRow["BankName"]));
                dbParameters.Add(new DBParameter("BankBran", sipRow["BankBran"]));
                dbParameters.Add(new DBParameter("BankAccoNumb", sipRow["BankAccoNumb"]));
                dbParameters.Add(new DBParameter("BankAccoType", sipRow["BankAccoType"]));
                dbParameters.Add(new DBParameter("MICRNumb", sipRow["MICRNumb"]));
                dbParameters.Add(new DBParameter("IsAutoCrea", sipRow["IsAutoCrea"]));
                dbParameters.Add(new DBParameter("BrokFrom", sipRow["BrokFrom"]));
                dbParameters.Add(new DBParameter("BrokFromID", sipRow["BrokFromID"]));
                dbParameters.Add(new DBParameter("SaleChanID", sipRow["SaleChanID"]));
                dbParameters.Add(new DBParameter("BranID", sipRow["BranID"]));
                // At this point in SaveMaster, NextSIPDate still holds whatever the caller put in
                // the row; it is computed only on the PlanSave path that does not come through
                // here.
                dbParameters.Add(new DBParameter("NextSIPDate", sipRow["NextSIPDate"]));
                dbParameters.Add(new DBParameter("DistID", sipRow["DistID"]));                
                dbParameters.Add(new DBParameter("ModiBy", sipRow["ModiBy"]));
                dbParameters.Add(new DBParameter("DiviOpti", sipRow["DiviOpti"]));
                dbParameters.Add(new DBParameter("DiviRemiBy", sipRow["DiviRemiBy"]));
                dbParameters.Add(new DBParameter("SweeFundID", sipRow["SweeFundID"]));
                dbParameters.Add(new DBParameter("EntrMode", sipRow["EntrMode"]));
                dbParameters.Add(new DBParameter("CeasDate", sipRow["CeasDate"]));
                dbParameters.Add(new DBParameter("BrokRateOffe", sipRow["BrokRateOffe"]));
                dbParameters.Add(new DBParameter("CalcOn", sipRow["CalcOn"]));
                // The due days passed on are SIPDay through SIPDay5.
                dbParameters.Add(new DBParameter("SIPDay", sipRow["SIPDay"]));
                dbParameters.Add(new DBParameter("SIPDay2", sipRow["SIPDay2"]));
                dbParameters.Add(new DBParameter("SIPDay3", sipRow["SIPDay3"]));
                dbParameters.Add(new DBParameter("SIPDay4", sipRow["SIPDay4"]));
                dbParameters.Add(new DBParameter("SIPDay5", sipRow["SIPDay5"]));
                return dbParameters;
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
        }
   

        /// <summary>
        /// Creates the transaction helper once per instance; later calls find it already set and do
        /// nothing.
        /// </summary>
        internal void CreateCommonLibCreateTransactionsInstance()
        {
            try
            {
                if (createTransactions == null)
                {
                    createTransactions = new CreateTransactions(dataLibrary);
                }
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
        }

        //Saves Detail
        private void SaveSIPDetailData(Int32 sipID, DateTime dueDate, IDbTransaction trans)
        {
            // Writes one detail row, a due date for the plan, through spSIPDetaSave with typed
            // SqlParameters inside the caller's transaction. The caller handles ordering and
            // repeats.
            IDbDataParameter[] parameters = null;
            string storedProcedure = "";
            try
            {
                parameters = new IDbDataParameter[2];
                storedProcedure = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSIPDetaSave";
                parameters[0] = new SqlParameter("@sipID", SqlDbType.Int);
                parameters[0].Value = sipID;
                parameters[1] = new SqlParameter("@dueDate", SqlDbType.DateTime);
                parameters[1].Value = dueDate;
                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, storedProcedure, parameters);
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            finally
            {
                parameters = null;
            }
        }

        //Delete  SIP Detail
        private void DeleteSIPDetailData(IDbTransaction trans, Int32 sipID)
        {
            // Removes every detail row of the plan within the given transaction. SaveMaster calls
            // it before an edit rebuild and before the fallback rebuild.
            string sqlText = "";
            try
            {
                sqlText = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSIPDetaDelete " + sipID;
                dataLibrary.ExecuteNonQuery(trans, CommandType.Text, sqlText);
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
        }

        /// <summary>
        /// Fills the 48 parameters for spSIPSave from the row and runs it in the caller's
        /// transaction. It returns a two-element array: [0] is the error text and [1] is the plan
        /// ID.
        /// </summary>
        private object[] SaveSIPData(DataRow sipRow, IDbTransaction trans)
        {
            int sipID = 0;
            string errorMessage = "";
            string sqlText = "";
            object[] paramValArr = null;
            IDbDataParameter[] parameters = null;
            try
            {
                parameters = new IDbDataParameter[48];
                paramValArr = new object[2];
                // A null SIPID is sent as 0, which SaveMaster treats as a new plan.
                if (sipRow["SIPID"] == System.DBNull.Value)
                {
                    sipID = 0;
                }
                else
                {
                    sipID = Convert.ToInt32(sipRow["SIPID"]);
                }
                sqlText = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSIPSave ";
                parameters[SIP_SAVE_FUND_ID] = new SqlParameter("@fundID", SqlDbType.Int);
                parameters[SIP_SAVE_FUND_ID].Value = sipRow["FundID"];
                parameters[SIP_SAVE_FOLIO_ID] = new SqlParameter("@foliID", SqlDbType.Int);
                parameters[SIP_SAVE_FOLIO_ID].Value = sipRow["FoliID"];
                parameters[SIP_SAVE_START_DATE] = new SqlParameter("@starDate", SqlDbType.DateTime);
                parameters[SIP_SAVE_START_DATE].Value = sipRow["StarDate"];
                parameters[SIP_SAVE_END_DATE] = new SqlParameter("@endDate", SqlDbType.DateTime);
                parameters[SIP_SAVE_END_DATE].Value = sipRow["EndDate"];
                parameters[SIP_SAVE_AMOUNT] = new SqlParameter("@amount", SqlDbType.Decimal);
                parameters[SIP_SAVE_AMOUNT].Value = sipRow["Amount"];
                parameters[SIP_SAVE_FREQUENCY] = new SqlParameter("@frequency", SqlDbType.Char, 1);
                parameters[SIP_SAVE_FREQUENCY].Value = sipRow["Frequency"];
                parameters[SIP_SAVE_NO_OF_INSTALLMENT] = new SqlParameter("@noOfInst", SqlDbType.Int);
                parameters[SIP_SAVE_NO_OF_INSTALLMENT].Value = sipRow["NoOfInst"];
                parameters[SIP_SAVE_ENTRY_LODE] = new SqlParameter("@entrLoad", SqlDbType.Decimal, 9);
                parameters[SIP_SAVE_ENTRY_LODE].Value = sipRow["EntrLoad"];
                parameters[SIP_SAVE_PAYMENT_MODE] = new SqlParameter("@paymMode", SqlDbType.TinyInt);
                parameters[SIP_SAVE_PAYMENT_MODE].Value = sipRow["PaymMode"];
                parameters[SIP_SAVE_BANK_NAME] = new SqlParameter("@bankName", SqlDbType.VarChar, 50);
                parameters[SIP_SAVE_BANK_NAME].Value = sipRow["BankName"];
                parameters[SIP_SAVE_BANK_BRAN] = new SqlParameter("@bankBran", SqlDbType.VarChar, 30);
                parameters[SIP_SAVE_BANK_BRAN].Value = sipRow["BankBran"];
                parameters[SIP_SAVE_BANK_ACCOUNT_NO] = new SqlParameter("@bankAccoNumb", SqlDbType.VarChar, 20);
                parameters[SIP_SAVE_BANK_ACCOUNT_NO].Value = sipRow["BankAccoNumb"];
                parameters[SIP_SAVE_MICR_NO] = new SqlParameter("@micrNo", SqlDbType.VarChar, 10);
                parameters[SIP_SAVE_MICR_NO].Value = sipRow["MICRNumb"];
                parameters[SIP_SAVE_BANK_ACCOUNT_TYPE] = new SqlParameter("@bankAccoType", SqlDbType.Char, 10);
                parameters[SIP_SAVE_BANK_ACCOUNT_TYPE].Value = sipRow["BankAccoType"];
                parameters[SIP_SAVE_BROK_FROM] = new SqlParameter("@brokFrom", SqlDbType.TinyInt);
                parameters[SIP_SAVE_BROK_FROM].Value = sipRow["BrokFrom"];
                parameters[SIP_SAVE_BROK_FROM_ID] = new SqlParameter("@brokFromID", SqlDbType.Int);
                parameters[SIP_SAVE_BROK_FROM_ID].Value = sipRow["BrokFromID"];
                parameters[SIP_SAVE_SALE_CHAN_ID] = new SqlParameter("@saleChanID", SqlDbType.Int);
                parameters[SIP_SAVE_SALE_CHAN_ID].Value = sipRow["SaleChanID"];
                parameters[SIP_SAVE_BRANCH_ID] = new SqlParameter("@branID", SqlDbType.Int);
                parameters[SIP_SAVE_BRANCH_ID].Value = sipRow["BranID"];
                parameters[SIP_SAVE_NEXT_SIP_DATE] = new SqlParameter("@nextSIPDate", SqlDbType.DateTime);
                // The next SIP date is always sent as null here. SaveMaster sets it afterwards
                // through UpdateSIPNextDate once the schedule is known.
                parameters[SIP_SAVE_NEXT_SIP_DATE].Value = System.DBNull.Value;
                parameters[SIP_SAVE_DIST_ID] = new SqlParameter("@distID", SqlDbType.SmallInt);
                parameters[SIP_SAVE_DIST_ID].Value = sipRow["DistID"];
                parameters[SIP_SAVE_IS_AUTO_CREATED] = new SqlParameter("@isAutoCrea", SqlDbType.Bit);
                parameters[SIP_SAVE_IS_AUTO_CREATED].Value = sipRow["IsAutoCrea"];
                parameters[SIP_SAVE_REMARKS] = new SqlParameter("@remarks", SqlDbType.VarChar, 100);
                parameters[SIP_SAVE_REMARKS].Value = sipRow["Remarks"];
                parameters[SIP_SAVE_MODIFY_BY] = new SqlParameter("@ModiBy", SqlDbType.Int);
                parameters[SIP_SAVE_MODIFY_BY].Value = sipRow["ModiBy"];
                parameters[SIP_SAVE_DIVI_OPTI] = new SqlParameter("@diviOpti", SqlDbType.TinyInt);
                parameters[SIP_SAVE_DIVI_OPTI].Value = sipRow["DiviOpti"];
                parameters[SIP_SAVE_DIVI_REMI_BY] = new SqlParameter("@diviRemiBy", SqlDbType.TinyInt);
                parameters[SIP_SAVE_DIVI_REMI_BY].Value = sipRow["DiviRemiBy"];
                parameters[SIP_SAVE_SWEEP_FUND] = new SqlParameter("@sweeFundID", SqlDbType.Int);
                parameters[SIP_SAVE_SWEEP_FUND].Value = sipRow["SweeFundID"];
                parameters[SIP_SAVE_ERROR_MESSAGE] = new SqlParameter("@errorMessage", SqlDbType.VarChar, 250);
                // @errorMessage is input-output. It starts as null and is read back after the call
                // to decide whether the save failed.
                parameters[SIP_SAVE_ERROR_MESSAGE].Direction = ParameterDirection.InputOutput;
                parameters[SIP_SAVE_ERROR_MESSAGE].Value = System.DBNull.Value;
                parameters[SIP_SAVE_SIP_ID] = new SqlParameter("@sipID", SqlDbType.Int);
                // @sipID is input-output: it goes in as 0 for a new plan or as the existing ID,
                // and comes back as the ID of the saved plan.
                parameters[SIP_SAVE_SIP_ID].Direction = ParameterDirection.InputOutput;
                parameters[SIP_SAVE_SIP_ID].Value = sipID;
                parameters[SIP_SAVE_CEASE_DATE] = new SqlParameter("@CeasDate", SqlDbType.DateTime);
                parameters[SIP_SAVE_CEASE_DATE].Value = sipRow["CeasDate"];
                parameters[SIP_SAVE_SIP_DAY] = new SqlParameter("@SIPDay", SqlDbType.TinyInt);
                parameters[SIP_SAVE_SIP_DAY].Value = sipRow["SIPDay"];
                parameters[SIP_SAVE_REGI_TRAN_NUMB] = new SqlParameter("@RegiTranNumb", SqlDbType.VarChar, 50);
                // RegiTranNumb is optional: when the row's table has no such column, DBNull is
                // sent instead of reading the column, which would throw.
                parameters[SIP_SAVE_REGI_TRAN_NUMB].Value = sipRow.Table.Columns.Contains("RegiTranNumb") ? sipRow["RegiTranNumb"] : DBNull.Value;
                parameters[SIP_SAVE_ENTR_MODE] = new SqlParameter("@EntrMode", SqlDbType.TinyInt);
                parameters[SIP_SAVE_ENTR_MODE].Value = sipRow["EntrMode"];
                parameters[SIP_SAVE_BROKERAGE_RATE] = new SqlParameter("@BrokRateOffe", SqlDbType.Decimal, 9);
                parameters[SIP_SAVE_BROKERAGE_RATE].Value = sipRow["BrokRateOffe"];
                parameters[SIP_SAVE_CALCULATE_ON] = new SqlParameter("@CalcOn", SqlDbType.TinyInt);
                parameters[SIP_SAVE_CALCULATE_ON].Value = sipRow["CalcOn"];
                parameters[SIP_SAVE_OBJECTIVE] = new SqlParameter("@Objective", SqlDbType.VarChar);
                parameters[SIP_SAVE_OBJECTIVE].Value = sipRow["Objective"];
                parameters[SIP_SAVE_IHNO] = new SqlParameter("@IHNo", SqlDbType.VarChar, 25);
                // Columns from here on are optional in the same way: each is read only when the
                // row's table contains it, and DBNull is sent when the column is absent.
                if (sipRow.Table.Columns.Contains("IHNo"))
                {
                    if (sipRow["IHNo"] != System.DBNull.Value)
                        parameters[SIP_SAVE_IHNO].Value = sipRow["IHNo"];
                }
                else
                    parameters[SIP_SAVE_IHNO].Value = DBNull.Value;
                parameters[SIP_SAVE_REGIID] = new SqlParameter("@RegiID", SqlDbType.Int);
                if (sipRow.Table.Columns.Contains("RegiID"))
                {
                    if (sipRow["RegiID"] != System.DBNull.Value)
                        parameters[SIP_SAVE_REGIID].Value = sipRow["RegiID"];
                }
                else
                    parameters[SIP_SAVE_REGIID].Value = DBNull.Value;

                parameters[SIP_SAVE_REGIFUNDCODE] = new SqlParameter("@RegiFundCode", SqlDbType.VarChar, 15);
                if (sipRow.Table.Columns.Contains("RegiFundCode"))
                {
                    if (sipRow["RegiFundCode"] != System.DBNull.Value)
                        parameters[SIP_SAVE_REGIFUNDCODE].Value = sipRow["RegiFundCode"];
                }
                else
                    parameters[SIP_SAVE_REGIFUNDCODE].Value = DBNull.Value;

                parameters[SIP_SAVE_SIP_DAY2] = new SqlParameter("@SIPDay2", SqlDbType.TinyInt);
                if (sipRow.Table.Columns.Contains("SIPDay2"))
                {
                    if (sipRow["SIPDay2"] != System.DBNull.Value)
                        parameters[SIP_SAVE_SIP_DAY2].Value = sipRow["SIPDay2"];
                }
                else
                    parameters[SIP_SAVE_SIP_DAY2].Value = DBNull.Value;

                parameters[SIP_SAVE_SIP_DAY3] = new SqlParameter("@SIPDay3", SqlDbType.TinyInt);
                if (sipRow.Table.Columns.Contains("SIPDay3"))
                {
                    if (sipRow["SIPDay3"] != System.DBNull.Value)
                        parameters[SIP_SAVE_SIP_DAY3].Value = sipRow["SIPDay3"];
                }
                else
                    parameters[SIP_SAVE_SIP_DAY3].Value = DBNull.Value;

                parameters[SIP_SAVE_SIP_DAY4] = new SqlParameter("@SIPDay4", SqlDbType.TinyInt);
                if (sipRow.Table.Columns.Contains("SIPDay4"))
                {
                    if (sipRow["SIPDay4"] != System.DBNull.Value)
                        parameters[SIP_SAVE_SIP_DAY4].Value = sipRow["SIPDay4"];
                }
                else
                    parameters[SIP_SAVE_SIP_DAY4].Value = DBNull.Value;

                parameters[SIP_SAVE_SIP_DAY5] = new SqlParameter("@SIPDay5", SqlDbType.TinyInt);
                if (sipRow.Table.Columns.Contains("SIPDay5"))
                {
                    if (sipRow["SIPDay5"] != System.DBNull.Value)
                        parameters[SIP_SAVE_SIP_DAY5].Value = sipRow["SIPDay5"];
                }
                else
                    parameters[SIP_SAVE_SIP_DAY5].Value = DBNull.Value;

                parameters[SIP_SAVE_SIP_DISTCODE] = new SqlParameter("@DistCode", SqlDbType.VarChar, 25);
                if (sipRow.Table.Columns.Contains("DistCode"))
                {
                    if (sipRow["DistCode"] != System.DBNull.Value)
                        parameters[SIP_SAVE_SIP_DISTCODE].Value = sipRow["DistCode"];
                }
                else
                    parameters[SIP_SAVE_SIP_DISTCODE].Value = DBNull.Value;

                parameters[SIP_SAVE_STATUS] = new SqlParameter("@Status", SqlDbType.VarChar, 50);
                if (sipRow.Table.Columns.Contains("Status"))
                {
                    if (sipRow["Status"] != System.DBNull.Value)
                        parameters[SIP_SAVE_STATUS].Value = sipRow["Status"];
                    else
                        parameters[SIP_SAVE_STATUS].Value = DBNull.Value;
                }
                else
                    parameters[SIP_SAVE_STATUS].Value = DBNull.Value;

                parameters[SIP_SAVE_UPLOADFILELOGID] = new SqlParameter("@UploadFileLogID", SqlDbType.Int);
                if (sipRow.Table.Columns.Contains("UploadFileLogID"))
                {
                    if (sipRow["UploadFileLogID"] != System.DBNull.Value)
                        parameters[SIP_SAVE_UPLOADFILELOGID].Value = sipRow["UploadFileLogID"];
                    else
                        parameters[SIP_SAVE_UPLOADFILELOGID].Value = DBNull.Value;
                }
                else
                    parameters[SIP_SAVE_UPLOADFILELOGID].Value = DBNull.Value;

                parameters[SIP_SAVE_REGIDATE] = new SqlParameter("@RegiDate", SqlDbType.DateTime);
                if (sipRow.Table.Columns.Contains("RegiDate"))
                {
                    if (sipRow["RegiDate"] != System.DBNull.Value)
                        parameters[SIP_SAVE_REGIDATE].Value = sipRow["RegiDate"];
                }
                else
                    parameters[SIP_SAVE_REGIDATE].Value = DBNull.Value;

                parameters[SIP_SAVE_SIPREGINO] = new SqlParameter("@SIPRegiNo", SqlDbType.VarChar, 20);
                if (sipRow.Table.Columns.Contains("SIPRegiNo"))
                {
                    if (sipRow["SIPRegiNo"] != System.DBNull.Value)
                        parameters[SIP_SAVE_SIPREGINO].Value = sipRow["SIPRegiNo"];
                    else
                        parameters[SIP_SAVE_SIPREGINO].Value = DBNull.Value;
                }
                else
                    parameters[SIP_SAVE_SIPREGINO].Value = DBNull.Value;

                parameters[SIP_SAVE_SIP_DAY6] = new SqlParameter("@SIPDay6", SqlDbType.TinyInt);
                if (sipRow.Table.Columns.Contains("SIPDay6"))
                {
                    if (sipRow["SIPDay6"] != System.DBNull.Value)
                        parameters[SIP_SAVE_SIP_DAY6].Value = sipRow["SIPDay6"];
                }
                else
                    parameters[SIP_SAVE_SIP_DAY6].Value = DBNull.Value;
                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, sqlText, parameters);
                // Convert.ToString gives an empty string for DBNull, so an error output the
                // procedure left untouched reads as success.
                errorMessage = Convert.ToString(parameters[SIP_SAVE_ERROR_MESSAGE].Value);
                // The returned ID is written back into the row straight away. This is why
                // SaveMaster keeps the ID it started with and restores it if the save rolls back.
                sipRow["SIPID"] = sipID = Convert.ToInt32(parameters[SIP_SAVE_SIP_ID].Value);
                paramValArr[0] = errorMessage;
                paramValArr[1] = sipID;
                return paramValArr;
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            finally
            {
                parameters = null;
            }
        }

        // Function to get the Key Data. The OrderBy Column can be part of the KeyTable Provided in configuartion /Passed from the config
        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable keyTable = null;
            string orderBy = "";
            try
            {
                // A non-blank column name is wrapped in brackets and then in single quotes, with
                // any single quote doubled; "FundName" becomes '[FundName]'. A blank name is sent
                // as ''. A null name throws at Trim.
                orderBy = orderByColumn.Trim() != "" ? "'[" + orderByColumn.Replace("'", "''") + "]'" : "''";
                keyTable = dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSIPGetKeyRows " + orderBy);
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
            return keyTable;
        }

        /// <summary>
        /// Passes each parameter value as a positional argument to the lookup procedure, in
        /// collection order. Strings and dates are quoted, a date in ISO form, and single quotes
        /// are doubled. DBNull goes in as NULL and other types with ToString().
        /// </summary>
        internal DataSet GetLookUpViewData(DBParameters parameters)
        {
            DataSet dataSet = null;
            String arguments = "";
            Type type = null;
            try
            {
                foreach (DBParameter parameter in parameters)
                {
                    // A null Value throws here, so a null argument has to be passed as DBNull,
                    // which becomes NULL.
                    type = parameter.Value.GetType();
                    if (type == typeof(DateTime) || type == typeof(String))
                    {
                        // Dates use the sortable "s" pattern, such as 2000-01-31T00:00:00, so the
                        // text does not depend on the culture.
                        arguments = arguments + "'" + (type == typeof(DateTime) ? ((DateTime)parameter.Value).ToString("s") : parameter.Value.ToString()).Replace("'", "''") + "'";
                    }
                    else
                    {
                        arguments += (type == typeof(DBNull) ? "NULL" : parameter.Value.ToString());
                    }

                    arguments += ",";
                }

                // Drops the trailing comma. With an empty collection the string is empty and
                // Substring throws, so at least one parameter is required.
                arguments = arguments.Substring(0, arguments.Length - 1);

                dataSet = dataLibrary.ExecuteDataset(CommandType.Text, "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spTransactionGetLookUp " + arguments);

                // Expects at least two result sets: the first is named FolioData and the second
                // FundData. Fewer result sets make this indexing throw.
                dataSet.Tables[0].TableName = "FolioData";
                dataSet.Tables[1].TableName = "FundData";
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
                type = null;
            }
            return dataSet;
        }

        /// <summary>
        /// Updates the mapping data for the plan inside the save's transaction, passing 0, 0, null
        /// and null for the remaining arguments of UpdateSIPMappedData.
        /// </summary>
        private void SaveMappedSIPData(IDbTransaction trans, int sipID)
        {
            CommonLibBL oCommonLib = null;
            try
            {
                oCommonLib = new CommonLibBL(dataLibrary);
                oCommonLib.UpdateSIPMappedData(trans, sipID, 0, 0, null, null);
            }
            catch (System.Exception ex)
            { throw ex; }
        }
    }
}
