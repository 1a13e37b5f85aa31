using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace BackEnd.Tests
{
    public class BonusMasterTests : StandInTest
    {
        private IDEMasterDAL Bonuses => new BonusMaster(Lib);

        /// <summary>
        /// Key 0 gives a blank row, and saving it inserts with the next key, so the first call in a
        /// test gets 1 and the second gets 2.
        /// </summary>
        private void SaveBonus(int fundID, DateTime recoDate, int second)
        {
            Assert.True(Bonuses.SaveMaster(Set(Bonuses.GetMasterRow(0), "FundID", fundID, "BonuRatiFirsValu", 1, "BonuRatiSecoValu", second, "RecoDate", recoDate, "ModiBy", 1)));
        }

        [Fact]
        public void SavesListsReadsAndDeletes()
        {
            SaveBonus(7, new DateTime(2024, 3, 15), 2);
            SaveBonus(9, new DateTime(2024, 1, 10), 5);

            // Ordered by RecoDate, bonus 2 (10 Jan) comes before bonus 1 (15 Mar).
            Assert.Equal(new object[] { 2, 1 }, Column(Bonuses.GetMasterKeyData("RecoDate"), "BonuID"));
            DataRow read = Bonuses.GetMasterRow(1);
            Assert.Equal(7, Convert.ToInt32(read["FundID"]));
            Assert.Equal(new DateTime(2024, 3, 15), Convert.ToDateTime(read["RecoDate"]));

            read["BonuRatiSecoValu"] = 3;
            Bonuses.SaveMaster(read);
            Assert.Equal(3, Convert.ToInt32(Bonuses.GetMasterRow(1)["BonuRatiSecoValu"]));

            Assert.True(Bonuses.DeleteMaster(1));
            Assert.Equal(new object[] { 2 }, Column(Bonuses.GetMasterKeyData(""), "BonuID"));
        }

        [Fact]
        public void ValidateRefusesASecondBonusOfTheFundOnThatDate()
        {
            SaveBonus(7, new DateTime(2024, 3, 15), 2);
            DataRow other = Set(Bonuses.GetMasterRow(0), "FundID", 7, "RecoDate", new DateTime(2024, 3, 16));

            // The same fund a day later does not clash, so validation answers false; on the same
            // date it is refused with the message.
            Assert.False(Bonuses.ValidateMaster(other));
            other["RecoDate"] = new DateTime(2024, 3, 15);
            Assert.Equal("Bonus Ratio already exists on this date.", Refusal(() => Bonuses.ValidateMaster(other)));
        }

        [Fact]
        public void AnUnknownIDReadsBackAsABlankRow()
        {
            SaveBonus(7, new DateTime(2024, 3, 15), 2);

            DataRow blank = Bonuses.GetMasterRow(42);

            Assert.Equal(DataRowState.Detached, blank.RowState);
            Assert.True(blank.Table.Columns.Contains("RecoDate"));
            Assert.All(blank.ItemArray, value => Assert.Equal(DBNull.Value, value));
        }
    }
}
