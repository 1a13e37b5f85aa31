using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared;
using Xunit;

namespace BackEnd.Tests
{
    public class FundMasterTests : StandInTest
    {
        private void SeedFunds()
        {
            // AMC 5 owns funds 1 and 2 and AMC 6 owns fund 3, while fund class 1 is used by funds
            // 1 and 3; the lookups and the class-delete refusal below rest on these rows.
            server.Add("Fund", "FundID", 1, "FundName", "Alpha Equity", "AMCID", 5, "FundClasID", 1);
            server.Add("Fund", "FundID", 2, "FundName", "Alpha Debt", "AMCID", 5, "FundClasID", 2);
            server.Add("Fund", "FundID", 3, "FundName", "Beta Equity", "AMCID", 6, "FundClasID", 1);
        }

        private static DataRow Brokerage(IDEMasterDAL rules, string title, int fundID, object receiverID) =>
            Set(rules.GetMasterRow(0), "Title", title, "BrokType", 1, "FundID", fundID, "OffeType", 2, "OffeReceID", receiverID, "UserId", 1);

        [Fact]
        public void BrokerageSavesListsReadsDeletesAndLooksUpTheFundsOfAnAMC()
        {
            SeedFunds();
            IDEMasterDALExtended rules = new BrokerageMaster(Lib);
            Assert.True(rules.SaveMaster(Brokerage(rules, "Trail O'Brien", 1, null)));
            Assert.True(rules.SaveMaster(Brokerage(rules, "Upfront", 2, 4)));

            Assert.Equal(DBNull.Value, rules.GetMasterRow(1)["OffeReceID"]);
            // Title order puts "Trail O'Brien" before "Upfront", the reverse of nothing here but a
            // check that the column, not the key, drives the order.
            Assert.Equal(new object[] { "Trail O'Brien", "Upfront" }, Column(rules.GetMasterKeyData("Title"), "Title"));
            Assert.True(rules.DeleteMaster(1));
            Assert.Equal(new object[] { 2 }, Column(rules.GetMasterKeyData(""), "BrokCommID"));

            // For AMC 5 only funds 1 and 2 come back, in the order they were seeded, in a table
            // named Fund.
            DataSet lookup = rules.GetLookUpViewData(Lookup(5, DBNull.Value));
            Assert.Equal("Fund", lookup.Tables[0].TableName);
            Assert.Equal(new object[] { "Alpha Equity", "Alpha Debt" }, Column(lookup.Tables[0], "FundName"));
        }

        [Fact]
        public void BrokerageValidateTellsATitleClashACombinationClashAndBoth()
        {
            IDEMasterDAL rules = new BrokerageMaster(Lib);
            rules.SaveMaster(Brokerage(rules, "Trail", 1, 4));

            // A saved row checked against itself does not clash, so its own key must be left out
            // of the comparison.
            Assert.False(rules.ValidateMaster(rules.GetMasterRow(1)));
            Assert.False(rules.ValidateMaster(Brokerage(rules, "Other", 1, 9)));
            // Same title on another fund and receiver clashes on the title alone.
            Assert.Equal("Brokerage Title already exists.", Refusal(() => rules.ValidateMaster(Brokerage(rules, "Trail", 2, 4))));
            // A new title with fund 1 and receiver 4 repeats the saved row's combination.
            Assert.Equal("Combination already exists.", Refusal(() => rules.ValidateMaster(Brokerage(rules, "Other", 1, 4))));
            // When both clash, the exception carries a single error, on Title, so the title clash
            // is the one reported.
            var both = Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => rules.ValidateMaster(Brokerage(rules, "Trail", 1, 4)));
            Assert.Equal("Title", Assert.Single(both.Errors).Field);
        }

        private static DataRow Distributor(IDEMasterDAL distributors, string code, string amcIDs)
        {
            DataRow row = distributors.GetMasterRow(0);
            // AMCIDs is a ~-separated list of the AMC keys the distributor is empanelled with.
            return Set(row, "DistName", "Distributor " + code, "DistCode", code, "ARN", "ARN-" + code, "ValiUpto", new DateTime(2027, 3, 31), "ModiBy", 1,
                "EUIN", "E1", "ShortName", code, "Initials", "DI", "CCNo", "1", "ISACTIVE", true, "DPID", "", "ClieID", "", "GSTRegNumb", "", "PAN", "", "AMCIDs", amcIDs);
        }

        [Fact]
        public void DistributorSavesWithItsAMCsListsReadsAndDeletes()
        {
            IDEMasterDALNew distributors = new DistributorMaster(Lib);
            // D2 is saved first and gets key 1; D1 gets key 2 with no AMCs.
            Assert.True(distributors.SaveMaster(Distributor(distributors, "D2", "3~7")));
            Assert.True(distributors.SaveMaster(Distributor(distributors, "D1", "")));

            DataRow read = distributors.GetMasterRow(1);
            // The read row joins the distributor's AMC keys back into the ~ form.
            Assert.Equal("3~7", read["AMCIDs"]);
            // Empty pieces between and after the ~ signs are skipped, and the new list replaces
            // the old one, so 3 goes and 7 and 9 remain for distributor 1.
            read["AMCIDs"] = "7~~9~";
            Assert.True(distributors.SaveMaster(read));
            Assert.Equal(new[] { "7", "9" }, server.Rows("EmpanelledAMC").Where(r => Convert.ToInt32(r["DistID"]) == 1).Select(r => Convert.ToString(r["AMCID"])).OrderBy(id => id));

            // By DistCode, D1 (key 2) lists before D2 (key 1).
            Assert.Equal(new object[] { "D1", "D2" }, Column(distributors.GetMasterKeyData("DistCode"), "DistCode"));
            Assert.True(distributors.DeleteMaster(1));
            Assert.Equal(new object[] { 2 }, Column(distributors.GetMasterKeyData(""), "DistID"));
            // Deleting the distributor also removes its empanelment rows.
            Assert.DoesNotContain(server.Rows("EmpanelledAMC"), r => Convert.ToInt32(r["DistID"]) == 1);
        }

        [Fact]
        public void DistributorSaveIsRefusedForACodeInUseAndDeleteWhileItHasTransactions()
        {
            IDEMasterDAL distributors = new DistributorMaster(Lib);
            distributors.SaveMaster(Distributor(distributors, "D1", "3"));

            // A second distributor with code D1 is refused at save time, not only at validation.
            Assert.Equal("Distributor Code already exists.", Refusal(() => distributors.SaveMaster(Distributor(distributors, "D1", "9"))));
            Assert.Single(distributors.GetMasterKeyData("").Rows);
            // The refused save left no trace: one distributor, and only its AMC 3, not the 9 of
            // the refused row.
            Assert.Equal("3", Convert.ToString(Assert.Single(server.Rows("EmpanelledAMC"))["AMCID"]));

            // One transaction row naming distributor 1 is enough to block its delete.
            server.Add("Transaction", "TranID", 1, "DistID", 1);
            Assert.Equal("Distributor has transactions. It cannot be deleted.", Refusal(() => distributors.DeleteMaster(1)));
            Assert.Equal("D1", distributors.GetMasterRow(1)["DistCode"]);
            // Both refusals still closed the connections they opened.
            Assert.Equal(0, server.OpenConnections);
        }

        private static DataRow Dividend(IDEMasterDAL dividends, int fundID, DateTime recoDate) =>
            Set(dividends.GetMasterRow(0), "FundID", fundID, "RecoDate", recoDate, "DiviRate", 1.5m, "CorpDiviRate", 1.2m, "DiviAmou", 100m, "CorpDiviAmou", 80m, "ModiBy", 1);

        [Fact]
        public void DividendSavesListsReadsDeletesAndAllowsOnePerFundAndDate()
        {
            IDEMasterDAL dividends = new DividendMaster(Lib);
            Assert.True(dividends.SaveMaster(Dividend(dividends, 1, new DateTime(2024, 6, 1))));
            Assert.True(dividends.SaveMaster(Dividend(dividends, 1, new DateTime(2024, 3, 1))));
            dividends.SaveMaster(Set(dividends.GetMasterRow(2), "DiviRate", 2m));

            // By RecoDate, key 2 (March) lists before key 1 (June).
            Assert.Equal(new object[] { 2, 1 }, Column(dividends.GetMasterKeyData("RecoDate"), "DiviID"));
            Assert.Equal(2m, Convert.ToDecimal(dividends.GetMasterRow(2)["DiviRate"]));

            // Another fund on an existing date does not clash; the same fund on that date is
            // refused.
            Assert.False(dividends.ValidateMaster(Dividend(dividends, 2, new DateTime(2024, 6, 1))));
            Assert.Equal("Record already exists for this date.", Refusal(() => dividends.ValidateMaster(Dividend(dividends, 1, new DateTime(2024, 6, 1)))));

            Assert.True(dividends.DeleteMaster(1));
            Assert.Equal(new object[] { 2 }, Column(dividends.GetMasterKeyData(""), "DiviID"));
        }

        [Fact]
        public void FolioAlertSavesListsReadsDeletesAndLooksUpTheFoliosAndFundsOfAnAMC()
        {
            SeedFunds();
            server.Add("Folio", "FoliID", 10, "FoliNo", "F-10", "AMCID", 5);
            // Folio 11 belongs to AMC 6, so the AMC 5 lookup below must not return it.
            server.Add("Folio", "FoliID", 11, "FoliNo", "F-11", "AMCID", 6);
            IDEMasterDALNew alerts = new FolioAlertMaster(Lib);
            foreach (decimal stopLoss in new[] { 20m, 10m })
                Assert.True(alerts.SaveMaster(Set(alerts.GetMasterRow(0), "FundID", 1, "FoliID", 10, "StopLossAt", stopLoss, "BookProfAt", 50m, "CommByEmai", true, "CommBySMS", false, "CommByPhon", false)));

            // Only BookProfAt changes here; the rest of alert 1 is read back and saved as it was.
            alerts.SaveMaster(Set(alerts.GetMasterRow(1), "BookProfAt", 60m));
            Assert.Equal(new object[] { 2, 1 }, Column(alerts.GetMasterKeyData("StopLossAt"), "FoliAlerID"));
            Assert.Equal(60m, alerts.GetMasterRow(1)["BookProfAt"]);
            Assert.True(alerts.DeleteMaster(1));
            Assert.Equal(new object[] { 2 }, Column(alerts.GetMasterKeyData(""), "FoliAlerID"));
            Assert.Equal(0, server.OpenConnections);

            // The lookup returns two named tables: folios of AMC 5 (only F-10) and the funds of
            // AMC 5 (1 and 2).
            DataSet lookup = alerts.GetLookUpViewData(Lookup(5, "E", DBNull.Value));
            Assert.Equal(new object[] { "F-10" }, Column(lookup.Tables["FolioData"], "FoliNo"));
            Assert.Equal(new object[] { 1, 2 }, Column(lookup.Tables["FundData"], "FundID"));
        }

        [Fact]
        public void FundClassSavesADescriptionWithAQuoteListsReadsAndDeletes()
        {
            IDEMasterDAL classes = new FundClassMaster(Lib);
            Assert.True(classes.SaveMaster(Set(classes.GetMasterRow(0), "FundClasDesc", "Investors' Equity", "FundCateID", 1)));
            Assert.True(classes.SaveMaster(Set(classes.GetMasterRow(0), "FundClasDesc", "Debt", "FundCateID", 2)));
            // Renames class 2 in place, so the list below has two entries: Gilt then Investors'
            // Equity.
            classes.SaveMaster(Set(classes.GetMasterRow(2), "FundClasDesc", "Gilt"));

            Assert.Equal("Investors' Equity", classes.GetMasterRow(1)["FundClasDesc"]);
            Assert.Equal(new object[] { "Gilt", "Investors' Equity" }, Column(classes.GetMasterKeyData("FundClasDesc"), "FundClasDesc"));
            // Class 2 can be deleted because no fund is seeded in this test.
            Assert.True(classes.DeleteMaster(2));
            Assert.Equal(new object[] { 1 }, Column(classes.GetMasterKeyData(""), "FundClasID"));
        }

        [Fact]
        public void FundClassDeleteIsRefusedWhileFundsAreOfTheClassAndValidateRefusesADescriptionTheCategoryHas()
        {
            SeedFunds();
            IDEMasterDAL classes = new FundClassMaster(Lib);
            classes.SaveMaster(Set(classes.GetMasterRow(0), "FundClasDesc", "Investors' Equity", "FundCateID", 1));

            // Funds 1 and 3 use class 1, so the delete is refused with this two-line message.
            Assert.Equal("Fund Class already exists.\nYou cannot delete it.", Refusal(() => classes.DeleteMaster(1)));
            Assert.False(classes.ValidateMaster(classes.GetMasterRow(1)));
            // The same description under another category is allowed; only the same description
            // within the same category is refused.
            Assert.False(classes.ValidateMaster(Set(classes.GetMasterRow(0), "FundClasDesc", "Investors' Equity", "FundCateID", 2)));
            Assert.Equal("Fund Class Type already exists.", Refusal(() => classes.ValidateMaster(Set(classes.GetMasterRow(0), "FundClasDesc", "Investors' Equity", "FundCateID", 1))));
        }

        [Fact]
        public void SubBrokerCategoryRulesSaveReadListAndKeepCategories()
        {
            IDEMasterDAL rules = new SubBrokCateRuleMaster(Lib);
            // The string carries a category name, an action and a key separated by ~; this one
            // saves category Gold and returns a row holding its new CateID, which the GetCategory
            // call reads back.
            DataRow category = rules.GetMasterRow("Gold~SaveCategory~0");
            int cateID = Convert.ToInt32(category["CateID"]);
            Assert.Equal("Gold", rules.GetMasterRow("~GetCategory~" + cateID)["CateName"]);

            // A blank row with the listing's columns, filled with AUM figures as text.
            DataRow rule = Set(rules.GetMasterKeyData("").NewRow(), "CateID", cateID, "WEFDate", new DateTime(2024, 4, 1), "EquiAUM", "100", "HybrAUM", "50", "DebtAUM", "25", "LiquAUM", "10", "TotaAUM", "185");
            Assert.True(rules.SaveMaster(rule));
            rule["TotaAUM"] = "200";
            Assert.True(rules.SaveMaster(rule));
            // Same row with an earlier WEF date adds the second rule.
            Assert.True(rules.SaveMaster(Set(rule, "WEFDate", new DateTime(2023, 4, 1), "TotaAUM", "150")));

            // A rule is read by its WEF date given as yyyy-MM-dd text.
            Assert.Equal("200", rules.GetMasterRow("2024-04-01")["TotaAUM"]);
            // By WEFDate the 2023 rule (150) lists before the 2024 one (200).
            Assert.Equal(new object[] { "150", "200" }, Column(rules.GetMasterKeyData("WEFDate"), "TotaAUM"));
            // With no process rows, the last process date reads as NULL.
            Assert.Equal(DBNull.Value, rules.GetMasterRow("x~PrevDate")["PrevProcDate"]);
        }

        [Fact]
        public void SubBrokerRuleDeleteAnswersFalseOnOrBeforeTheLastProcessDate()
        {
            IDEMasterDAL rules = new SubBrokCateRuleMaster(Lib);
            foreach (DateTime wef in new[] { new DateTime(2024, 3, 31), new DateTime(2024, 4, 1) })
                rules.SaveMaster(Set(rules.GetMasterKeyData("").NewRow(), "CateID", 1, "WEFDate", wef, "EquiAUM", "1", "HybrAUM", "1", "DebtAUM", "1", "LiquAUM", "1", "TotaAUM", "4"));
            // The last process run is dated 31 Mar 2024, the WEF date of rule 1.
            server.Add("SubBrokProcess", "ProcDate", new DateTime(2024, 3, 31));

            Assert.Equal(new DateTime(2024, 3, 31), rules.GetMasterRow("x~PrevDate")["PrevProcDate"]);
            // Rule 1 takes effect on the last process date, so its delete answers false; rule 2,
            // dated a day later, is deleted.
            Assert.False(rules.DeleteMaster(1));
            Assert.True(rules.DeleteMaster(2));
            Assert.Equal(new object[] { 1 }, Column(rules.GetMasterKeyData(""), "RuleID"));
        }

        private static DataRow Statement(IDEMasterDAL statements, DateTime from, DateTime to) =>
            Set(statements.GetMasterRow(0), "DistID", 4, "BrokFrom", 1, "BrokFromID", 2, "StatDate", to, "PeriFrom", from, "PeriTo", to, "ModiBy", 1);

        [Fact]
        public void UpfrontStatementSavesListsReadsWithThePeriodColumnsAndDeletes()
        {
            IDEMasterDALNew statements = new UpfrontReconcillationStatementMaster(Lib);
            Assert.True(statements.SaveMaster(Statement(statements, new DateTime(2024, 4, 1), new DateTime(2024, 4, 30))));
            Assert.True(statements.SaveMaster(Statement(statements, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31))));

            DataRow read = statements.GetMasterRow(1);
            // The read row has extra period columns, such as FirstPeriFrom and SecondPeriTo, typed
            // DateTime and empty for this statement.
            Assert.Equal(DBNull.Value, read["FirstPeriFrom"]);
            Assert.Equal(typeof(DateTime), read.Table.Columns["SecondPeriTo"].DataType);
            // The read row, extra columns and all, saves back without error.
            Assert.True(statements.SaveMaster(Set(read, "ModiBy", 2)));

            Assert.Equal(new object[] { 2, 1 }, Column(statements.GetMasterKeyData("PeriFrom"), "StatID"));
            Assert.True(statements.DeleteMaster(2));
            Assert.Equal(new object[] { 1 }, Column(statements.GetMasterKeyData(""), "StatID"));
        }

        [Fact]
        public void UpfrontStatementForAnOverlappingPeriodIsRefusedAndRolledBack()
        {
            IDEMasterDAL statements = new UpfrontReconcillationStatementMaster(Lib);
            statements.SaveMaster(Statement(statements, new DateTime(2024, 4, 1), new DateTime(2024, 4, 30)));

            // 15 Apr to 15 May overlaps the saved 1 to 30 Apr, so the save is refused.
            Assert.Equal("Statement already exists for this period.", Refusal(() => statements.SaveMaster(Statement(statements, new DateTime(2024, 4, 15), new DateTime(2024, 5, 15)))));
            // Still one statement: the refused save added no row.
            Assert.Single(statements.GetMasterKeyData("").Rows);
        }
    }
}
