/*
 * Stores an OTP record through SpSaveOtp. SaveMaster casts its argument to a DataTable and calls
 * SaveMember. SaveMember copies ID, OTP, MobileNO and Source from the first row into parameters,
 * runs the procedure and returns its first result table. SaveMaster returns that table's first
 * row, or null when the table is empty.
 */
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    internal class SendOTP
    {
        private DataLib dataLibrary = null;
        internal SendOTP(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }


        internal DataRow SaveMaster(object CustData)
        {
            // A non-DataTable argument gives null here, and SaveMember then throws on dt.Rows.
            DataTable dt = CustData as DataTable;
            DataRow dr = null;
            DataTable resultdt = null;


            try
            {
                resultdt = SaveMember(dt);

                // This line does not check resultdt for null. An empty table leaves dr null.
                if (resultdt.Rows.Count > 0) dr = resultdt.Rows[0];
            }
            catch
            {
                throw;
            }
            finally
            {
                // Nothing to do here
            }

            return dr;
        }

        internal DataTable SaveMember(DataTable dt)
        {
            string strSQL = "";
            IDbConnection con = null;
            IDbDataParameter[] arParms = null;
            DataSet ds = null;

            try
            {
                con = dataLibrary.GetConnection();



                strSQL = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                    ".SpSaveOtp";


                arParms = new IDbDataParameter[4];

                arParms[0] = new SqlParameter("@ID", SqlDbType.Int);
                // Only the first row is used, so dt needs at least one row containing all four
                // columns.
                arParms[0].Value = dt.Rows[0]["ID"];
                arParms[1] = new SqlParameter("@OTP", SqlDbType.VarChar);
                arParms[1].Value = dt.Rows[0]["OTP"];
                arParms[2] = new SqlParameter("@MobileNO", SqlDbType.VarChar);
                arParms[2].Value = dt.Rows[0]["MobileNO"];
                arParms[3] = new SqlParameter("@Source", SqlDbType.VarChar);
                arParms[3].Value = dt.Rows[0]["Source"];
              


                ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strSQL, arParms);
            }
            catch
            {
                throw;
            }
            finally
            {
                con = null;
                arParms = null;
            }


            // The procedure must return at least one result set. Otherwise this line throws
            // instead of returning null.
            return ds.Tables[0];
        }


    }

}
