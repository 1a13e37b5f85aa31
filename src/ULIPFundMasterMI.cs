using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared;

using Bralerio.AppServices.DataAccess.IDAL.VMGold;

using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// ULIP fund adapter; each member builds a new ULIPFundMI, so the DataLib given to the
    /// constructor must be set before any call.
    /// </summary>
    public class ULIPFundMasterMI : IDEMasterDALExtended
    {
        DataLib dataLibrary = null;

        #region Constructor

        /// <summary>
        /// With this constructor dataLibrary stays null, and every data call then fails with a null
        /// reference.
        /// </summary>
        public ULIPFundMasterMI()
        {
        }

        public ULIPFundMasterMI(DataLib datalib)
        {
            dataLibrary = datalib;
        }

        #endregion Constructor

        #region IDEMasterDALNew Members

        /// <summary>
        /// No lookup view exists for ULIP funds; callers always get null.
        /// </summary>
        public System.Data.DataSet GetLookUpViewData(DBParameters parameters)
        {
            return null;
        }

        /// <summary>
	    /// To check the unique validation for the fund name
	    /// </summary>
        public bool ValidateMaster(System.Data.DataRow masterRow)
        {
            try
            {
                MasterValidateMI masterValidate = new MasterValidateMI(dataLibrary);

                return masterValidate.CheckUniqueValidation(masterRow, MIDEMaster.UlipFund);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// To get the master row for the fund
        /// </summary>
        /// <param name="fundID">
        /// Fund id to be passed to the query.
        /// </param>
        public System.Data.DataRow GetMasterRow(object fundID)
        {
            try
            {
                ULIPFundMI fundMI = new ULIPFundMI(dataLibrary);

                return fundMI.GetMasterRow(fundID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// To delete the fund selected
        /// </summary>
        /// <param name="fundID">
        /// Fund id to be passed to the query.
        /// </param>
        /// <returns>
        /// <b>
        ///    True if deleted
        ///    False if not deleted
        /// </b>
        /// </returns>
        public bool DeleteMaster(object fundID)
        {
            try
            {
                ULIPFundMI fundMI = new ULIPFundMI(dataLibrary);

                return fundMI.DeleteMaster(fundID);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// To save the Fund master
        /// </summary>
        /// <param name="ulipFundRow">
        /// Data row of the fund master.
        /// </param>
        public bool SaveMaster(DataRow ulipFundRow)
        {
            try
            {
                ULIPFundMI fundMI = new ULIPFundMI(dataLibrary);

                return fundMI.SaveMaster(ulipFundRow);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// To get the key data for Fund master
        /// </summary>
        /// <param name="sortColumn">
        /// Column to get the data sorted.
        /// </param>
        /// <returns>
        /// Data table of Fund key.
        /// </returns>
        public DataTable GetMasterKeyData(string sortColumn)
        {
            try
            {
                ULIPFundMI fundMI = new ULIPFundMI(dataLibrary);

                return fundMI.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }

    internal class ULIPFundMI
    {
        DataLib dataLibrary = null;

        #region Constructor

        public ULIPFundMI()
        {
        }

        /// <summary>
        /// constructor that sets the datalib instance
        /// </summary>
        internal ULIPFundMI(DataLib datalib)
        {
            dataLibrary = datalib;
        }

        #endregion Constructor

        /// <summary>
        /// To get the key data for Fund master
        /// </summary>
        /// <param name="orderByColumn">
        /// Column to get the data sorted.
        /// </param>
        /// <returns>
        /// Data table of Fund key.
        /// </returns>
        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable ulipFundKeyRows = null;

            //to make the column in square brackets
            string sortColumn = "'" + (orderByColumn.Trim() != "" ? "[" + orderByColumn.Replace("]", "]]").Replace("'", "''") + "]" : "") + "'";

            try
            {
                //get the data table
                ulipFundKeyRows = dataLibrary.GetDataTable("EXEC " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUlipFundGetKeyRow " + sortColumn);
            }
            catch (SqlException ex)
            {
                throw;
            }
            catch (OleDbException ex)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return ulipFundKeyRows;
        }

        /// <summary>
        /// To get the master row for the fund
        /// </summary>
        /// <param name="fundID">
        /// Fund id to be passed to the query.
        /// </param>
        internal DataRow GetMasterRow(object fundID)
        {
            DataTable ulipFundRows = null;
            DataRow ulipFundRow = null;

            try
            {
                // Convert.ToInt32 throws on a non-numeric id and turns null into 0, so only an
                // integer ever reaches the SQL text.
                ulipFundRows = dataLibrary.GetDataTable("EXEC " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUlipFundGetRow " + System.Convert.ToInt32(fundID));

                // When no fund matches, a detached new row with the result's schema is returned
                // instead of null, so callers can fill it in as a new record.
                ulipFundRow = (ulipFundRows.Rows.Count >= 1 ? ulipFundRows.Rows[0] : ulipFundRows.NewRow());
            }
            catch (SqlException ex)
            {
                throw;
            }
            catch (OleDbException ex)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return ulipFundRow;
        }

        /// <summary>
        /// To save the Fund master
        /// </summary>
        /// <param name="fundRow">
        /// Data row of the fund master.
        /// </param>
        internal bool SaveMaster(DataRow fundRow)
        {
            bool saved = false;

            string spName = string.Empty;
            Bralerio.AppServices.Exception.ErrorCollection errorCollection = null;
            IDbDataParameter[] cmdParams = null;

            try
            {
                errorCollection = new Bralerio.AppServices.Exception.ErrorCollection();
                //sp name
                spName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUlipFundSave";

                //sp param property setttings
                cmdParams = new IDbDataParameter[6];

                // These column names must match the row's schema exactly, including FundShorName;
                // a missing column throws ArgumentException before the command runs.
                cmdParams[0] = new SqlParameter("@InsurerID", SqlDbType.Int); cmdParams[0].Value = fundRow["InsuID"];
                cmdParams[1] = new SqlParameter("@FundName", SqlDbType.VarChar, 60); cmdParams[1].Value = fundRow["FundName"];
                cmdParams[2] = new SqlParameter("@FundShortName", SqlDbType.VarChar, 20); cmdParams[2].Value = fundRow["FundShorName"];
                cmdParams[3] = new SqlParameter("@FundCate", SqlDbType.VarChar, 1); cmdParams[3].Value = fundRow["FundCate"];
                // SmallDateTime holds dates only from 1900 through 2079 and to the minute; dates
                // outside that range fail when the command runs.
                cmdParams[4] = new SqlParameter("@InceDate", SqlDbType.SmallDateTime); cmdParams[4].Value = fundRow["InceDate"];
                // FundID goes in with the rest; the procedure decides whether it inserts or
                // updates.
                cmdParams[5] = new SqlParameter("@FundID", SqlDbType.Int); cmdParams[5].Value = fundRow["FundID"];

                //execute command
                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, spName, cmdParams);

                //check for error        
                if (errorCollection.Filter(Bralerio.AppServices.Exception.ErrorTypes.Message).Count > 0)
                {
                    throw new Bralerio.AppServices.Exception.Exception(errorCollection);
                }

                saved = true;
            }
            catch (SqlException ex)
            {
                throw;
            }
            catch (OleDbException ex)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw;
            }
            finally
            {
                cmdParams = null;
            }

            return saved;
        }

        /// <summary>
        /// To delete the fund selected
        /// </summary>
        /// <param name="fundID">
        /// Fund id to be passed to the query.
        /// </param>
        /// <returns>
        /// <b>
        ///    True if deleted
        ///    False if not deleted
        /// </b>
        /// </returns>
        internal bool DeleteMaster(object fundID)
        {
            bool deleted = false;

            try
            {
                string spName = "EXECUTE " 
                + /* inserted db name */ DBSettings.AppDBName(dataLibrary.DBInUse) + "." 
                + /* inserted object owner */ DBSettings.DBObjectOwner + ".spUlipFundDelete " 
                + System.Convert.ToInt32(fundID);

                // True means only that no exception was raised, not that a row existed to delete.
                dataLibrary.ExecuteNonQuery(CommandType.Text, spName);

                deleted = true;
            }
            catch (SqlException ex)
            {
                throw;
            }
            catch (OleDbException ex)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return deleted;
        }

    }
}
