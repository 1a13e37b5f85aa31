/*
 * Reads, saves and deletes SubBrokCateRule rows and category master entries in SQL Server through
 * DataLib. GetMasterRow doubles as a dispatcher: a plain key is treated as a WEF date, while a
 * tilde-separated key selects the previous processing date, a category save or a category read.
 * Most calls build text EXECUTE statements, with EscapeQuotes around the quoted values. SaveMaster
 * instead calls spSubBrokCateSaveRow as a stored procedure with typed parameters. The row readers
 * return the first result row, or a new blank row with the result's columns when nothing comes
 * back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region Class:SubBrokCateRule
    /// <summary>
    ///  This class Class is used provides a database operation for SubBrokCateRule 
    /// </summary>
    internal class SubBrokCateRule
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        internal SubBrokCateRule(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted T-SQL literal; null stays
        /// null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The key's text is split on '~'. 'x~PrevDate' runs spGetSubBrokCateRulePrevProcDate and
        /// ignores the first part. 'Gold~SaveCategory~5' saves category Gold with ID text 5, and
        /// 'x~GetCategory~5' reads category 5. Any other second part leaves the result null.
        /// SaveCategory or GetCategory without a third part throws IndexOutOfRangeException.
        /// </summary>
        internal DataRow GetMasterRow(object WEFDate)
        {
            DataTable dataTable = null;
            DataRow dataRow = null;
            try
            {

                string[] commandParts = WEFDate.ToString().Split('~');
                if (commandParts.Length > 1)
                {
                    if (commandParts[1].ToString() == "PrevDate")
                    {
                        dataTable = this.dataLibrary.GetDataTable(" EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." +
                           DBSettings.DBObjectOwner + ".spGetSubBrokCateRulePrevProcDate ");
                        dataRow = dataTable.Rows.Count >= 1 ? dataTable.Rows[0] : dataTable.NewRow();
                    }
                    else if (commandParts[1].ToString() == "SaveCategory")
                    {

                        dataRow = this.SaveCateMaster(commandParts[0].ToString(), commandParts[2].ToString());
                    }
                    else if (commandParts[1].ToString() == "GetCategory")
                    {
                        dataRow = this.GetCateMaster(commandParts[2].ToString());
                    }
                }
                else
                {
                    // Without a tilde the whole key is sent as quoted text, so the date reaches
                    // the procedure in whatever form ToString gave the caller's value.
                    dataTable = this.dataLibrary.GetDataTable(" EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." +
                          DBSettings.DBObjectOwner + ".spSubBrokCateGetRow '" + EscapeQuotes(Convert.ToString(WEFDate)) + "'");
                    dataRow = dataTable.Rows.Count >= 1 ? dataTable.Rows[0] : dataTable.NewRow();
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return dataRow;
        }

        /// <summary>
        /// spSubBrokCateDelete answers with a result set. A first cell of exactly Fail gives false
        /// and any other value gives true. An empty result throws IndexOutOfRangeException at
        /// Rows[0].
        /// </summary>
        internal bool DeleteMaster(object subBrokID)
        {
            string argument = "";
            bool status = false;
            DataTable dataTable = null;
            try
            {
                argument = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                            ".spSubBrokCateDelete " + Convert.ToInt32(subBrokID);

                dataTable = this.dataLibrary.GetDataTable(argument);
                if (dataTable.Rows[0][0].ToString() == "Fail")
                {
                    status = false;
                }
                else
                {
                    status = true;
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return status;
        }
        /// <summary>
        /// The row comes from a text EXECUTE of spSaveSubBrokCategory with both values quoted and
        /// escaped. CateID travels as text, so a non-numeric ID reaches the procedure as it is. The
        /// first result row is returned, or a new blank row when there is none.
        /// </summary>
        internal DataRow SaveCateMaster(string Category, string CateID)
        {
            DataRow dataRow = null;
            DataTable dataTable = null;

            try
            {
                string strSPName = "";
                IDbConnection con = null;
                IDbDataParameter[] parameters = new IDbDataParameter[2];
                con = dataLibrary.GetConnection();
                strSPName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSubBrokCateSaveRow";
                parameters[0] = new SqlParameter("@CateName", SqlDbType.VarChar, 15);
                parameters[1] = new SqlParameter("@CateID", SqlDbType.Int);

                parameters[0].Value = Category;
                parameters[1].Value = CateID;

                dataTable = dataLibrary.GetDataTable(" EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                    DBSettings.DBObjectOwner + ".spSaveSubBrokCategory '" + EscapeQuotes(Category) + "','" + EscapeQuotes(CateID) + "'");

                dataRow = dataTable.Rows.Count >= 1 ? dataTable.Rows[0] : dataTable.NewRow();
            }
            catch
            {
                throw;
            }
            return dataRow;
        }
        /// <summary>
        /// Reads through spSubBrokCateMastGetRow with the ID quoted as text. When there are no rows
        /// a new detached row comes back, so callers check for an empty record rather than null.
        /// </summary>
        internal DataRow GetCateMaster(string CateID)
        {
            DataRow dataRow = null;
            DataTable dataTable = null;

            try
            {
                IDbConnection con = null;
                IDbDataParameter[] parameters = new IDbDataParameter[1];
                con = dataLibrary.GetConnection();
                parameters[0] = new SqlParameter("@CateID", SqlDbType.Int);

                parameters[0].Value = CateID;

                dataTable = dataLibrary.GetDataTable(" EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                    DBSettings.DBObjectOwner + ".spSubBrokCateMastGetRow '" + EscapeQuotes(CateID) + "'");


                dataRow = dataTable.Rows.Count >= 1 ? dataTable.Rows[0] : dataTable.NewRow();
            }
            catch
            {
                throw;
            }
            return dataRow;
        }
        /// <summary>
        /// Sends seven typed parameters to spSubBrokCateSaveRow as a stored procedure. The AUM
        /// columns go as VarChar of up to 24 characters. True means the call completed; any failure
        /// is rethrown, so false is never returned.
        /// </summary>
        internal bool SaveMaster(DataRow subBrokRow)
        {
            bool status = false;
            string strSPName = "";
            IDbConnection conne = null;
            try
            {
                IDbDataParameter[] parameters = new IDbDataParameter[7];
                conne = dataLibrary.GetConnection();
                strSPName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." +
                            DBSettings.DBObjectOwner + ".spSubBrokCateSaveRow";
                parameters[0] = new SqlParameter("@CateID", SqlDbType.Int);
                parameters[1] = new SqlParameter("@WEFDate", SqlDbType.DateTime);
                parameters[2] = new SqlParameter("@EquiAUM", SqlDbType.VarChar, 24);
                parameters[3] = new SqlParameter("@HybrAUM", SqlDbType.VarChar, 24);
                parameters[4] = new SqlParameter("@DebtAUM", SqlDbType.VarChar, 24);
                parameters[5] = new SqlParameter("@LiquAUM", SqlDbType.VarChar, 24);
                parameters[6] = new SqlParameter("@TotaAUM", SqlDbType.VarChar, 24);

                parameters[0].Value = subBrokRow["CateID"];
                // Formatted as year, abbreviated month name and day. The month name follows the
                // current culture before the text is converted to the DateTime parameter.
                parameters[1].Value = Convert.ToDateTime(subBrokRow["WEFDate"]).ToString("yyyy-MMM-dd");
                parameters[2].Value = subBrokRow["EquiAUM"];
                parameters[3].Value = subBrokRow["HybrAUM"];
                parameters[4].Value = subBrokRow["DebtAUM"];
                parameters[5].Value = subBrokRow["LiquAUM"];
                parameters[6].Value = subBrokRow["TotaAUM"];
                dataLibrary.ExecuteDataset(conne, CommandType.StoredProcedure, strSPName, parameters);
                status = true;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
            }
            return status;
        }

        /// <summary>
        /// Runs spSubBrokGetKeyRows. A column name becomes '[name]' in quotes and a blank one
        /// becomes '', and a null column throws at Trim.
        /// </summary>
        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable dataTable = null;
            string orderBySortText = "";
            try
            {
                orderBySortText = (orderByColumn.Trim() != "") ? "'[" + EscapeQuotes(orderByColumn) + "]'" : "''";
                dataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."
                           + DBSettings.DBObjectOwner + ".spSubBrokGetKeyRows " + orderBySortText);
            }
            catch (SqlException)
            {
                throw;
            }
            catch (OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            return dataTable;

        }
    }

    #endregion

}
