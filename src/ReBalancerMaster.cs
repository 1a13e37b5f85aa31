using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public partial class ReBalancerMaster : IDEMasterDAL
    {
        private DataLib dataLibrary = null;
        public ReBalancerMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// The interface's read method is used to log a rebalancing request: primaryKey carries the
        /// request DataTable, and the returned row is the procedure's first result row.
        /// </summary>
        DataRow IDEMasterDAL.GetMasterRow(object primaryKey)
        {
            ReBalancer mi = null;
            try
            {
                mi = new ReBalancer(dataLibrary);
                return mi.SaveMaster(primaryKey);
            }
            catch
            {
                throw;
            }
            finally
            {
                mi = null;
            }
        }

        /// <summary>
        /// The interface's save method stores the risk appetite from masterRow.
        /// </summary>
        bool IDEMasterDAL.SaveMaster(DataRow masterRow)
        {
            try
            {
                ReBalancer mi = new ReBalancer(dataLibrary);
                return mi.SaveRiskAppMaster(masterRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Nothing to do here
            }
        }

    }
}
