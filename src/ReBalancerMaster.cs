/*
 * Implements IDEMasterDAL explicitly, so these members are reachable only through the interface.
 * GetMasterRow passes its object to ReBalancer.SaveMaster, which writes a SpSaveRebaPortLog entry
 * and returns the first result row or null. SaveMaster passes the row to SaveRiskAppMaster. Each
 * call uses a new ReBalancer that shares this instance's data library.
 */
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

        DataRow IDEMasterDAL.GetMasterRow(object primaryKey)
        {
            ReBalancer reBalancer = null;
            try
            {
                reBalancer = new ReBalancer(dataLibrary);
                return reBalancer.SaveMaster(primaryKey);
            }
            catch
            {
                throw;
            }
            finally
            {
                reBalancer = null;
            }
        }

        /// <summary>
        /// Returns true once SpSaveRiskApp has run. A failure arrives as an exception rather than
        /// false.
        /// </summary>
        bool IDEMasterDAL.SaveMaster(DataRow masterRow)
        {
            try
            {
                ReBalancer reBalancer = new ReBalancer(dataLibrary);
                return reBalancer.SaveRiskAppMaster(masterRow);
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
