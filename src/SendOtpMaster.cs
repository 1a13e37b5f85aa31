/*
 * Implements IDEMasterDAL explicitly. GetMasterRow passes the caller's object, which should be a
 * DataTable, to a new SendOTP's SaveMaster. That call stores the OTP and returns the first result
 * row or null.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public partial class SendOtpMaster : IDEMasterDAL
    {
        private DataLib dataLibrary = null;
        public SendOtpMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        DataRow IDEMasterDAL.GetMasterRow(object primaryKey)
        {
            SendOTP sendOTP = null;
            try
            {
                sendOTP = new SendOTP(dataLibrary);
                return sendOTP.SaveMaster(primaryKey);
            }
            catch
            {
                throw;
            }
            finally
            {
                sendOTP = null;
            }
        }

    }
}
