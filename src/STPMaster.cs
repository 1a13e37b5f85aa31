/*
 * Exposes STP master data through the two data-entry master interfaces by creating a new STP
 * object for each read, save, delete, key listing or lookup, and by sending validation to
 * DEMasterValidate's unique check for the STP entry master. STP keeps one save's dates and helpers
 * in its fields, so building a fresh one per call stops those values from carrying over between
 * calls. No other state is held here. Exceptions reach the caller unchanged, and FilterParameters
 * always reads as null while writes to it are dropped.
 */
using System.Data;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{

    public class STPMaster : IDEMasterDALNew, IDEMasterDAL
    {

        #region Data Members

        private DataLib dataLibrary = null;

        #endregion

        #region Constructor
        public STPMaster(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }
        #endregion

        #region IDEMasterDA Methods

        public DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
        {
            STP stp = null;
            try
            {
                stp = new STP(this.dataLibrary);
                return stp.GetLookUpViewData(parameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                stp = null;
            }
        }
        /// <summary>
        /// Always null on read; a value written here is discarded.
        /// </summary>
        public Bralerio.Shared.DBParameters FilterParameters
        {
            get
            {
                return null;
            }
            set
            {

            }
        }
        /// <summary>
        /// Uniqueness is checked against the rules for MFDEMasters.STPEntry, not the SIP ones.
        /// </summary>
        public bool ValidateMaster(DataRow stpRow)
        {
            DEMasterValidate masterValidate = null;
            try
            {
                masterValidate = new DEMasterValidate(this.dataLibrary);
                return masterValidate.CheckUniqueValidation(stpRow, MFDEMasters.STPEntry);
            }
            catch
            {
                throw;
            }
        }

        public DataRow GetMasterRow(object stpID)
        {
            STP stp = null;
            try
            {
                stp = new STP(this.dataLibrary);
                return stp.GetMasterRow(stpID);
            }
            catch
            {
                throw;
            }
            finally
            {
                stp = null;
            }
        }

        public bool DeleteMaster(object stpID)
        {
            STP stp = null;
            try
            {
                stp = new STP(this.dataLibrary);
                return stp.DeleteMaster(stpID);
            }
            catch
            {
                throw;
            }
            finally
            {
                stp = null;
            }
        }

        /// <summary>
        /// Returns STP.SaveMaster's result, which is true whenever the save finishes; a partial
        /// back-dated save shows up as IsPartiallySave on the row, and a failure as an exception.
        /// </summary>
        public bool SaveMaster(DataRow stpRow)
        {
            STP stp = null;

            try
            {
                stp = new STP(this.dataLibrary);
                return stp.SaveMaster(stpRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                stp = null;
            }
        }

        /// <summary>
        /// The sort column is passed through untouched; STP quotes it and sends an empty literal
        /// for a blank name.
        /// </summary>
        public System.Data.DataTable GetMasterKeyData(string sortColumn)
        {
            STP stp = null;
            try
            {
                stp = new STP(this.dataLibrary);
                return stp.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
            finally
            {
                stp = null;
            }
        }
        #endregion
    }
}
