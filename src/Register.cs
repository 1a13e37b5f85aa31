/*
 * Inserts a registration through SpInsertUcRegiData and turns the procedure's bit output parameter
 * into the boolean result.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    internal class Register
    {
        private DataLib dataLibrary = null;
        internal Register(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal bool SaveMaster(DataRow registerData)
        {
            bool result = false;
            string strSQL = "";
            IDbConnection con = null;
            int outputFlag;

            try
            {
                // All five values come from registerData by column name. A missing column throws
                // before any database call is made.
                IDbDataParameter[] arParms = new IDbDataParameter[5];
                con = dataLibrary.GetConnection();

                strSQL = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
               ".SpInsertUcRegiData";

                arParms[0] = new SqlParameter("@Name", SqlDbType.VarChar);

                arParms[1] = new SqlParameter("@MobNo", SqlDbType.VarChar);
                arParms[2] = new SqlParameter("@Email", SqlDbType.VarChar);
                arParms[3] = new SqlParameter("@Password", SqlDbType.VarChar);
                arParms[4] = new SqlParameter("@output", SqlDbType.Bit);


                arParms[0].Value = registerData["Name"];
                arParms[1].Value = registerData["MobNo"];
                arParms[2].Value = registerData["Email"];
                arParms[3].Value = registerData["Password"];
         
                // @output is InputOutput. Its starting value comes from the row's "output" column,
                // and the procedure's value is read back after execution.
                arParms[4].Value = registerData["output"];
                arParms[4].Direction = ParameterDirection.InputOutput;




                // This overload receives the explicit connection from GetConnection, and the
                // finally block closes that connection.
                dataLibrary.ExecuteDataset(con, CommandType.StoredProcedure, strSQL, arParms);

                // A DBNull output becomes 0, which means false. Any nonzero value becomes true: a
                // returned bit 1 gives 1, then true.
                outputFlag = (arParms[4].Value == DBNull.Value ? 0 : Convert.ToInt32(arParms[4].Value));
                result = Convert.ToBoolean(outputFlag);

            }


            catch (SqlException)
            {
                throw;
            }

            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }

            catch
            {
                throw;
            }
            finally
            {
                // The null check covers GetConnection throwing before con is assigned. Otherwise
                // the connection is closed on both success and failure.
                if (con != null)
                    con.Close();
            }


            return result;

        }


    }
}
