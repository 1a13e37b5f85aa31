/*
 * Data access for rider master records. RiderMasterMI implements IDEMasterDALExtended by creating
 * a new RiderMI with its data library on every call. ValidateMaster instead uses MasterValidateMI
 * with MIDEMaster.RiderMaster. RiderMI builds EXECUTE text commands for the key list, a single row
 * and deletion, and calls spRiderSave as a stored procedure with typed parameters. Instances built
 * with a parameterless constructor have a null dataLibrary, so their data methods throw.
 */
using System.Data;
using System.Data.SqlClient;

using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.Exception;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class RiderMasterMI : IDEMasterDALExtended
    {
        DataLib dataLibrary = null;
        public RiderMasterMI()
        {
        }

        public RiderMasterMI(DataLib datalib)
        {
            dataLibrary = datalib;
        }
        #region IDEMasterDALExtended Members

        /// <summary>
        /// The getter always returns null and the setter discards the value, so filters set here
        /// have no effect.
        /// </summary>
        public DBParameters FilterParameters
        {
            get
            {
                return null;
            }

            set
            {
            }
        }

        /// <summary>
        /// Always returns null, whatever the parameters.
        /// </summary>
        public DataSet GetLookUpViewData(DBParameters parameters)
        {
            return null;
        }

        #endregion
 
        #region IDEMasterDAL Members

        public bool ValidateMaster(DataRow masterRow)
        {
            try
            {
                MasterValidateMI masterValidateMI = new MasterValidateMI(dataLibrary);
                return masterValidateMI.CheckUniqueValidation(masterRow, MIDEMaster.RiderMaster);
            }
            catch
            {
                throw;
            }
        }

        public DataRow GetMasterRow(object RiderID)
        {
            try
            {
                RiderMI riderMI = new RiderMI(dataLibrary);
                return riderMI.GetMasterRow(RiderID);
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
                RiderMI riderMI = new RiderMI(dataLibrary);
                return riderMI.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
        }

        public bool DeleteMaster(object RiderID)
        {
            try
            {
                RiderMI riderMI = new RiderMI(dataLibrary);
                return riderMI.DeleteMaster(RiderID);
            }
            catch
            {
                throw;
            }
        }

        public bool SaveMaster(DataRow RiderRow)
        {
            try
            {
                RiderMI riderMI = new RiderMI(dataLibrary);
                return riderMI.SaveMaster(RiderRow);
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
    internal class RiderMI
    {
        DataLib dataLibrary = null;

        internal RiderMI()
        {
        }

        internal RiderMI(DataLib datalib)
        {
            dataLibrary = datalib;
        }
        #region

        internal DataTable GetMasterKeyData(string  orderByColumn)
        {
            DataTable returnTable = null;
            // The column is bracket-quoted, with ] doubled, and then wrapped as a string literal,
            // with ' doubled. For example, Name gives '[Name]', a]b gives '[a]]b]', and O'Neil
            // gives '[O''Neil]'. A blank or whitespace-only value gives the empty literal ''. A
            // null argument throws on Trim.
            string orderByCol = "\'" + (orderByColumn.Trim() != "" ? "[" + orderByColumn.Replace("]", "]]").Replace("'", "''") + "]" : "") + "\'";
            try
            {
               // The procedure gets the column name as a string argument. The whole command is
               // sent as text.
               returnTable = dataLibrary.GetDataTable
                    ("EXECUTE " +
                    DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                    ".spRiderGetKeyRows " + orderByCol );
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

            return returnTable;
        }
        internal DataRow GetMasterRow(object RiderID)
        {
            DataTable filterTable = null;
            DataRow filterRow = null;
            try
            {
                // Convert.ToInt32 makes sure only an integer reaches the SQL text. A non-numeric
                // value throws FormatException, and null becomes 0.
                filterTable = dataLibrary.GetDataTable
                    ("EXECUTE " +
                    DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                    ".spRiderGetRow " + System.Convert.ToInt32(RiderID)
                    );
                // When no row matches, this returns a detached row with the table's columns and
                // default values. That row is not added to filterTable.
                filterRow = filterTable.Rows.Count >= 1 ?
                    filterTable.Rows[0] : filterTable.NewRow();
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
            return filterRow;
        }
        internal bool SaveMaster(DataRow RiderRow)
        {
            bool returnValue = false;
            string procName = "";
            IDbDataParameter[] prams;
            try
            {
                ErrorCollection errors = new ErrorCollection();
                procName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                    ".spRiderSave ";

                // The row's column names differ from the parameter names: InsuID, RideName,
                // RideShorName, RideDeta, ModiBy and RideID map to the six parameters. RiderName
                // and RiderShortName are declared with sizes 50 and 15.
                prams = new IDbDataParameter[6];

                prams[0] = new SqlParameter("@InsurerID", SqlDbType.Int);
                prams[0].Value = RiderRow["InsuID"];		//Insurancer Name
                prams[1] = new SqlParameter("@RiderName", SqlDbType.VarChar, 50);
                prams[1].Value = RiderRow["RideName"];		//Rider Name
                prams[2] = new SqlParameter("@RiderShortName", SqlDbType.VarChar, 15);
                prams[2].Value = RiderRow["RideShorName"];	//Rider Short Name
                prams[3] = new SqlParameter("@RiderDetails", SqlDbType.Text);
                prams[3].Value = RiderRow["RideDeta"];		//Rider Details
                prams[4] = new SqlParameter("@userID", SqlDbType.Int);
                prams[4].Value = RiderRow["ModiBy"];		//userId
                prams[5] = new SqlParameter("@RiderID", SqlDbType.Int);
                prams[5].Value = RiderRow["RideID"];		//RiderID- Default zero




                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procName, prams);
                if (errors.Filter(ErrorTypes.Error).Count > 0)
                {
                    throw new Bralerio.AppServices.Exception.Exception(errors);
                }

                // Set only after ExecuteNonQuery returns without throwing, so any failure
                // propagates instead of returning false.
                returnValue = true;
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
                prams = null;
            }
            return returnValue;
        }
        internal bool DeleteMaster(object RiderID)
        {
            bool returnValue = false;
            try
            {
                // As in GetMasterRow, the id is converted to Int32 before it is concatenated into
                // the EXECUTE text.
                string strQuery = "EXECUTE " +
                                DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner +
                                ".spRiderDelete " + System.Convert.ToInt32(RiderID);
                // Success means only that the command ran without an exception. The number of
                // affected rows is not checked.
                dataLibrary.ExecuteNonQuery(CommandType.Text, strQuery);
                returnValue = true;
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
            return returnValue;
        }
        #endregion

    }
}
