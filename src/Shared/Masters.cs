namespace Bralerio.Shared.VMGold.MF
{
    /// <summary>
    /// The mutual-fund masters, the kinds DEMasterValidate checks.
    /// </summary>
    public enum MFDEMasters
    {
        SIPEntry = 1,
        SWPEntry,
        STPEntry,
        FundClassType,
        Dividend,
        Bonus,
        BrokerageEntry,
        SubBrokCateRule
    }

    /// <summary>
    /// How far a plan's back-dated transactions were saved.
    /// </summary>
    public enum SaveTransactionStatus
    {
        Pending,
        FullySaved,
        PartiallySaved
    }
}

namespace Bralerio.Shared.VMGold
{
    /// <summary>
    /// The insurance masters, the kinds MasterValidateMI checks.
    /// </summary>
    public enum MIDEMaster
    {
        Agency = 1,
        CommissionBill,
        RiderMaster,
        UlipFund
    }
}

namespace Bralerio.Shared.VMGold.Common
{
    /// <summary>
    /// The plan types of the auto-transaction pending log.
    /// </summary>
    public enum MFScheduleJobs
    {
        oSIP = 1
    }
}
