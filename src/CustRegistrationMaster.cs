/*
 * Adapts the IDEMasterDAL interface to a CustRegistration object. Each GetMasterRow call creates a
 * new CustRegistration with the data library given at construction and returns the row from its
 * SaveMaster. The caller's object is passed through unchanged, and exceptions propagate as they
 * are.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public partial class CustRegistrationMaster : IDEMasterDAL
    {
        private DataLib dataLibrary = null;
        public CustRegistrationMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #region IDEMasterDAL Members

        public DataRow GetMasterRow(object CustData)
        {
            CustRegistration custRegistration = null;
            try
            {
                custRegistration = new CustRegistration(dataLibrary);
                // The argument is passed on as a plain object. Any checks on its type or content
                // happen inside CustRegistration.SaveMaster.
                return custRegistration.SaveMaster(CustData);
            }
            catch
            {
                throw;
            }
            finally
            {
                custRegistration = null;
            }
        }

        #endregion
    }
}
