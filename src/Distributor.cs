/*
 * Reads, saves and checks distributor master records through stored procedures run by the shared
 * DataLib. GetMasterKeyData and GetMasterRow build EXECUTE texts, and GetMasterRow falls back to a
 * blank row of the same schema when nothing is found. SaveMaster sends the row to
 * spDistributorSave and throws if the procedure returns a message. Only after that does it write
 * the AMC mappings through SaveEmpanelledAMC, using the ID the procedure left in its output
 * parameter. DeleteMaster runs spDistributorTransactionCount inside its own transaction and
 * commits only when no message comes back.
 */
using System;
using System.Data;
using SqlClient = System.Data.SqlClient;
using DataLib = Bralerio.Shared.DataAccess.DataLib;
using AppException = Bralerio.AppServices.Exception;
using AppErrorTypes = Bralerio.AppServices.Exception.ErrorTypes;
using AppErrorSeverityTypes = Bralerio.AppServices.Exception.SeverityTypes;
using DBSettings = Bralerio.Shared.VMGold.DBSettings;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for Distributor.
	/// </summary>
	internal class Distributor 
	{
		/// <summary>
		/// Set once in the constructor, this supplies the database name through DBInUse and runs
		/// every command in the class.
		/// </summary>
		DataLib		dataLibrary		= null;
		
		#region Constructor
		internal Distributor(DataLib dataLib)
		{
			dataLibrary	= dataLib; 
		}
		#endregion

		#region Methods 
		internal DataTable GetMasterKeyData(string orderByColumn)
		{
			DataTable	resultKeyTable	= null;
			string		orderBy			= "";

			try
			{
				// A non-blank column name is wrapped in brackets, its single quotes are doubled,
				// and the result is quoted as a string argument: "DistName" becomes '[DistName]',
				// and a blank or all-space name becomes ''. The untrimmed name is what gets
				// bracketed, and a null orderByColumn throws on Trim.
				orderBy = "'" + (orderByColumn.Trim() != "" ? "[" + orderByColumn.Replace("'", "''") + "]" : "") + "'";

				resultKeyTable	= dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDistributorGetKeyRows "+orderBy);

			}
			catch (SqlClient.SqlException)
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
			return resultKeyTable;
		}

		internal DataRow GetMasterRow(object distributorID)
		{
			DataTable	resultTable	= null;
			DataRow		resultRow	= null;

			try
			{
				// The ID passes through Convert.ToInt32 before it is appended, so only a number
				// reaches the command text; a non-numeric value throws before anything runs.
				resultTable				= dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDistributorGetRow "+Convert.ToInt32(distributorID));
				// When no row comes back, NewRow returns an empty row with the result's columns,
				// and that row is not added to the table.
				resultRow				= resultTable.Rows.Count >= 1 ? resultTable.Rows[0] : resultTable.NewRow();

			}
			catch (SqlClient.SqlException)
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
			return resultRow;
		}

		#region SaveMaster 
		/// <summary>
		/// Writes the distributor row through spDistributorSave and then its AMC mappings. It
		/// returns true once both finish; any failure is rethrown, so callers never receive false.
		/// </summary>
		internal bool SaveMaster(DataRow distributorRow)
		{
			bool	returnValue		= false;
			int		distributorID	= 0;
			string	procedureName	= "";
			string	message			= ""; 
			SqlClient.SqlParameter[] parameterList= null;
			AppException.ErrorCollection errors	= null;

			try
			{       
					procedureName	= DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDistributorSave ";
					parameterList	= new SqlClient.SqlParameter[16];
					errors			= new AppException.ErrorCollection();

					// A DBNull DistID is sent as 0. The parameter is input-output, and its value
					// after the call, not this local, is the ID used for the mappings.
					distributorID			= (distributorRow["DistID"] == DBNull.Value ? 0 : Convert.ToInt32(distributorRow["DistID"]));
					parameterList[0]		= new SqlClient.SqlParameter("@distributorName", SqlDbType.VarChar, 50);
					parameterList[0].Value	= distributorRow["DistName"]; 
					parameterList[1]		= new SqlClient.SqlParameter("@distributorCode", SqlDbType.VarChar, 5);
					parameterList[1].Value	= distributorRow["DistCode"]; 
					parameterList[2]		= new SqlClient.SqlParameter("@arn", SqlDbType.VarChar, 25);
					parameterList[2].Value	= distributorRow["ARN"]; 
					parameterList[3]		= new SqlClient.SqlParameter("@validUpto", SqlDbType.DateTime);
					parameterList[3].Value	= distributorRow["ValiUpto"]; 
					parameterList[4]		= new SqlClient.SqlParameter("@userID", SqlDbType.Int); 
					parameterList[4].Value	= distributorRow["ModiBy"];
					parameterList[5]		= new SqlClient.SqlParameter("@distributorID", SqlDbType.SmallInt); 
					parameterList[5].Direction= ParameterDirection.InputOutput;
					parameterList[5].Value	= distributorID; 
					#region 7/7/2014  - 
					parameterList[6]		= new SqlClient.SqlParameter("@euin", SqlDbType.VarChar, 15);
					parameterList[6].Value	= distributorRow["EUIN"]; 
					parameterList[7]		= new SqlClient.SqlParameter("@shortName", SqlDbType.VarChar, 40);
					parameterList[7].Value	= distributorRow["ShortName"]; 
					parameterList[8]		= new SqlClient.SqlParameter("@initials", SqlDbType.VarChar, 3);
					parameterList[8].Value	= distributorRow["Initials"]; 
					
					#endregion

					// The procedure reports a refusal as text in this input-output parameter,
					// which is seeded with DBNull.
					parameterList[9]		= new SqlClient.SqlParameter("@message", SqlDbType.VarChar, 100);
					parameterList[9].Direction= ParameterDirection.InputOutput;
					parameterList[9].Value	= DBNull.Value;

					#region 14/9/2015 Added CCNo, Broker
					parameterList[10]		= new SqlClient.SqlParameter("@CCNo", SqlDbType.VarChar, 3);
					parameterList[10].Value	= distributorRow["CCNo"]; 
					parameterList[11]		= new SqlClient.SqlParameter("@ISACTIVE", SqlDbType.Bit);
					parameterList[11].Value	= distributorRow["ISACTIVE"];
					parameterList[12]		= new SqlClient.SqlParameter("@DPID", SqlDbType.VarChar, 40);
					parameterList[12].Value	= distributorRow["DPID"]; 
					parameterList[13]		= new SqlClient.SqlParameter("@ClieID", SqlDbType.VarChar, 40);
					parameterList[13].Value	= distributorRow["ClieID"]; 
					#endregion
					#region 03/04/2017 
					parameterList[14]		= new SqlClient.SqlParameter("@GSTRegNumb", SqlDbType.VarChar, 50);
					parameterList[14].Value	= distributorRow["GSTRegNumb"]; 
					parameterList[15]		= new SqlClient.SqlParameter("@PAN", SqlDbType.VarChar, 20);
					parameterList[15].Value	= distributorRow["PAN"]; 
					#endregion
					dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameterList);
					message		= Convert.ToString(parameterList[9].Value);
					// A non-empty message is added to errors, and the throw fires only if the
					// collection then holds a FormException entry. When it fires,
					// SaveEmpanelledAMC is skipped.
					if (message != "") 
						errors.Add(message);

					if (errors.Filter(AppErrorTypes.FormException).Count > 0) 
						throw new AppException.Exception(errors);
					#region 07/07/2014 - Save Mapping 
					// Runs after the main save, so it uses the distributor ID read back from
					// parameterList[5]; AMCIDs is a tilde-separated list.
					SaveEmpanelledAMC( Convert.ToString(distributorRow["AMCIDs"]), Convert.ToInt32(parameterList[5].Value));
					#endregion

				returnValue= true;
			}
			catch (AppException.Exception)
			{
				throw;
			}
			catch (SqlClient.SqlException)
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
				parameterList		= null;
				errors				= null;
			}
			return returnValue;
		}
		#endregion
        internal bool DeleteMaster(object distributorID)
        {
            bool returnValue = false;
            bool rollback = false;
            string procedureName = "";
            string message = "";
            IDbDataParameter[] parameterList = null;
            AppException.ErrorCollection errors = null;
            IDbTransaction transaction = null;
            IDbConnection connection = null;

            try
            {

                parameterList = new SqlClient.SqlParameter[2];
                errors = new AppException.ErrorCollection();

                procedureName = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDistributorTransactionCount ";
                parameterList[0] = new SqlClient.SqlParameter("@distributorID", SqlDbType.Int);
                parameterList[0].Value = Convert.ToInt32(distributorID);
                parameterList[1] = new SqlClient.SqlParameter("@message", SqlDbType.VarChar, 500);
                parameterList[1].Direction = ParameterDirection.InputOutput;
                parameterList[1].Value = DBNull.Value;
                connection=	dataLibrary.GetConnection();
                transaction		= connection.BeginTransaction();

                dataLibrary.ExecuteNonQuery(transaction, CommandType.StoredProcedure, procedureName, parameterList);
                message = Convert.ToString(parameterList[1].Value);
                if (message != "") errors.Add(message);
                if (errors.Filter(AppErrorTypes.FormException).Count > 0) throw
                        new AppException.Exception(errors);

                transaction.Commit();
                returnValue = true;
            }
            catch (AppException.Exception)
            {
                // Every catch sets rollback before rethrowing, so the finally block undoes the
                // transaction for any failure, including a thrown message.
                rollback = true;
                throw;
            }
            catch (SqlClient.SqlException)
            {
                rollback = true;
                throw;
            }
			catch (System.Data.OleDb.OleDbException)
			{
				rollback =true;
				throw;
			}
            catch
            {
                rollback = true;
                throw;
            }
            finally
            {
                // Rollback runs only after a failure, while the transaction is disposed and the
                // connection closed on every path.
                if (rollback)
                {
                    if (transaction != null) transaction.Rollback();
                }
                parameterList = null;
                if (transaction != null) transaction.Dispose();
                if (connection != null) connection.Close();
            }
            return returnValue;
        }

		#region 14/9/2015 Save MAPPING - 
		/// <summary>
		/// Saves one mapping per non-empty tilde-separated AMC ID through spEmpanalledAMCSave, then
		/// calls spEmpanalledAMCMappDelete once with the comma list of those IDs and the
		/// distributor ID. For "3~7~" it saves 3 and 7, skips the trailing empty entry, and sends
		/// '0,3,7'.
		/// </summary>
		private void SaveEmpanelledAMC(string AMCIDs, int distributorID)
		{
			string procedureName	= string.Empty;
			string sqlText			= string.Empty;
			SqlClient.SqlParameter[] parameterList= null;
			#region Format PassString ie AMCIDs-------
			string passString		= "";
			string[] arrAMCIDs;
			string AMCID;
			arrAMCIDs	= AMCIDs.Split('~');
			// The list starts with 0 so it is never empty; with no IDs, the delete procedure
			// receives '0'.
			passString	= "0,";
			#endregion
			try
			{   
				parameterList	= new SqlClient.SqlParameter[2];
				foreach( string str in arrAMCIDs )
				{
					AMCID	= str;
					if (AMCID != "")
					{
							#region passString ------
							passString +=	AMCID + ",";
							#endregion
							// New parameter objects are built on every pass. AMCID stays a string
							// and is converted to Int when the command runs, so a non-numeric
							// entry fails that call.
							parameterList[0]		= new SqlClient.SqlParameter("@distID", SqlDbType.Int);
							parameterList[1]		= new SqlClient.SqlParameter("@amcID", SqlDbType.Int);
							parameterList[0].Value	= distributorID;
							parameterList[1].Value	= AMCID;
							procedureName	= DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spEmpanalledAMCSave ";
							dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameterList);
					  }

				}
				// Removes the comma the loop leaves at the end, turning '0,3,7,' into '0,3,7'.
				passString = passString.TrimEnd(',');
				// Single quotes are doubled before the list is quoted into the command text, and
				// the distributor ID is appended as a number.
				sqlText	=	DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."
					+ DBSettings.DBObjectOwner + ".spEmpanalledAMCMappDelete  '" + passString.Replace("'", "''") + "'," + distributorID;
				   dataLibrary.ExecuteNonQuery(CommandType.Text,sqlText);
		
			}
			catch (SqlClient.SqlException)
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
		}
		#endregion
		#endregion
    }
}
