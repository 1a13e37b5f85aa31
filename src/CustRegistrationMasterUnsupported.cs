/*
 * Explicitly implements ValidateMaster, DeleteMaster, SaveMaster and GetMasterKeyData of
 * IDEMasterDAL so that each throws NotSupportedException; being explicit, they are reachable only
 * through an IDEMasterDAL reference, not through a CustRegistrationMaster variable.
 */
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// The IDEMasterDAL members that CustRegistrationMaster does not serve.
    /// </summary>
    public partial class CustRegistrationMaster
    {
        #region IDEMasterDAL Members

        /// <summary>
        /// A business layer that calls these four through the interface gets the throw, not a false
        /// result.
        /// </summary>
        bool IDEMasterDAL.ValidateMaster(DataRow masterRow)
        {
            throw new NotSupportedException();
        }

        bool IDEMasterDAL.DeleteMaster(object primaryKey)
        {
            throw new NotSupportedException();
        }

        bool IDEMasterDAL.SaveMaster(DataRow masterRow)
        {
            throw new NotSupportedException();
        }

        DataTable IDEMasterDAL.GetMasterKeyData(string sortColumn)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
