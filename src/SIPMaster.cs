/*
 * Exposes SIP master data through the two data-entry master interfaces by handing each call to a
 * new SIP object built on the stored DataLib, and sending validation to DEMasterValidate's unique
 * check for the SIP entry master. Beyond the data library it keeps no state, so calls need no
 * particular order. Exceptions pass to the caller unchanged, and FilterParameters always reads as
 * null while writes to it are dropped.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class SIPMaster : IDEMasterDALNew, IDEMasterDAL
    {

        #region Data Members

        /// <summary>
        /// Set once in the constructor and passed to every helper this class creates.
        /// </summary>
        private DataLib dataLibrary = null;

        #endregion

        #region constructor
        public SIPMaster(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }
        #endregion

        #region IDEMasterDA Members

        /// <summary>
        /// A new SIP helper is made for each call, so nothing from one call carries into the next.
        /// </summary>
        public DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
        {
            SIP sip = null;
            try
            {
                sip = new SIP(this.dataLibrary);
                return sip.GetLookUpViewData(parameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                sip = null;
            }
        }
        /// <summary>
        /// The getter always returns null and the setter ignores its value, so no filter set here
        /// reaches the lookup.
        /// </summary>
        public DBParameters FilterParameters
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
        /// Checks the row against the uniqueness rules registered for MFDEMasters.SIPEntry; the
        /// result comes straight from DEMasterValidate.
        /// </summary>
        public bool ValidateMaster(DataRow sipRow)
        {
            DEMasterValidate masterValidate = null;
            try
            {
                masterValidate = new DEMasterValidate(this.dataLibrary);
                return masterValidate.CheckUniqueValidation(sipRow, MFDEMasters.SIPEntry);
            }
            catch
            {
                throw;
            }
            finally
            {
                masterValidate = null;
            }
        }

        public DataRow GetMasterRow(object sipID)
        {
            SIP sip = null;
            try
            {
                sip = new SIP(this.dataLibrary);
                return sip.GetMasterRow(sipID);
            }
            catch
            {
                throw;
            }
            finally
            {
                sip = null;
            }
        }

        public bool DeleteMaster(object sipID)
        {
            SIP sip = null;
            try
            {
                sip = new SIP(this.dataLibrary);
                return sip.DeleteMaster(sipID);
            }
            catch
            {
                throw;
            }
            finally
            {
                sip = null;
            }
        }

        /// <summary>
        /// Whatever SIP.SaveMaster returns or throws goes back to the caller as is.
        /// </summary>
        public bool SaveMaster(DataRow sipRow)
        {
            SIP sip = null;

            try
            {
                sip = new SIP(this.dataLibrary);
                return sip.SaveMaster(sipRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                sip = null;
            }
        }

        public System.Data.DataTable GetMasterKeyData(string sortColumn)
        {
            SIP sip = null;
            try
            {
                sip = new SIP(this.dataLibrary);
                return sip.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
            finally
            {
                sip = null;
            }
        }
        #endregion
    }
}
