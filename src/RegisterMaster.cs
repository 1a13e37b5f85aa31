/*
 * Implements the IDEMasterDAL save for register data by handing the row to a new Register built on
 * the same DataLib and returning its result.
 */
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.Exception;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

using System.Data.SqlClient;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// This is RegisterMaster class
    /// </summary>
    public partial class RegisterMaster : IDEMasterDAL
    {
        /// <summary>
        /// Set by the constructor and passed on to each Register instance.
        /// </summary>
        private DataLib dataLibrary = null;
         /// <summary>
        /// Consturctor RegisterMaster()
        /// </summary>
        /// <param name="dataLib"></param>
        public RegisterMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// SaveMaster(DataRow registerData)
        /// </summary>
        /// <param name="registerData"></param>
        /// <returns></returns>
        public bool SaveMaster(DataRow registerData)
        {
            Register oRegister = null;
            try
            {
                // A fresh Register is made for each call, and any exception it raises propagates
                // unchanged.
                oRegister = new Register(dataLibrary);
                return oRegister.SaveMaster(registerData);
            }
            catch
            {
                throw;
            }
            finally
            {
                oRegister = null;
            }
        }

    }
}
