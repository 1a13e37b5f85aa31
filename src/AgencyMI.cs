/*
 * Reads, saves and deletes agency records by building calls to stored procedures in the
 * application database, with the database and owner names taken from DBSettings and the DataLib
 * passed in. Key rows and single rows come back through DataLib.GetDataTable. A save runs
 * spSaveAgency with typed parameters inside a transaction on a connection obtained from DataLib. A
 * delete first looks for policies that point at the agency and refuses with a dependency error if
 * any exist. SaveMaster and DeleteMaster return true whenever they return, and failures reach the
 * caller as exceptions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    class AgencyMI
    {
        /// <summary>
        /// Every method reads DBInUse and runs its queries through this; the default constructor
        /// leaves it null, so the data methods need the DataLib constructor or they fail on the
        /// first DBInUse read.
        /// </summary>
        DataLib dataLibrary = null;

        /// <summary>
        /// Default Constructor
        /// </summary>
        internal AgencyMI()
        { }

        /// <summary>
        /// Constructor with agruments
        /// </summary>
        /// <param name="datalib"></param>
        internal AgencyMI(DataLib datalib)
        {
            this.dataLibrary = datalib;
        }

        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable retDataTable = null;
            // A non-blank column is put in brackets and the whole in quotes, with any quote
            // doubled so it stays one T-SQL literal: "Name" gives '[Name]', "a'b" gives '[a''b]',
            // and "" or "  " gives ''. The blank test trims but the bracketed text does not, so "
            // Name" gives '[ Name]'. A null argument throws here, before any database call.
            string	 orderByCol = "'" + (orderByColumn.Trim() != "" ? "[" + orderByColumn.Replace("'", "''") + "]": "")+ "'";

            try
            {
                // The order string is the procedure's only argument, and the table is returned
                // exactly as DataLib yields it.
                retDataTable = this.dataLibrary.GetDataTable("EXECUTE "+ DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+".spAgencyGetKeyRows " + orderByCol);
            }
            catch(SqlException)
            {
                throw;
            }
            catch(System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return retDataTable;
        }

        internal DataRow GetMasterRow(object AgencyID)
        {
            DataTable AgencyDataTable = null;
            DataRow retDataRow = null;

            try
            {
                // Convert.ToInt32 turns a null id into 0 and throws FormatException on non-numeric
                // text, so the procedure always receives an integer.
                AgencyDataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) +"."+DBSettings.DBObjectOwner+".spGetAgencyRow " + Convert.ToInt32(AgencyID));

                // With no match the caller gets a detached NewRow with the result's columns rather
                // than null, so it can be filled as a new record; with several rows only the first
                // is used.
                retDataRow = (AgencyDataTable.Rows.Count >= 1 ? AgencyDataTable.Rows[0] : AgencyDataTable.NewRow());
            }
            catch(SqlException)
            {
                throw;
            }
            catch(System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return retDataRow;
        }

        internal bool SaveMaster(DataRow AgencyRow)
        {
            bool retVal = false;

            string strSP = "";
            IDbTransaction iTransaction = null;
            IDbConnection iConnection = null;
            IDbDataParameter[] paramArray;

            try
            {
                strSP = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSaveAgency";
                iConnection = this.dataLibrary.GetConnection();
                // The transaction is begun on the connection DataLib hands out, and the procedure
                // runs inside it, so the Commit or Rollback below decides whether the save stands.
                iTransaction = iConnection.BeginTransaction();
                // Nine typed parameters are read from the row by column name, so a missing column
                // throws ArgumentException before the procedure runs; the Char and VarChar sizes
                // of 3, 12, 25 and 15 bound what is sent.
                paramArray = new IDbDataParameter[9];
                paramArray[0] = new SqlParameter("@InsuID", System.Data.SqlDbType.Int);
                paramArray[0].Value = AgencyRow["InsuID"];

                paramArray[1] = new SqlParameter("@AgenInit", System.Data.SqlDbType.Char, 3);
                paramArray[1].Value = AgencyRow["AgenInit"];

                paramArray[2] = new SqlParameter("@AgenCode", System.Data.SqlDbType.VarChar, 12);
                paramArray[2].Value = AgencyRow["AgenCode"];
                
                paramArray[3] = new SqlParameter("@AgenType", System.Data.SqlDbType.SmallInt);
                paramArray[3].Value = AgencyRow["AgenType"];
                
                paramArray[4] = new SqlParameter("@AgenName", System.Data.SqlDbType.VarChar, 25);
                paramArray[4].Value = AgencyRow["AgenName"];
                
                paramArray[5] = new SqlParameter("@AgenShorName", System.Data.SqlDbType.VarChar, 15);
                paramArray[5].Value = AgencyRow["AgenShorName"];

                paramArray[6] = new SqlParameter("@LiceReneDate", System.Data.SqlDbType.DateTime);
                paramArray[6].Value = AgencyRow["LiceReneDate"];
                
                paramArray[7] = new SqlParameter("@ModiBy", System.Data.SqlDbType.SmallInt);
                paramArray[7].Value = AgencyRow["ModiBy"];
                
                paramArray[8] = new SqlParameter("@AgenID", System.Data.SqlDbType.Int);
                paramArray[8].Value = AgencyRow["AgenID"];

                this.dataLibrary.ExecuteNonQuery(iTransaction, CommandType.StoredProcedure, strSP, paramArray);
                // Commit follows ExecuteNonQuery, so retVal becomes true only for a committed
                // save.
                iTransaction.Commit();
                retVal = true;
            }
            catch(SqlException)
            {
                // Rollback runs only if BeginTransaction succeeded; if GetConnection or
                // BeginTransaction threw, there is no transaction to undo.
                if(iTransaction != null)
                    iTransaction.Rollback();

                throw;
            }
            catch(System.Data.OleDb.OleDbException)
            {
                if(iTransaction != null)
                    iTransaction.Rollback();

                throw;
            }
            catch
            {
                if(iTransaction != null)
                    iTransaction.Rollback();

                throw;
            }
            finally
            {
                paramArray = null;

                // Disposing here releases the transaction after either Commit or Rollback.
                if(iTransaction != null)
                    iTransaction.Dispose();
            }

            return retVal;
        }

        internal bool DeleteMaster(object AgencyID)
        {
            bool retVal = false;
            ErrorCollection errorList = null;
            string strSP = "";
            string errMessage	=	"";
                
            #region Displaying a dependency error
            string tableName	=	"";
            #endregion
            DataTable dltDependency;

            try
            {
                strSP = "Execute " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spAgencyDelete " + Convert.ToInt32(AgencyID);

                errorList = new ErrorCollection();
                #region Checking the Dependent Tables and displaying the appropriate error message
               
                // Any UXpolicy row whose AgenID matches counts as a dependency; the id is
                // converted as in GetMasterRow, so a null id checks agency 0.
                dltDependency	=	this.dataLibrary.GetDataTable("Select PoliKey from " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"UXpolicy Where AgenID = " + Convert.ToInt32(AgencyID));
                if(dltDependency.Rows.Count > 0)
                {
                    tableName	= "Agency";
                    errMessage	= "Agency has Policies.\n Delete Policies related to this Agency first.";
                    // The error carries type DBDependencyExist, Error severity, code 0, the table
                    // name "Agency" and the message above.
                    errorList.Add(new Error(ErrorTypes.DBDependencyExist, SeverityTypes.Error, 0, tableName , errMessage));
                }
                if(errorList != null)
                {
                    // Throwing here, before the delete below, leaves the agency untouched while
                    // policies exist; the exception carrying the error list passes through the
                    // catch blocks to the caller.
                    if(errorList.Filter(ErrorTypes.DBDependencyExist).Count > 0)
                    {
                        throw new Bralerio.AppServices.Exception.Exception(errorList);
                    }
                }
                #endregion

                // Runs the spAgencyDelete text built earlier, only once the dependency check has
                // passed.
                this.dataLibrary.ExecuteNonQuery(CommandType.Text, strSP);
                retVal = true;
            }
            catch(SqlException)
            {
                throw;
            }
            catch(System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return retVal;
        }
    }
}
