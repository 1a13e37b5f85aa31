/*
 * Tests the SIP, STP and SWP plan classes through IDEMasterDALNew, with every date derived from
 * today so that back-dated and future plans stay relative. Sip and Plan build rows from
 * GetMasterRow(0) for AMC 5, folio 10 and fund 1. The tests check that saving stores the plan and
 * its due dates in SIPDetail. They also check that a back-dated plan gets one transaction per past
 * due date, except on fund holidays, which set IsPartiallySave. Due and Monthly compute the
 * expected monthly dates. Further tests cover duplicate prompts, refusals and failed saves, which
 * must leave nothing stored and no open connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared;
using Xunit;

namespace BackEnd.Tests
{
    public class PlanMasterTests : StandInTest
    {
        private static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// First day of the current month. Tests add months and then 9 days to land on the 10th,
        /// matching the SIPDay of 10 that most Sip calls use.
        /// </summary>
        private static readonly DateTime ThisMonth = new DateTime(Today.Year, Today.Month, 1);

        /// <summary>
        /// Each access builds a new SIPMaster, so within a test only what server holds carries over
        /// between calls.
        /// </summary>
        private IDEMasterDALNew Sips => new SIPMaster(Lib);
        private IDEMasterDALNew Stps => new STPMaster(Lib);
        private IDEMasterDALNew Swps => new SWPMaster(Lib);

        /// <summary>
        /// StarDate and SIPTranDate both start at start, and the plan ends three years later.
        /// planSave defaults to "0", the value under which back-dated due dates get transactions in
        /// these tests.
        /// </summary>
        private DataRow Sip(DateTime start, char frequency, int installments, int sipDay, string planSave = "0")
        {
            return Set(Sips.GetMasterRow(0), "AMCID", 5, "FoliID", 10, "FundID", 1, "StarDate", start, "SIPTranDate", start, "EndDate", start.AddYears(3),
                "Amount", 1000m, "Frequency", frequency, "NoOfInst", installments, "SIPDay", sipDay, "PlanSave", planSave, "Mode", "Add", "ModiBy", 1,
                "DistID", (short)4, "Remarks", "", "IsAutoCrea", false, "EntrMode", (byte)1, "CalcOn", (byte)1, "Objective", "");
        }

        /// <summary>
        /// Builds a monthly plan of 500 per transaction or 12.5 units. The basis passed in is 1 or
        /// 2, and it decides whether transactions carry the amount or the units.
        /// </summary>
        private DataRow Plan(IDEMasterDAL plans, DateTime start, int transfers, int basis, string planSave = "0")
        {
            DataRow plan = Set(plans.GetMasterRow(0), "AMCID", 5, "FoliID", 10, "StarDate", start, "EndDate", start.AddYears(2), "Frequency", "M",
                "WithBasi", (byte)basis, "WithAmou", 500m, "WithUnit", 12.5m, "ExitLoad", 0m, "IsAutoCrea", false, "ModiBy", 1, "Remarks", "",
                "PlanSave", planSave, "Mode", "Add");
            // Only the STP row has a NoOfTran column, so it gets source fund 1 and target fund 2.
            // The SWP row gets one fund and NoOfInst.
            return plan.Table.Columns.Contains("NoOfTran")
                ? Set(plan, "FundIDFrom", 1, "FundIDTo", 2, "NoOfTran", transfers, "TranType", (byte)1, "EntrLoad", 0m)
                : Set(plan, "FundID", 1, "NoOfInst", transfers, "WithType", (byte)1);
        }

        /// <summary>
        /// Reads one date column from a server table, keeping only rows whose key column equals id
        /// when a key is given. Dates come back in the table's stored order.
        /// </summary>
        private DateTime[] Column(string table, string column, string key = null, object id = null) =>
            server.Rows(table).Where(row => key == null || Convert.ToInt32(row[key]) == Convert.ToInt32(id)).Select(row => Convert.ToDateTime(row[column])).ToArray();

        /// <summary>
        /// For example, a start of 10 March with count 3 gives 10 March, 10 April and 10 May.
        /// </summary>
        private static DateTime[] Monthly(DateTime start, int count) => Enumerable.Range(0, count).Select(i => start.AddMonths(i)).ToArray();

        /// <summary>
        /// The monthly due dates from start that lie on or before today, and the first after it.
        /// </summary>
        private static (DateTime[] past, DateTime next) Due(DateTime start)
        {
            // Twelve months is more than any back-dated start in these tests needs, and <= counts
            // a due date of today as past. For example, with a start on the 10th three months ago
            // and today the 15th, four dates are past.
            DateTime[] past = Monthly(start, 12).Where(date => date <= Today).ToArray();
            // The next date is start plus the number of past dates, so in that example it is start
            // plus four months.
            return (past, start.AddMonths(past.Length));
        }

        [Fact]
        public void SipListsReadsDeletesAndLooksUpFoliosAndFunds()
        {
            server.Add("Folio", "FoliID", 10, "FoliNo", "F-10", "AMCID", 5);
            server.Add("Fund", "FundID", 1, "FundName", "Alpha Equity", "AMCID", 5);
            // The 10th two months ahead, so no due date lies in the past.
            DateTime start = ThisMonth.AddMonths(2).AddDays(9);
            Assert.True(Sips.SaveMaster(Sip(start, 'M', 2, 10)));
            // The same plan with amount 500 is stored as a second SIP (ID 2). Saving does not
            // refuse duplicates; only ValidateMaster asks about them.
            Assert.True(Sips.SaveMaster(Set(Sip(start, 'M', 2, 10), "Amount", 500m)));

            Assert.Equal(new object[] { 500m, 1000m }, Column(Sips.GetMasterKeyData("Amount"), "Amount"));
            Assert.Equal(start, Convert.ToDateTime(Sips.GetMasterRow(1)["NextSIPDate"]));
            Assert.True(Sips.DeleteMaster(1));
            Assert.Single(Sips.GetMasterKeyData("").Rows);
            // Each SIP had two detail rows, so two remaining means the deleted plan's schedule
            // went with it.
            Assert.Equal(2, server.Rows("SIPDetail").Length);

            // AMC 5 matches the folio and fund added at the start of this test.
            DataSet data = Sips.GetLookUpViewData(Lookup(5, Today, DBNull.Value));
            Assert.Equal("F-10", data.Tables["FolioData"].Rows[0]["FoliNo"]);
            Assert.Equal("Alpha Equity", data.Tables["FundData"].Rows[0]["FundName"]);
        }

        [Fact]
        public void AFutureSipStoresItsScheduleAndItsStartAsTheNextDate()
        {
            DateTime start = ThisMonth.AddMonths(2).AddDays(9);

            Assert.True(Sips.SaveMaster(Sip(start, 'M', 3, 10)));

            // A future plan's schedule is its three monthly due dates, and no transactions are
            // made.
            Assert.Equal(Monthly(start, 3), Column("SIPDetail", "DueDate"));
            Assert.Equal(start, Convert.ToDateTime(Sips.GetMasterRow(1)["NextSIPDate"]));
            Assert.Empty(server.Rows("Transaction"));
        }

        [Fact]
        public void ABackDatedSipBuysOnEachPastDueDateAndReportsAPartialSaveForAFundHoliday()
        {
            DateTime start = ThisMonth.AddMonths(-3).AddDays(9);
            // The holiday falls on the second due date, so that purchase is dropped.
            server.Add("FundHoliday", "FundID", 1, "HoliDate", start.AddMonths(1));
            // An existing purchase for the same folio and fund, dated the day after start.
            server.Add("Transaction", "TranID", 100, "FoliID", 10, "FundID", 1, "TranDate", start.AddDays(1), "TranType", "Purchase", "Amount", 1000m);
            DataRow sip = Sip(start, 'M', 12, 10);

            Assert.True(Sips.SaveMaster(sip));

            (DateTime[] past, DateTime next) = Due(start);
            DataRow[] bought = server.Rows("Transaction").Where(row => Convert.ToInt32(row["TranID"]) != 100).ToArray();
            // The expected purchases are every past due date except the holiday, in date order.
            Assert.Equal(past.Where(date => date != start.AddMonths(1)), bought.Select(row => Convert.ToDateTime(row["TranDate"])));
            // Each purchase carries PlanID 1 together with the SIP's fund and folio.
            Assert.All(bought, row => Assert.Equal(new object[] { "Purchase", 1000m, 1, 1, 10 }, new[] { row["TranType"], row["Amount"], row["PlanID"], row["FundID"], row["FoliID"] }));
            Assert.Equal(true, sip["IsPartiallySave"]);
            Assert.Equal(next, Convert.ToDateTime(Sips.GetMasterRow(1)["NextSIPDate"]));
            // The transaction that already existed is linked to the new plan too.
            Assert.Equal(1, server.Rows("Transaction").Single(row => Convert.ToInt32(row["TranID"]) == 100)["PlanID"]);
        }

        [Fact]
        public void ASipLoadedFromAnUploadFileTakesNoTransactionsOfItsFolio()
        {
            DateTime start = ThisMonth.AddMonths(2).AddDays(9);
            server.Add("Transaction", "TranID", 100, "FoliID", 10, "FundID", 1, "TranDate", start.AddDays(1), "TranType", "Purchase", "Amount", 1000m);

            // With UploadFileLogID set, the existing folio transaction keeps a null PlanID.
            Assert.True(Sips.SaveMaster(Set(Sip(start, 'M', 3, 10), "UploadFileLogID", 5)));

            Assert.Equal(DBNull.Value, server.Rows("Transaction").Single()["PlanID"]);
        }

        [Fact]
        public void ABackDatedSipWithoutAHolidayIsFullySavedAndWithPlanSaveOtherThanZeroOnlyGetsItsNextDate()
        {
            DateTime start = ThisMonth.AddMonths(-3).AddDays(9);
            DataRow full = Sip(start, 'M', 12, 10);
            // Fund 2 with PlanSave "1" is saved second as ID 2. It must get no transactions, yet
            // its next date is still set past the elapsed due dates.
            DataRow planOnly = Set(Sip(start, 'M', 12, 10), "FundID", 2, "PlanSave", "1");

            Assert.True(Sips.SaveMaster(full));
            Assert.True(Sips.SaveMaster(planOnly));

            // There is no holiday here, so IsPartiallySave stays null.
            Assert.Equal(DBNull.Value, full["IsPartiallySave"]);
            // Only the full plan's past due dates produced transactions.
            Assert.Equal(Due(start).past.Length, server.Rows("Transaction").Length);
            Assert.Equal(Due(start).next, Convert.ToDateTime(Sips.GetMasterRow(2)["NextSIPDate"]));
            Assert.DoesNotContain(server.Rows("Transaction"), row => Convert.ToInt32(row["PlanID"]) == 2);
        }

        [Fact]
        public void EditingASipReplacesItsScheduleAndClearsThePendingLogAfterTheCeaseDate()
        {
            DateTime start = ThisMonth.AddMonths(2).AddDays(9);
            Sips.SaveMaster(Sip(start, 'M', 3, 10));
            // Pending log entries for all three of plan 1's due dates.
            foreach (DateTime pending in Monthly(start, 3))
                server.Add("AutoTransactionPendingLog", "PlanType", 1, "PlanID", 1, "TranDate", pending);
            // Plan 2's entry lies beyond plan 1's cease date but must survive, because the
            // clearing only touches plan 1.
            server.Add("AutoTransactionPendingLog", "PlanType", 1, "PlanID", 2, "TranDate", start.AddMonths(2));

            // Cuts the plan to two installments with the cease date on the second due date. The
            // schedule shrinks to two dates, and the third pending date, after the cease date,
            // goes.
            DataRow edit = Set(Sips.GetMasterRow(1), "Mode", "Edit", "PlanSave", "0", "SIPTranDate", start, "NoOfInst", 2, "CeasDate", start.AddMonths(1));
            Assert.True(Sips.SaveMaster(edit));

            Assert.Equal(Monthly(start, 2), Column("SIPDetail", "DueDate"));
            Assert.Equal(Monthly(start, 2), Column("AutoTransactionPendingLog", "TranDate", "PlanID", 1));
            Assert.Single(Column("AutoTransactionPendingLog", "TranDate", "PlanID", 2));
            Assert.Equal(2, Convert.ToInt32(Sips.GetMasterRow(1)["NoOfInst"]));
        }

        [Fact]
        public void ASipWithSeveralDaysSchedulesEachDayInTurn()
        {
            DateTime start = ThisMonth.AddMonths(2).AddDays(4);

            // Day 5 with a second day of 20, given once as SIPDay2 and once as SIPDay3. Since
            // start is the 5th, the 20th is start plus 15 days.
            Sips.SaveMaster(Set(Sip(start, 'M', 5, 5), "SIPDay2", (byte)20));
            Sips.SaveMaster(Set(Sip(start, 'M', 5, 5), "SIPDay3", (byte)20));

            // The stored order lists both day-5 dates before both day-20 dates, and the SIPDay3
            // plan must match the SIPDay2 plan.
            Assert.Equal(Monthly(start, 2).Concat(Monthly(start.AddDays(15), 2)), Column("SIPDetail", "DueDate", "SIPID", 1));
            Assert.Equal(Column("SIPDetail", "DueDate", "SIPID", 1), Column("SIPDetail", "DueDate", "SIPID", 2));
        }

        [Fact]
        public void AMonthlySipOnThe31stFallsOnTheLastDayOfAShortMonth()
        {
            // Starts on 31 January next year.
            DateTime start = new DateTime(Today.Year + 1, 1, 31);

            Sips.SaveMaster(Sip(start, 'M', 3, 31));

            // February clamps to its last day, 28 or 29, and March returns to the 31st. So each
            // date takes its day from SIPDay, not from the previous date.
            Assert.Equal(new[] { start, new DateTime(start.Year, 2, DateTime.DaysInMonth(start.Year, 2)), new DateTime(start.Year, 3, 31) }, Column("SIPDetail", "DueDate"));
        }

        [Fact]
        public void ADailySipSkipsWeekendsAndFundHolidays()
        {
            // (Friday minus today plus 7) mod 7 is the number of days to the coming Friday, or 0
            // on a Friday. Adding 7 more lands one to two weeks ahead.
            DateTime friday = Today.AddDays(7 + ((int)DayOfWeek.Friday - (int)Today.DayOfWeek + 7) % 7);
            // The holiday is the Monday after that Friday.
            server.Add("FundHoliday", "FundID", 1, "HoliDate", friday.AddDays(3));

            Sips.SaveMaster(Sip(friday, 'D', 4, 0));

            // Saturday, Sunday and the Monday holiday are skipped, leaving Friday, Tuesday,
            // Wednesday and Thursday.
            Assert.Equal(new[] { friday, friday.AddDays(4), friday.AddDays(5), friday.AddDays(6) }, Column("SIPDetail", "DueDate"));
        }

        [Fact]
        public void PlanSavesRefusedWithTheProcedureMessageLeaveNothingStored()
        {
            DateTime start = ThisMonth.AddMonths(-3).AddDays(9);
            // An end date one day before start makes each of the three classes refuse with the
            // same message.
            Assert.Equal("End date is before start date.", Refusal(() => Sips.SaveMaster(Set(Sip(start, 'M', 3, 10), "EndDate", start.AddDays(-1)))));
            Assert.Equal("End date is before start date.", Refusal(() => Stps.SaveMaster(Set(Plan(Stps, start, 3, 1), "EndDate", start.AddDays(-1)))));
            Assert.Equal("End date is before start date.", Refusal(() => Swps.SaveMaster(Set(Plan(Swps, start, 3, 1), "EndDate", start.AddDays(-1)))));

            // After the refusals, no plan, schedule or transaction rows may exist.
            foreach (string table in new[] { "SIP", "SIPDetail", "STP", "SWP", "Transaction" })
                Assert.Empty(server.Rows(table));
            Assert.Equal(0, server.OpenConnections);
        }

        [Fact]
        public void APlanSaveThatFailsAfterItsRowIsStoredLeavesTheRowNew()
        {
            DateTime start = ThisMonth.AddMonths(-3).AddDays(9);
            // A null count makes each save throw FormatException, although the test name shows the
            // failure comes after the plan row is stored.
            DataRow sip = Set(Sip(start, 'M', 3, 10), "NoOfInst", null);
            DataRow stp = Set(Plan(Stps, start, 3, 1), "NoOfTran", null);
            DataRow swp = Set(Plan(Swps, start, 3, 1), "NoOfInst", null);

            Assert.Throws<FormatException>(() => Sips.SaveMaster(sip));
            Assert.Throws<FormatException>(() => Stps.SaveMaster(stp));
            Assert.Throws<FormatException>(() => Swps.SaveMaster(swp));

            // The ID columns are still null, so the failed save leaves no new ID on the caller's
            // row.
            Assert.Equal(new[] { DBNull.Value, DBNull.Value, DBNull.Value }, new[] { sip["SIPID"], stp["STPID"], swp["SWPID"] });
            Assert.Empty(server.Rows("SIP"));
            Assert.Equal(0, server.OpenConnections);
        }

        [Fact]
        public void ValidateAsksWhetherToContinueForADuplicatePlan()
        {
            DateTime start = ThisMonth.AddMonths(2).AddDays(9);
            Sips.SaveMaster(Sip(start, 'M', 3, 10));
            Stps.SaveMaster(Plan(Stps, start, 3, 1));
            Swps.SaveMaster(Plan(Swps, start, 3, 1));

            Assert.False(Sips.ValidateMaster(Sips.GetMasterRow(1)));
            // The same SIP with SIP day 11 is not a duplicate, while the one with day 10 gets the
            // continue prompt.
            Assert.False(Sips.ValidateMaster(Sip(start, 'M', 3, 11)));
            Assert.Equal("Systematic Investment Plan details already exists.\n\nDo you want to continue?", Refusal(() => Sips.ValidateMaster(Sip(start, 'M', 3, 10))));
            Assert.False(Stps.ValidateMaster(Stps.GetMasterRow(1)));
            Assert.Equal("Systematic Transfer Plan details already exists.\n\nDo you want to continue?", Refusal(() => Stps.ValidateMaster(Plan(Stps, start, 3, 1))));
            // A different withdrawal amount is not a duplicate SWP.
            Assert.False(Swps.ValidateMaster(Set(Plan(Swps, start, 3, 1), "WithAmou", 600m)));
            Assert.Equal("Systematic Withdrawal Plan details already exists.\n\nDo you want to continue?", Refusal(() => Swps.ValidateMaster(Plan(Swps, start, 3, 1))));
        }

        [Fact]
        public void StpListsReadsDeletesAndLooksUpFourTables()
        {
            server.Add("Fund", "FundID", 1, "FundName", "Alpha Equity", "AMCID", 5);
            DateTime start = ThisMonth.AddMonths(2).AddDays(9);
            Stps.SaveMaster(Plan(Stps, start, 3, 1));
            Stps.SaveMaster(Set(Plan(Stps, start, 3, 1), "WithAmou", 300m));

            // Ordering by WithAmou puts the 300 plan (ID 2) before the 500 plan (ID 1).
            Assert.Equal(new object[] { 2, 1 }, Column(Stps.GetMasterKeyData("WithAmou"), "STPID"));
            Assert.Equal(start, Convert.ToDateTime(Stps.GetMasterRow(1)["NextSTPDate"]));
            Assert.True(Stps.DeleteMaster(1));
            Assert.Single(Stps.GetMasterKeyData("").Rows);

            DataSet data = Stps.GetLookUpViewData(Lookup(5, true, DBNull.Value));
            // The STP lookup returns four named tables in exactly this order.
            Assert.Equal(new[] { "FolioData", "FundData", "TransferredFundData", "SweepFundData" }, data.Tables.Cast<DataTable>().Select(table => table.TableName));
            Assert.Equal("Alpha Equity", data.Tables["TransferredFundData"].Rows[0]["FundName"]);
        }

        [Theory]
        [InlineData(1, 500.0, null)]
        [InlineData(2, null, 12.5)]
        public void ABackDatedStpSwitchesOutAndInOnEachPastDueDate(int basis, double? amount, double? units)
        {
            // The 10th two months ago, so two or three due dates are past depending on today's
            // day.
            DateTime start = ThisMonth.AddMonths(-2).AddDays(9);

            Assert.True(Stps.SaveMaster(Plan(Stps, start, 12, basis)));

            (DateTime[] past, DateTime next) = Due(start);
            // Each past date yields a SwitchOut from fund 1 followed by a SwitchIn to fund 2, in
            // date order.
            Assert.Equal(past.SelectMany(date => new[] { (date, "SwitchOut", 1), (date, "SwitchIn", 2) }),
                server.Rows("Transaction").Select(row => (Convert.ToDateTime(row["TranDate"]), (string)row["TranType"], Convert.ToInt32(row["FundID"]))));
            // Basis 1 stores the 500 amount with null units, and basis 2 stores the 12.5 units
            // with a null amount.
            Assert.All(server.Rows("Transaction"), row => Assert.Equal(new object[] { amount.HasValue ? (object)(decimal)amount : DBNull.Value, units.HasValue ? (object)(decimal)units : DBNull.Value }, new[] { row["Amount"], row["Units"] }));
            Assert.Equal(next, Convert.ToDateTime(Stps.GetMasterRow(1)["NextSTPDate"]));
        }

        [Fact]
        public void AnEndedPlanSavedWithPlanSaveOtherThanZeroHasNoNextDate()
        {
            DateTime start = ThisMonth.AddMonths(-6).AddDays(9);

            // The plan started six months ago and ended two months after that, saved with PlanSave
            // "1".
            Stps.SaveMaster(Set(Plan(Stps, start, 3, 1, "1"), "EndDate", start.AddMonths(2)));
            Swps.SaveMaster(Set(Plan(Swps, start, 3, 1, "1"), "EndDate", start.AddMonths(2)));

            // The 1900-01-01 next date marks a plan with no further due date, and no transactions
            // are made.
            Assert.Equal(new DateTime(1900, 1, 1), Convert.ToDateTime(Stps.GetMasterRow(1)["NextSTPDate"]));
            Assert.Equal(new DateTime(1900, 1, 1), Convert.ToDateTime(Swps.GetMasterRow(1)["NextSWPDate"]));
            Assert.Empty(server.Rows("Transaction"));
        }

        [Fact]
        public void SwpListsReadsDeletesAndStoresAFuturePlansNextDate()
        {
            DateTime start = ThisMonth.AddMonths(2).AddDays(9);
            Swps.SaveMaster(Plan(Swps, start, 3, 1));
            Swps.SaveMaster(Set(Plan(Swps, start, 3, 1), "WithAmou", 300m));

            Assert.Equal(new object[] { 2, 1 }, Column(Swps.GetMasterKeyData("WithAmou"), "SWPID"));
            Assert.Equal(start, Convert.ToDateTime(Swps.GetMasterRow(1)["NextSWPDate"]));
            Assert.True(Swps.DeleteMaster(1));
            Assert.Single(Swps.GetMasterKeyData("").Rows);
            // The SWP lookup's second table is FundData.
            Assert.Equal("FundData", Swps.GetLookUpViewData(Lookup(5, DBNull.Value)).Tables[1].TableName);
        }

        [Theory]
        [InlineData(1, 500.0, null)]
        [InlineData(2, null, 12.5)]
        public void ABackDatedSwpRedeemsOnEachPastDueDateAndReportsAPartialSaveForAFundHoliday(int basis, double? amount, double? units)
        {
            DateTime start = ThisMonth.AddMonths(-2).AddDays(9);
            // The holiday on the start date drops only the first redemption.
            server.Add("FundHoliday", "FundID", 1, "HoliDate", start);
            DataRow swp = Plan(Swps, start, 12, basis);

            Assert.True(Swps.SaveMaster(swp));

            (DateTime[] past, DateTime next) = Due(start);
            // The redemptions are the past due dates without the first, in date order.
            Assert.Equal(past.Skip(1), Column("Transaction", "TranDate"));
            Assert.All(server.Rows("Transaction"), row => Assert.Equal(new object[] { "Redemption", amount.HasValue ? (object)(decimal)amount : DBNull.Value, units.HasValue ? (object)(decimal)units : DBNull.Value }, new[] { row["TranType"], row["Amount"], row["Units"] }));
            Assert.Equal(true, swp["IsPartiallySave"]);
            Assert.Equal(next, Convert.ToDateTime(Swps.GetMasterRow(1)["NextSWPDate"]));
        }
    }
}
