using System.Data;
using Bralerio.Shared;

namespace Bralerio.AppServices.DataAccess.IDAL.VMGold
{
    /// <summary>
    /// What the business layer calls on every master: list, read, save, delete and validate.
    /// </summary>
    public interface IDEMasterDAL
    {
        bool ValidateMaster(DataRow masterRow);
        DataRow GetMasterRow(object primaryKey);
        bool DeleteMaster(object primaryKey);
        bool SaveMaster(DataRow masterRow);
        DataTable GetMasterKeyData(string sortColumn);
    }

    /// <summary>
    /// A master with lookup data for its entry screen.
    /// </summary>
    public interface IDEMasterDALExtended : IDEMasterDAL
    {
        DataSet GetLookUpViewData(DBParameters parameters);
    }

    /// <summary>
    /// A master with lookup data and filter parameters.
    /// </summary>
    public interface IDEMasterDALNew : IDEMasterDALExtended
    {
        DBParameters FilterParameters { get; set; }
    }
}
