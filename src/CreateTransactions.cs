/*
 * Fills in the transactions a plan should already have, from its first due date up to today.
 * SavePreviousTransactions reads the dates, frequency and count from the plan's DBParameters and
 * steps through due dates with CommonMethods.GetSIPNextDate. For each date, SaveDueDate picks the
 * fund, the type, and amount or units, then calls SaveTransaction, which runs
 * spAutoTransactionSave on the caller's transaction. After the loop, the next due date goes to the
 * SIP, STP or SWP store through CommonMethods. A refusal comes back as text in @errorMessage, not
 * as an exception, and only lowers the status.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Creates the transactions of a plan's due dates that lie on or before today: a purchase a
    /// date for a SIP, a redemption for an SWP, a switch out and a switch in for an STP. Every
    /// statement runs on the transaction it is handed.
    /// </summary>
    internal class CreateTransactions
    {
        private const string PURCHASE = "Purchase";
        private const string REDEMPTION = "Redemption";
        private const string SWITCH_OUT = "SwitchOut";
        private const string SWITCH_IN = "SwitchIn";
        /// <summary>
        /// When WithBasi equals this value, STP and SWP plans send units and no amount; any other
        /// value sends the amount.
        /// </summary>
        private const int WITH_BASIS_UNITS = 2;

        private DataLib dataLibrary = null;
        private CommonMethods commonMethods = null;

        internal CreateTransactions(DataLib dataLib)
        {
            dataLibrary = dataLib;
            commonMethods = new CommonMethods(dataLib);
        }

        /// <summary>
        /// Creates the plan's back-dated transactions from the values SetDBParametersForSIP, ForSTP
        /// or ForSWP put in plan, then stores the plan's next due date (1900-01-01 when the plan
        /// has ended). A date the procedure refuses gets no transaction and the rest go on; the
        /// result is then PartiallySaved, else FullySaved.
        /// </summary>
        internal SaveTransactionStatus SavePreviousTransactions(IDbTransaction trans, MFDEMasters master, DBParameters plan)
        {
            SaveTransactionStatus status = SaveTransactionStatus.FullySaved;
            DateTime dueDate;
            DateTime endDate;
            object ceaseDate = null;
            int planID = 0;
            int fundID = 0;
            int count = 0;
            int taken = 0;
            int dueDay = 0;
            char frequency;

            try
            {
                // TranDate, EndDate, Frequency and the ID and count names are read through
                // Item(...).Value directly, so the plan must carry them; CeasDate goes through
                // ValueOf and may be absent or DBNull.
                dueDate = Convert.ToDateTime(plan.Item("TranDate").Value);
                endDate = Convert.ToDateTime(plan.Item("EndDate").Value);
                ceaseDate = ValueOf(plan, "CeasDate");
                frequency = Convert.ToChar(plan.Item("Frequency").Value);
                // For an STP the receiving fund is taken; fundID only feeds GetSIPNextDate, whose
                // holiday lookup is off in this class, so it does not change the dates here.
                fundID = Convert.ToInt32(ValueOf(plan, master == MFDEMasters.STPEntry ? "FundIDTo" : "FundID"));

                switch (master)
                {
                    case MFDEMasters.SIPEntry:
                        planID = Convert.ToInt32(plan.Item("SIPID").Value);
                        count = Convert.ToInt32(plan.Item("NoOfInst").Value);
                        // Only a SIP gets a due day; STP and SWP keep 0, so their monthly steps
                        // follow AddMonths and drift after a short month: from 2024-01-31 monthly
                        // gives 2024-02-29, then 2024-03-29, while a SIP with SIPDay 31 goes back
                        // to 2024-03-31 through OnDueDay.
                        dueDay = Convert.ToInt32(DBLibrary.IsNull(ValueOf(plan, "SIPDay"), typeof(int)));
                        break;
                    case MFDEMasters.STPEntry:
                        planID = Convert.ToInt32(plan.Item("STPID").Value);
                        count = Convert.ToInt32(plan.Item("NoOfTran").Value);
                        break;
                    default:
                        planID = Convert.ToInt32(plan.Item("SWPID").Value);
                        count = Convert.ToInt32(plan.Item("NoOfTran").Value);
                        break;
                }

                // Example: TranDate 2024-01-10, frequency M, count 3 and today 2024-05-01 save
                // 2024-01-10, 02-10 and 03-10, then stop because taken reaches 3; with count 12 it
                // saves four dates and stops at 2024-05-10, which is after today.
                while (dueDate <= DateTime.Today && IsDue(dueDate, endDate, ceaseDate, taken, count))
                {
                    if (!SaveDueDate(trans, master, planID, plan, dueDate))
                        status = SaveTransactionStatus.PartiallySaved;
                    // A refused date still counts as taken, so it uses up one of the plan's count
                    // and is not retried.
                    taken++;
                    // Weekends and holidays are not skipped here, so the dates fall exactly one
                    // frequency step apart.
                    dueDate = commonMethods.GetSIPNextDate(trans, fundID, dueDate, frequency, false, false, dueDay);
                }

                // In the count-12 example, 2024-05-10 is still due and is stored as the next date;
                // in the count-3 example taken equals count, so 1900-01-01 is stored.
                if (!IsDue(dueDate, endDate, ceaseDate, taken, count))
                    dueDate = new DateTime(1900, 1, 1);

                switch (master)
                {
                    case MFDEMasters.SIPEntry:
                        commonMethods.UpdateSIPNextDate(trans, dueDate, planID);
                        break;
                    case MFDEMasters.STPEntry:
                        commonMethods.UpdateSTPNextDate(trans, dueDate, planID);
                        break;
                    default:
                        commonMethods.UpdateSWPNextDate(trans, dueDate, planID);
                        break;
                }

                return status;
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
        }

        /// <summary>
        /// Whether the plan still has the date: on or before its end date, before its cease date
        /// when it has one, and fewer than count dates taken.
        /// </summary>
        private static bool IsDue(DateTime dueDate, DateTime endDate, object ceaseDate, int taken, int count)
        {
            // The end date is inclusive and the cease date exclusive: with CeasDate 2024-03-10, a
            // due date of 2024-03-10 is no longer due.
            return dueDate <= endDate && (ceaseDate == null || dueDate < Convert.ToDateTime(ceaseDate)) && taken < count;
        }

        /// <summary>
        /// The date's transactions; false when the procedure refused one.
        /// </summary>
        private bool SaveDueDate(IDbTransaction trans, MFDEMasters master, int planID, DBParameters plan, DateTime dueDate)
        {
            object amount = plan.Item("Amount").Value;
            object units = DBNull.Value;

            // A SIP always sends the amount; the other plans send either amount or units, the
            // other one going as DBNull.
            if (master != MFDEMasters.SIPEntry && Convert.ToInt32(plan.Item("WithBasi").Value) == WITH_BASIS_UNITS)
            {
                amount = DBNull.Value;
                units = plan.Item("Units").Value;
            }

            switch (master)
            {
                case MFDEMasters.SIPEntry:
                    return SaveTransaction(trans, master, planID, plan, plan.Item("FundID").Value, dueDate, PURCHASE, amount, units);
                case MFDEMasters.STPEntry:
                    // The && stops at a refused switch out, so that date's switch in is not
                    // attempted and the date counts as refused.
                    return SaveTransaction(trans, master, planID, plan, plan.Item("FundIDFrom").Value, dueDate, SWITCH_OUT, amount, units)
                        && SaveTransaction(trans, master, planID, plan, plan.Item("FundIDTo").Value, dueDate, SWITCH_IN, amount, units);
                default:
                    return SaveTransaction(trans, master, planID, plan, plan.Item("FundID").Value, dueDate, REDEMPTION, amount, units);
            }
        }

        /// <summary>
        /// One transaction through spAutoTransactionSave; false when the procedure answers with a
        /// message.
        /// </summary>
        private bool SaveTransaction(IDbTransaction trans, MFDEMasters master, int planID, DBParameters plan, object fundID, DateTime tranDate, string tranType, object amount, object units)
        {
            IDbDataParameter[] parameters = null;

            try
            {
                parameters = new IDbDataParameter[12];
                parameters[0] = new SqlParameter("@planType", SqlDbType.Int);
                // The enum's numeric value goes to @planType, so the procedure depends on
                // MFDEMasters' numbering.
                parameters[0].Value = (int)master;
                parameters[1] = new SqlParameter("@planID", SqlDbType.Int);
                parameters[1].Value = planID;
                parameters[2] = new SqlParameter("@foliID", SqlDbType.Int);
                parameters[2].Value = plan.Item("FoliID").Value;
                parameters[3] = new SqlParameter("@fundID", SqlDbType.Int);
                parameters[3].Value = fundID;
                parameters[4] = new SqlParameter("@tranDate", SqlDbType.DateTime);
                parameters[4].Value = tranDate;
                parameters[5] = new SqlParameter("@tranType", SqlDbType.VarChar, 20);
                parameters[5].Value = tranType;
                parameters[6] = new SqlParameter("@amount", SqlDbType.Decimal);
                parameters[6].Value = amount;
                parameters[7] = new SqlParameter("@units", SqlDbType.Decimal);
                parameters[7].Value = units;
                parameters[8] = new SqlParameter("@distID", SqlDbType.SmallInt);
                // DistID is optional; ValueOf gives null when it is missing or DBNull, and ??
                // turns that into DBNull for the parameter.
                parameters[8].Value = ValueOf(plan, "DistID") ?? DBNull.Value;
                parameters[9] = new SqlParameter("@remarks", SqlDbType.VarChar, 100);
                parameters[9].Value = plan.Item("Remarks").Value;
                parameters[10] = new SqlParameter("@ModiBy", SqlDbType.Int);
                parameters[10].Value = plan.Item("ModiBy").Value;
                parameters[11] = new SqlParameter("@errorMessage", SqlDbType.VarChar, 250);
                // It is InputOutput and starts at DBNull, so whatever text the procedure leaves
                // here is read back after the call.
                parameters[11].Direction = ParameterDirection.InputOutput;
                parameters[11].Value = DBNull.Value;

                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spAutoTransactionSave", parameters);

                // Convert.ToString turns a DBNull left by the procedure into an empty string, so
                // only a non-empty message marks the transaction refused.
                return Convert.ToString(parameters[11].Value) == "";
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            finally
            {
                parameters = null;
            }
        }

        /// <summary>
        /// The plan's value of that name, or null when the plan has none or it is DBNull.
        /// </summary>
        private static object ValueOf(DBParameters plan, string name)
        {
            DBParameter parameter = plan.Item(name);

            // A name the plan lacks shows up here as a null parameter; the callers rely on this
            // for optional values such as CeasDate, SIPDay and DistID.
            return (parameter == null || parameter.Value == DBNull.Value) ? null : parameter.Value;
        }
    }
}
