/*
 * Exposes SubBrokCateRule through the IDEMasterDAL interface. Validation goes to
 * DEMasterValidate.CheckUniqueValidation with the SubBrokCateRule master type. Every other member
 * creates a fresh SubBrokCateRule over the same DataLib and returns its result unchanged, so no
 * state survives between calls.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class SubBrokCateRuleMaster : Bralerio.AppServices.DataAccess.IDAL.VMGold.IDEMasterDAL
    {

        private DataLib dataLibrary = null;

        public SubBrokCateRuleMaster(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        #region IDEMasterDAL Members

        /// <summary>
        /// Uniqueness rules come from DEMasterValidate for MFDEMasters.SubBrokCateRule, and the
        /// result is passed straight back.
        /// </summary>
        public bool ValidateMaster(DataRow subBrokRow)
        {
            DEMasterValidate deMasterValidate = null;
            try
            {
                deMasterValidate = new DEMasterValidate(this.dataLibrary);
                return deMasterValidate.CheckUniqueValidation(subBrokRow, MFDEMasters.SubBrokCateRule);
            }
            catch
            {
                throw;
            }
            finally
            {
                deMasterValidate = null;
            }

        }

        /// <summary>
        /// The key passes through untouched, so the tilde commands that
        /// SubBrokCateRule.GetMasterRow understands also work here.
        /// </summary>
        public DataRow GetMasterRow(object subBrokID)
        {
            SubBrokCateRule subBrokRule = null;
            try
            {
                subBrokRule = new SubBrokCateRule(this.dataLibrary);
                return subBrokRule.GetMasterRow(subBrokID);
            }
            catch
            {
                throw;
            }
            finally
            {
                subBrokRule = null;
            }
        }


        /// <summary>
        /// Returns false only when the delete procedure answers Fail; other failures are rethrown.
        /// </summary>
        public bool DeleteMaster(object subBrokID)
        {
            SubBrokCateRule subBrokRule = null;
            try
            {
                subBrokRule = new SubBrokCateRule(this.dataLibrary);

                return subBrokRule.DeleteMaster(subBrokID);
            }
            catch
            {
                throw;
            }
            finally
            {
                subBrokRule = null;
            }
        }

        public bool SaveMaster(DataRow subBrokRow)
        {
            SubBrokCateRule subBrokRule = null;
            try
            {
                subBrokRule = new SubBrokCateRule(this.dataLibrary);

                return subBrokRule.SaveMaster(subBrokRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                subBrokRule = null;
            }
        }

        public DataTable GetMasterKeyData(string sortColumn)
        {
            SubBrokCateRule subBrokRule = null;
            try
            {
                subBrokRule = new SubBrokCateRule(this.dataLibrary);

                return subBrokRule.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
            finally
            {
                subBrokRule = null;
            }
        }

        #endregion
    }
}
