/*
 * Writes request data through two stored procedures, SpSaveRebaPortLog and SpSaveRiskApp.
 * SaveMaster casts its argument to a DataTable and passes it to SaveReBalancer. SaveReBalancer
 * copies eight columns of the table's first row into parameters and returns the first table of the
 * procedure's result. SaveMaster then returns that table's first row, or null. SaveRiskAppMaster
 * wraps SaveRiskApp, which sends three columns of one DataRow to SpSaveRiskApp. Both paths build
 * the procedure name from DBSettings and the data library's DBInUse.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class ReBalancer


    {
        private DataLib dataLibrary = null;
        internal ReBalancer(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        internal DataRow SaveMaster(object CustData)
        {
            // The "as" cast gives null for anything other than a DataTable. SaveReBalancer then
            // throws when it reads dt.Rows.
            DataTable dt = CustData as DataTable;
            DataRow dr = null;
            DataTable resultdt = null;


            try
            {
                resultdt = SaveReBalancer(dt);

                // A null result or an empty table leaves dr null, so callers must handle a null
                // row.
                if (resultdt != null && resultdt.Rows.Count > 0) dr = resultdt.Rows[0];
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

        internal DataTable SaveReBalancer(DataTable dt)
        {
            string strSQL = "";
            IDbConnection con = null;
            IDbDataParameter[] arParms = null;
            DataSet ds = null;

            try
            {
                con = dataLibrary.GetConnection();


                // The name is qualified as database.owner.procedure, so the call goes to the
                // database selected by DBInUse.
                strSQL = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                    ".SpSaveRebaPortLog";


                // Only the first row of dt is read. dt needs at least one row and every named
                // column, or the indexer throws.
                arParms = new IDbDataParameter[8];

                // RequestID is sent as Int, and the other seven values as VarChar with no size
                // set. The UserID column feeds the @UserId parameter.
                arParms[0] = new SqlParameter("@RequestID", SqlDbType.Int);
                arParms[0].Value = dt.Rows[0]["RequestID"];
                arParms[1] = new SqlParameter("@APIKey", SqlDbType.VarChar);
                arParms[1].Value = dt.Rows[0]["APIKey"];
                arParms[2] = new SqlParameter("@InputInfo", SqlDbType.VarChar);
                arParms[2].Value = dt.Rows[0]["InputInfo"];
                arParms[3] = new SqlParameter("@type", SqlDbType.VarChar);
                arParms[3].Value = dt.Rows[0]["type"];
                arParms[4] = new SqlParameter("@UserId", SqlDbType.VarChar);
                arParms[4].Value = dt.Rows[0]["UserID"];
                arParms[5] = new SqlParameter("@Url", SqlDbType.VarChar);
                arParms[5].Value = dt.Rows[0]["Url"];
                arParms[6] = new SqlParameter("@GroupID", SqlDbType.VarChar);
                arParms[6].Value = dt.Rows[0]["GroupID"];
                arParms[7] = new SqlParameter("@MembID", SqlDbType.VarChar);
                arParms[7].Value = dt.Rows[0]["MembID"];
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


            // Returns the first result set. If no dataset or no tables come back, it returns null
            // rather than throwing.
            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];
            else
                return null;


        }

        /// <summary>
        /// Returns whatever SaveRiskApp returns. In practice that is true, or an exception.
        /// </summary>
        internal bool SaveRiskAppMaster(DataRow CustData)
        {
            bool success = false;


            try
            {
                success =SaveRiskApp(CustData);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Nothing to do here
            }

            return success;
        }



      

        internal bool SaveRiskApp(DataRow CustData)
        {
            string strSQL = "";
            IDbConnection con = null;
            IDbDataParameter[] arParms = null;
            DataSet ds = null;
            bool success = false;
            try
            {
                con = dataLibrary.GetConnection();


                strSQL = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                    ".SpSaveRiskApp";


                arParms = new IDbDataParameter[3];

                // GroupId and MembID are typed Int here, while SpSaveRebaPortLog receives them as
                // VarChar.
                arParms[0] = new SqlParameter("@GroupId", SqlDbType.Int);
                arParms[0].Value = CustData["GroupId"];
                arParms[1] = new SqlParameter("@MembID", SqlDbType.Int);
                arParms[1].Value = CustData["MembID"];
              
                arParms[2] = new SqlParameter("@RiskApp", SqlDbType.VarChar);
                arParms[2].Value = CustData["RiskApp"];
                


                // The returned dataset is not examined. Success depends only on the call
                // completing.
                ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strSQL, arParms);

                // This is reached only if ExecuteDataset did not throw, so this method never
                // returns false.
                success = true;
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

            return success;
            

        }

    }
}
