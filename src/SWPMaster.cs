/*
 * Implements the master-data access interface for SWP entries. Each call creates a new SWP object
 * on the DataLib passed to the constructor and hands the work to it, except uniqueness validation,
 * which goes to DEMasterValidate. No state is kept between calls apart from the shared dataLibrary
 * reference, so the constructor is the only call that must come first. Exceptions pass through
 * unchanged: each catch only rethrows, and each finally only clears the local reference.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.MF;

using Bralerio.AppServices.DataAccess.IDAL.VMGold;



namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class SWPMaster : IDEMasterDALNew
    {
        /// <summary>
        /// Set once by the constructor and never replaced; every SWP or validator created below
        /// receives this same instance, including when it is null.
        /// </summary>
        DataLib dataLibrary = null;

        /// <summary>
        /// constructor that sets the datalib instance
        /// </summary>
        public SWPMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public System.Data.DataSet GetLookUpViewData(DBParameters parameters)
        {
            SWP swp = null;

            try
            {
                swp = new SWP(dataLibrary);

                return swp.GetLookUpViewData(parameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                swp = null;
            }
        }

        /// <summary>
        /// Filtering is not supported: an assigned value is discarded and reads always return null.
        /// </summary>
        public DBParameters FilterParameters
        {
            set 
            {
            }
            get
            {
                return null;
            }
        }


        /// <summary>
        /// The check runs against the SWPEntry master kind rather than through SWP, and its result
        /// is returned unchanged.
        /// </summary>
        public bool ValidateMaster(System.Data.DataRow swpRow)
        {
            DEMasterValidate validate = null;

            try
            {
                validate = new DEMasterValidate(dataLibrary);

                return validate.CheckUniqueValidation(swpRow, MFDEMasters.SWPEntry);
            }
            catch
            {
                throw;
            }
            finally
            {
                validate = null;
            }
        }

        public System.Data.DataRow GetMasterRow(object swpID)
        {
            SWP swp = null;

            try
            {
                swp = new SWP(dataLibrary);

                return swp.GetMasterRow(swpID);
            }
            catch
            {
                throw;
            }
            finally
            {
                swp = null;
            }
        }

        public bool DeleteMaster(object swpID)
        {
            SWP swp = null;

            try
            {
                swp = new SWP(dataLibrary);

                return swp.DeleteMaster(swpID);
            }
            catch
            {
                throw;
            }
            finally
            {
                swp = null;
            }
        }

        public bool SaveMaster(System.Data.DataRow swpRow) 
        {
            SWP swp = null;

            try
            {
                swp = new SWP(dataLibrary);

                return swp.SaveMaster(swpRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                swp = null;
            }
        }

        public System.Data.DataTable GetMasterKeyData(string sortColumn)
        {

            SWP swp = null;

            try
            {
                swp = new SWP(dataLibrary);

                return swp.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
            finally
            {
                swp = null;
            }
        }

    }
}
