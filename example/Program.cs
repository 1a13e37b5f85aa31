// Saves, lists, reads, validates and deletes bonuses through BonusMaster on the SQL Server
// stand-in, as a business layer would through IDEMasterDAL.
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using SqlServerStandIn;

class Program
{
    static void Main()
    {
        StandInServer server = new StandInServer();
        // The business side is typed as IDEMasterDAL only; BonusMaster gets a DataLib built on the
        // server's factory with the two strings as given.
        IDEMasterDAL bonuses = new BonusMaster(new DataLib(server.Factory, "", "App"));

        DataRow bonus = bonuses.GetMasterRow(0);
        // One DataRow object is filled and saved twice; ModiBy is set only here, so the second
        // SaveMaster call carries the same ModiBy.
        bonus["FundID"] = 7; bonus["BonuRatiFirsValu"] = 1; bonus["BonuRatiSecoValu"] = 2; bonus["RecoDate"] = new DateTime(2024, 3, 15); bonus["ModiBy"] = 1;
        bonuses.SaveMaster(bonus);
        bonus["FundID"] = 9; bonus["BonuRatiFirsValu"] = 1; bonus["BonuRatiSecoValu"] = 5; bonus["RecoDate"] = new DateTime(2024, 1, 10);
        bonuses.SaveMaster(bonus);

        Print("Bonuses by RecoDate:", bonuses.GetMasterKeyData("RecoDate"));
        DataRow read = bonuses.GetMasterRow(1);
        Console.WriteLine("Bonus 1: fund {0}, ratio {1}:{2}, {3:yyyy-MM-dd}", read["FundID"], read["BonuRatiFirsValu"], read["BonuRatiSecoValu"], read["RecoDate"]);

        // FundID and RecoDate are set back to the first save's values before ValidateMaster.
        bonus["FundID"] = 7; bonus["RecoDate"] = new DateTime(2024, 3, 15);
        // A refusal arrives as the business layer's Exception, whose Message joins its errors'
        // texts one per line; any other exception type is not caught and ends Main.
        try
        {
            bonuses.ValidateMaster(bonus);
        }
        catch (Bralerio.AppServices.Exception.Exception refusal)
        {
            Console.WriteLine("Validate refused a second bonus of fund 7 on 2024-03-15: " + refusal.Message);
        }

        bonuses.DeleteMaster(1);
        Print("Bonuses after deleting bonus 1:", bonuses.GetMasterKeyData(""));
    }

    static void Print(string title, DataTable table)
    {
        Console.WriteLine(title);
        // Columns are read by name, so the table must carry BonuID, FundID, both ratio values and
        // RecoDate.
        foreach (DataRow row in table.Rows)
            Console.WriteLine("  bonus {0}: fund {1}, ratio {2}:{3}, {4:yyyy-MM-dd}", row["BonuID"], row["FundID"], row["BonuRatiFirsValu"], row["BonuRatiSecoValu"], row["RecoDate"]);
    }
}
