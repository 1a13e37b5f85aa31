using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Due-date rules of the SIP, STP and SWP plans, and the stores of their next due dates. Every
    /// statement runs on the transaction it is handed.
    /// </summary>
    internal class CommonMethods
    {
        private DataLib dataLibrary = null;

        internal CommonMethods(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// The next due date after the date: D one day, W seven, F fourteen, M/Q/H/Y one, three,
        /// six or twelve months, on dueDay (or the month's last day) when dueDay is above 0. A
        /// weekend moves on to Monday when skipWeekends is set, and a holiday of the fund moves on
        /// a day when skipHolidays is set.
        /// </summary>
        internal DateTime GetSIPNextDate(IDbTransaction trans, int fundID, DateTime date, char frequency, bool skipWeekends, bool skipHolidays, int dueDay = 0)
        {
            DateTime nextDate;
            DataTable holidays = null;

            try
            {
                switch (frequency)
                {
                    case 'D':
                        nextDate = date.AddDays(1);
                        break;
                    case 'W':
                        nextDate = date.AddDays(7);
                        break;
                    case 'F':
                        nextDate = date.AddDays(14);
                        break;
                    default:
                        nextDate = AddFrequencyMonths(date, frequency);
                        if (dueDay > 0)
                            nextDate = OnDueDay(nextDate, dueDay);
                        break;
                }

                if (skipHolidays)
                    holidays = GetFundHolidays(trans, fundID);

                while ((skipWeekends && (nextDate.DayOfWeek == DayOfWeek.Saturday || nextDate.DayOfWeek == DayOfWeek.Sunday))
                    || (skipHolidays && IsHoliday(holidays, nextDate)))
                {
                    nextDate = nextDate.AddDays(1);
                }

                return nextDate;
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            finally
            {
                holidays = null;
            }
        }

        /// <summary>
        /// The date one frequency step ahead in months: M one, Q three, H six, Y twelve; other
        /// frequencies leave the date as it is.
        /// </summary>
        internal DateTime AddFrequencyMonths(DateTime date, char frequency)
        {
            switch (frequency)
            {
                case 'M':
                    return date.AddMonths(1);
                case 'Q':
                    return date.AddMonths(3);
                case 'H':
                    return date.AddMonths(6);
                case 'Y':
                    return date.AddMonths(12);
                default:
                    return date;
            }
        }

        /// <summary>
        /// The first date on or after the date that falls on dueDay (or the month's last day when
        /// the month is shorter), one frequency step ahead when dueDay has passed in its month.
        /// </summary>
        internal DateTime GetSIPStartDate(DateTime date, int dueDay, char frequency)
        {
            DateTime startDate = OnDueDay(date, dueDay);

            if (startDate < date)
                startDate = OnDueDay(AddFrequencyMonths(date, frequency), dueDay);

            return startDate;
        }

        internal void UpdateSIPNextDate(IDbTransaction trans, DateTime nextDate, int planID)
        {
            UpdateNextDate(trans, "spSIPNextDateUpdate", "@sipID", nextDate, planID);
        }

        internal void UpdateSTPNextDate(IDbTransaction trans, DateTime nextDate, int planID)
        {
            UpdateNextDate(trans, "spSTPNextDateUpdate", "@stpID", nextDate, planID);
        }

        internal void UpdateSWPNextDate(IDbTransaction trans, DateTime nextDate, int planID)
        {
            UpdateNextDate(trans, "spSWPNextDateUpdate", "@swpID", nextDate, planID);
        }

        /// <summary>
        /// Stores the plan's next due date; 1900-01-01 is stored as it comes and means none.
        /// </summary>
        private void UpdateNextDate(IDbTransaction trans, string procedure, string planIDName, DateTime nextDate, int planID)
        {
            IDbDataParameter[] parameters = null;

            try
            {
                parameters = new IDbDataParameter[2];
                parameters[0] = new SqlParameter(planIDName, SqlDbType.Int);
                parameters[0].Value = planID;
                parameters[1] = new SqlParameter("@nextDate", SqlDbType.DateTime);
                parameters[1].Value = nextDate;
                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + "." + procedure, parameters);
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
        /// The fund's holidays, one HoliDate a row.
        /// </summary>
        private DataTable GetFundHolidays(IDbTransaction trans, int fundID)
        {
            IDbDataParameter[] parameters = null;

            try
            {
                parameters = new IDbDataParameter[1];
                parameters[0] = new SqlParameter("@fundID", SqlDbType.Int);
                parameters[0].Value = fundID;
                return dataLibrary.ExecuteDataset(trans, CommandType.StoredProcedure, DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundHolidayGetList", parameters).Tables[0];
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            finally
            {
                parameters = null;
            }
        }

        private static bool IsHoliday(DataTable holidays, DateTime date)
        {
            foreach (DataRow holiday in holidays.Rows)
            {
                if (Convert.ToDateTime(holiday["HoliDate"]).Date == date.Date)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The date's month on dueDay, or on its last day when the month is shorter.
        /// </summary>
        private static DateTime OnDueDay(DateTime date, int dueDay)
        {
            return new DateTime(date.Year, date.Month, Math.Min(dueDay, DateTime.DaysInMonth(date.Year, date.Month)));
        }
    }
}
