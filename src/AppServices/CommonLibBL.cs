using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Common work of the mutual-fund plans that runs on the caller's transaction.
    /// </summary>
    internal class CommonLibBL
    {
        private DataLib dataLibrary = null;

        internal CommonLibBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Maps to the SIP the transactions of its folio and fund, dated between its start and end
        /// date, that belong to no plan yet. A folio or fund of 0 and null dates stand for the
        /// plan's own.
        /// </summary>
        internal void UpdateSIPMappedData(IDbTransaction trans, int sipID, int folioID, int fundID, DateTime? fromDate, DateTime? toDate)
        {
            IDbDataParameter[] parameters = null;

            try
            {
                parameters = new IDbDataParameter[5];
                parameters[0] = new SqlParameter("@sipID", SqlDbType.Int);
                parameters[0].Value = sipID;
                parameters[1] = new SqlParameter("@foliID", SqlDbType.Int);
                parameters[1].Value = folioID;
                parameters[2] = new SqlParameter("@fundID", SqlDbType.Int);
                parameters[2].Value = fundID;
                parameters[3] = new SqlParameter("@fromDate", SqlDbType.DateTime);
                parameters[3].Value = fromDate.HasValue ? (object)fromDate.Value : DBNull.Value;
                parameters[4] = new SqlParameter("@toDate", SqlDbType.DateTime);
                parameters[4].Value = toDate.HasValue ? (object)toDate.Value : DBNull.Value;

                dataLibrary.ExecuteNonQuery(trans, CommandType.StoredProcedure, DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSIPMappedDataUpdate", parameters);
            }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            finally
            {
                parameters = null;
            }
        }
    }
}
