/*
 * Exposes agency maintenance through the IDEMasterDALExtended contract by creating a fresh
 * AgencyMI over the same DataLib for each call and returning its result. Unique-key checks go to
 * MasterValidateMI with the Agency master type. Filtering and lookup views are not supported here:
 * FilterParameters reads as null and ignores writes, and GetLookUpViewData returns null.
 */
using System.Data;
using System.Data.SqlClient;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class AgencyMasterMI : Bralerio.AppServices.DataAccess.IDAL.VMGold.IDEMasterDALExtended
    {
        /// <summary>
        /// Every AgencyMI and MasterValidateMI created below receives this; with the default
        /// constructor it stays null, and the data calls then fail inside those helpers.
        /// </summary>
        DataLib dataLibrary = null;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AgencyMasterMI() { }

        /// <summary>
        /// Constructor with agruments
        /// </summary>
        /// <param name="datalib"></param>
        public AgencyMasterMI(Bralerio.Shared.DataAccess.DataLib datalib)
        {
            this.dataLibrary = datalib;
        }

        #region IDEMasterDAL Members

        public Bralerio.Shared.DBParameters FilterParameters
        {
            get
            {
                return null;
            }
            set
            {
                // do nothing
            }
        }

        public DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
        {
            return null;
        }

        public bool ValidateMaster(DataRow masterRow)
        {
            try
            {
                MasterValidateMI masterValidateMI = new MasterValidateMI(this.dataLibrary);
                // The result is whatever CheckUniqueValidation decides for this row under
                // MIDEMaster.Agency.
                return masterValidateMI.CheckUniqueValidation(masterRow, MIDEMaster.Agency);
            }
            catch
            {
                throw;
            }
        }

        public DataRow GetMasterRow(object AgencyID)
        {
            try
            {
                AgencyMI agency = new AgencyMI(this.dataLibrary);
                // The id is passed through unchanged; AgencyMI converts it to an integer and
                // returns a blank detached row when nothing matches.
                return agency.GetMasterRow(AgencyID);
            }
            catch
            {
                throw;
            }
        }
       
        public bool DeleteMaster(object AgencyID)
        {
            try
            {
                AgencyMI agency = new AgencyMI(this.dataLibrary);
                // Exceptions reach the caller unchanged, including the dependency error raised
                // when policies still reference the agency.
                return agency.DeleteMaster(AgencyID);
           }
            catch
            {
                throw;
            }
        }

        public bool SaveMaster(DataRow AgencyRow)
        {
            try
            {
                AgencyMI agency = new AgencyMI(this.dataLibrary);
                // Commit or rollback happens inside AgencyMI.SaveMaster; this call only relays
                // true or the exception.
                return agency.SaveMaster(AgencyRow);
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetMasterKeyData(string sortColumn)
        {
            try
            {
                AgencyMI agency = new AgencyMI(this.dataLibrary);
                return agency.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
        }
        #endregion

    }
}
