/*
 * Tests the master-data classes for agencies, commission bills, riders and ULIP funds through
 * their IDEMasterDAL interface, using the inherited server and Lib. Each test builds rows from
 * GetMasterRow(0) with the inherited Set helper and saves them. It then checks the sorted listing
 * from GetMasterKeyData, reads rows back with GetMasterRow(id) and removes them with DeleteMaster.
 * Refusals are compared as message text returned by the inherited Refusal helper. A ValidateMaster
 * result of false is what a row without a clash gets, and rows added straight to server as
 * policies or receipts make a delete refuse.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace BackEnd.Tests
{
    public class InsuranceMasterTests : StandInTest
    {
        /// <summary>
        /// Fills a blank agency row with every field the save needs and asserts that validation
        /// finds no clash before it saves. It returns the same row so callers can read what was
        /// stored. The tests show IDs following save order, so the first call in a test gets AgenID
        /// 1.
        /// </summary>
        private DataRow SaveAgency(IDEMasterDAL agencies, int insurerID, string code, string name)
        {
            DataRow agency = Set(agencies.GetMasterRow(0), "InsuID", insurerID, "AgenInit", "AG", "AgenCode", code, "AgenType", (short)1,
                "AgenName", name, "AgenShorName", name, "LiceReneDate", new DateTime(2025, 6, 30), "ModiBy", (short)1);
            Assert.False(agencies.ValidateMaster(agency));
            Assert.True(agencies.SaveMaster(agency));
            return agency;
        }

        [Fact]
        public void AgencySavesNewAndChangedListsReadsAndDeletes()
        {
            IDEMasterDALExtended agencies = new AgencyMasterMI(Lib);
            SaveAgency(agencies, 1, "A-20", "Zenith Agency");
            SaveAgency(agencies, 1, "A-10", "Apex Agency");

            // ID 1 is the first agency saved, A-20 Zenith, so renaming it must update that row in
            // place and not add a third one.
            DataRow changed = agencies.GetMasterRow(1);
            changed["AgenName"] = "Zenith Agencies";
            Assert.True(agencies.SaveMaster(changed));

            // A listing keyed on AgenCode sorts by code, so A-10 comes first although it was saved
            // second.
            Assert.Equal(new object[] { "A-10", "A-20" }, Column(agencies.GetMasterKeyData("AgenCode"), "AgenCode"));
            Assert.Equal("Zenith Agencies", agencies.GetMasterRow(1)["AgenName"]);
            // Deleting ID 2 (Apex, A-10) must leave only AgenID 1 in the listing taken with an
            // empty key.
            Assert.True(agencies.DeleteMaster(2));
            Assert.Equal(new object[] { 1 }, Column(agencies.GetMasterKeyData(""), "AgenID"));
        }

        [Fact]
        public void AgencyDeleteIsRefusedWhileAPolicyHoldsTheAgency()
        {
            IDEMasterDAL agencies = new AgencyMasterMI(Lib);
            SaveAgency(agencies, 1, "A-10", "Apex Agency");
            // One UXpolicy row pointing at AgenID 1 is enough to make the delete refuse. The check
            // after the refusal shows the agency is still listed.
            server.Add("UXpolicy", "PoliKey", 500, "AgenID", 1);

            Assert.Equal("Agency has Policies.\n Delete Policies related to this Agency first.", Refusal(() => agencies.DeleteMaster(1)));
            Assert.Single(agencies.GetMasterKeyData("").Rows);
        }

        [Fact]
        public void AgencyValidateRefusesACodeTheInsurerHasAndPassesTheAgencyItself()
        {
            IDEMasterDAL agencies = new AgencyMasterMI(Lib);
            SaveAgency(agencies, 1, "A-10", "Apex Agency");
            // The same code under insurer 2 must pass, because the code check is scoped per
            // insurer. SaveAgency asserts that before saving.
            SaveAgency(agencies, 2, "A-10", "Other insurer's agency");

            // Revalidating the stored row must not report a clash with itself.
            Assert.False(agencies.ValidateMaster(agencies.GetMasterRow(1)));
            // A new row (GetMasterRow(0)) with insurer 1 and code A-10 is the real duplicate.
            DataRow clash = Set(agencies.GetMasterRow(0), "InsuID", 1, "AgenCode", "A-10");
            Assert.Equal("Agency Code already exists.", Refusal(() => agencies.ValidateMaster(clash)));
        }

        /// <summary>
        /// Sets all eight commission and deduction columns to 0m, then fills the code, an April
        /// 2024 pay period, agency 1 and the net amount. The row comes back unsaved, so each test
        /// decides when to save it.
        /// </summary>
        private DataRow NewBill(IDEMasterDAL bills, string code, decimal net)
        {
            DataRow bill = bills.GetMasterRow(0);
            foreach (string column in new[] { "FirsYearComm", "ReneComm", "BonuComm", "TopUpComm", "Recoveries", "ServTax", "TDS", "OtheDedu" })
                bill[column] = 0m;
            return Set(bill, "BillCode", code, "BillDate", new DateTime(2024, 4, 30), "PaymPeriStarDate", new DateTime(2024, 4, 1), "PaymPeriEndDate", new DateTime(2024, 4, 30),
                "AgenID", 1, "NettAmou", net, "ModeofPaym", "C", "CheqNumb", "001122", "BankBran", "Main", "Remarks", "April", "ModiBy", (short)1);
        }

        [Fact]
        public void CommissionBillSavesListsReadsAndDeletes()
        {
            IDEMasterDAL bills = new CommissionBillMasterMI(Lib);
            Assert.True(bills.SaveMaster(NewBill(bills, "B-2", 900m)));
            Assert.True(bills.SaveMaster(NewBill(bills, "B-1", 400m)));

            // Bill ID 2 is B-1, saved second. Raising its net from 400 to 450 keeps it below B-2's
            // 900, so the NettAmou listing reads 450, 900.
            DataRow changed = bills.GetMasterRow(2);
            changed["NettAmou"] = 450m;
            bills.SaveMaster(changed);

            Assert.Equal(new object[] { 450m, 900m }, Column(bills.GetMasterKeyData("NettAmou"), "NettAmou"));
            // Deleting ID 1, which is B-2, must leave only B-1.
            Assert.True(bills.DeleteMaster(1));
            Assert.Equal(new object[] { "B-1" }, Column(bills.GetMasterKeyData(""), "BillCode"));
        }

        [Fact]
        public void CommissionBillDeleteIsRefusedWhileAReceiptNamesTheBill()
        {
            IDEMasterDAL bills = new CommissionBillMasterMI(Lib);
            bills.SaveMaster(NewBill(bills, "B-1", 400m));
            // A UXCommReceived row naming CommBillID 1 blocks the delete, and the bill must still
            // read back afterwards.
            server.Add("UXCommReceived", "CommRecdID", 1, "CommBillID", 1);

            Assert.Equal("You cannot delete this Commission Bill record, \nReceipt exists for this record", Refusal(() => bills.DeleteMaster(1)));
            Assert.Equal("B-1", bills.GetMasterRow(1)["BillCode"]);
        }

        [Fact]
        public void CommissionBillValidateRefusesABillCodeInUse()
        {
            IDEMasterDAL bills = new CommissionBillMasterMI(Lib);
            bills.SaveMaster(NewBill(bills, "B-1", 400m));

            Assert.False(bills.ValidateMaster(bills.GetMasterRow(1)));
            // The lower-case b-1 still clashes with the stored B-1, so the code comparison ignores
            // case.
            Assert.Equal("Bill Code already exists.", Refusal(() => bills.ValidateMaster(NewBill(bills, "b-1", 10m))));
        }

        [Fact]
        public void RiderSavesListsReadsDeletesAndValidatesItsNamePerInsurer()
        {
            IDEMasterDAL riders = new RiderMasterMI(Lib);
            // Waiver is saved first and gets RideID 1, Accident gets 2. The short name is the
            // first three letters of each name.
            foreach (string name in new[] { "Waiver", "Accident" })
                Assert.True(riders.SaveMaster(Set(riders.GetMasterRow(0), "InsuID", 1, "RideName", name, "RideShorName", name.Substring(0, 3), "RideDeta", name + " cover", "ModiBy", 1, "RideID", 0)));

            DataRow changed = Set(riders.GetMasterRow(1), "RideDeta", "Premium waiver");
            riders.SaveMaster(changed);
            // Ordering by RideName puts Accident before Waiver, whatever the save order.
            Assert.Equal(new object[] { "Accident", "Waiver" }, Column(riders.GetMasterKeyData("RideName"), "RideName"));
            Assert.Equal("Premium waiver", riders.GetMasterRow(1)["RideDeta"]);

            Assert.False(riders.ValidateMaster(riders.GetMasterRow(1)));
            // Waiver under insurer 2 passes while Waiver under insurer 1 is refused, so the name
            // check is per insurer.
            Assert.False(riders.ValidateMaster(Set(riders.GetMasterRow(0), "InsuID", 2, "RideName", "Waiver")));
            Assert.Equal("Rider Name already exists.", Refusal(() => riders.ValidateMaster(Set(riders.GetMasterRow(0), "InsuID", 1, "RideName", "Waiver"))));

            // Deleting Waiver (ID 1) leaves only RideID 2.
            Assert.True(riders.DeleteMaster(1));
            Assert.Equal(new object[] { 2 }, Column(riders.GetMasterKeyData(""), "RideID"));
        }

        [Fact]
        public void UlipFundSavesListsReadsDeletesAndValidatesItsNamePerInsurer()
        {
            IDEMasterDAL funds = new ULIPFundMasterMI(Lib);
            foreach (string name in new[] { "Growth", "Balanced" })
                Assert.True(funds.SaveMaster(Set(funds.GetMasterRow(0), "InsuID", 1, "FundName", name, "FundShorName", name, "FundCate", "E", "InceDate", new DateTime(2020, 1, 1), "FundID", 0)));

            // Fund 2 is Balanced, and its category changes from E to H in place.
            funds.SaveMaster(Set(funds.GetMasterRow(2), "FundCate", "H"));
            Assert.Equal(new object[] { "Balanced", "Growth" }, Column(funds.GetMasterKeyData("FundName"), "FundName"));
            Assert.Equal("H", funds.GetMasterRow(2)["FundCate"]);

            Assert.False(funds.ValidateMaster(funds.GetMasterRow(2)));
            // GROWTH clashes with the stored Growth under the same insurer, so case is ignored.
            Assert.Equal("Fund Name already exists.", Refusal(() => funds.ValidateMaster(Set(funds.GetMasterRow(0), "InsuID", 1, "FundName", "GROWTH"))));

            // Deleting Balanced (ID 2) leaves only FundID 1.
            Assert.True(funds.DeleteMaster(2));
            Assert.Equal(new object[] { 1 }, Column(funds.GetMasterKeyData(""), "FundID"));
        }
    }
}
