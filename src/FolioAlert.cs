/*
 * Manages folio alert records and supplies the folio and fund lookup lists used to fill them in.
 * Each record ties a fund and folio to StopLossAt and BookProfAt levels plus email, SMS and phone
 * flags. FolioAlertMaster implements IDEMasterDALNew by creating a new FolioAlert over the shared
 * DataLib per call and returning its result; ValidateMaster always returns false and
 * FilterParameters is a null stub. FolioAlert runs spFolioAlert procedures through DataLib. Save
 * reads an output message and can raise an application exception, and delete runs inside its own
 * transaction on a connection it closes itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for FolioAlert.
	/// </summary>
	public class FolioAlertMaster : IDEMasterDALNew
	{
		private	DataLib dataLibrary = null;

		public FolioAlertMaster(DataLib dataLib)
		{
			this.dataLibrary		= dataLib;
		}
		#region IDEMasterDAL Members
		public DataSet GetLookUpViewData(DBParameters parameters)
		{
			FolioAlert folioAlert = null;

			try
			{
				folioAlert	= new FolioAlert(this.dataLibrary);

				return folioAlert.GetLookUpViewData(parameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				folioAlert = null;
			}
		}
	
		public DBParameters FilterParameters
		{
			get
			{
				return null;
			}
			set
			{
				//No implementation
			}
		}

		public bool ValidateMaster(System.Data.DataRow masterRow)
		{
			return false;
		}

		public DataRow GetMasterRow(object folioAlertID)
		{
			FolioAlert folioAlert			= null;

			try
			{
				folioAlert					= new FolioAlert(this.dataLibrary);

				return folioAlert.GetMasterRow(folioAlertID);
			}
			catch
			{
				throw;
			}
			finally
			{
				folioAlert					= null;
			}
		}

		public bool DeleteMaster(object folioAlertID)
		{
			FolioAlert		folioAlert		= null;
			
			try
			{
				folioAlert					= new FolioAlert(this.dataLibrary);

				return folioAlert.DeleteMaster(folioAlertID);
			}
			catch
			{
				throw;
			}
			finally
			{
				folioAlert					= null;
			}
		}
		
		public bool SaveMaster(DataRow folioAlertRow)
		{
			FolioAlert folioAlert					= null;
			
			try
			{
				folioAlert							= new FolioAlert(this.dataLibrary);

				return folioAlert.SaveMaster(folioAlertRow);
			}
			catch
			{
				throw;
			}
			finally
			{
				folioAlert							= null;
			}
		}

		public DataTable GetMasterKeyData(string sortColumn)
		{
			FolioAlert folioAlert							= null;
			
			try
			{
				folioAlert							= new FolioAlert(this.dataLibrary);

				return folioAlert.GetMasterKeyData(sortColumn);
			}
			catch
			{
				throw;
			}
			finally
			{
				folioAlert							= null;
			}
		}
		#endregion
	}

	public class FolioAlert
	{
		private DataLib dataLibrary = null;

		public FolioAlert(DataLib dataLib)
		{
			this.dataLibrary				= dataLib;
		}
		
		internal DataTable GetMasterKeyData(string orderByColumn)
		{
			DataTable dataTable					= null;
			string    sortColumn				= "";
			try
			{
				// Always yields a quoted literal: '' for a blank name, otherwise the bracketed
				// name with single quotes doubled; for example, "Fund ID" becomes '[Fund ID]'.
				sortColumn	    = "'" + (orderByColumn.Trim() != "" ? "[" + orderByColumn.Replace("'", "''") + "]" : "") + "'" ;

				dataTable		= this.dataLibrary.GetDataTable(@"EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFolioAlertGetKeyRows " + sortColumn);	

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			return dataTable;

		}

		internal DataRow GetMasterRow(Object folioAlertID)
		{
			DataTable dataTable			= null;
			DataRow   dataRow			= null;

			try
			{
				dataTable				= this.dataLibrary.GetDataTable(@"EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."  + DBSettings.DBObjectOwner + ".spFolioAlertGetRow " +Convert.ToInt32(folioAlertID));

				// Unknown IDs give a new detached row carrying the result's columns, never null.
				dataRow					= dataTable.Rows.Count >=1 ? dataTable.Rows[0] : dataTable.NewRow();
			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			return dataRow;
		}
		
		internal bool SaveMaster(DataRow folioAlertRow)
		{
			bool result											= false ;

			int code											= 0;
			// The name keeps a trailing space and is run as CommandType.StoredProcedure with
			// parameters, whereas the other methods in this class send EXECUTE text.
			string SPName										= DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."  + DBSettings.DBObjectOwner + ".spFolioAlertSave "; 

			string errorMessage						= "";
		
			IDbDataParameter[] parameters					= null;
			ErrorCollection errors							= null;
			try
			{
				//Construct Parameters
				parameters							 = new IDbDataParameter[9];
				errors								 = new ErrorCollection();

				// A DBNull key is sent as 0 in @folioAlerID; any other value must be convertible
				// to int.
				if(folioAlertRow["FoliAlerID"]==System.DBNull.Value)
				{
					code								= 0;
				}
				else
				{
					code								= Convert.ToInt32( folioAlertRow["FoliAlerID"] );
				}

				parameters[0] = new SqlParameter("@fundID", SqlDbType.Int);
				// These column values are assigned as stored, without conversion, so a DBNull
				// reaches the procedure as NULL.
				parameters[0].Value = folioAlertRow["FundID"];

				parameters[1] = new SqlParameter("@folioID", SqlDbType.Int);
				parameters[1].Value = folioAlertRow["FoliID"];

				parameters[2] = new SqlParameter("@stopLossAt", SqlDbType.Decimal);
				parameters[2].Value = folioAlertRow["StopLossAt"];

				parameters[3] = new SqlParameter("@bookProfitAt", SqlDbType.Decimal);
				parameters[3].Value = folioAlertRow["BookProfAt"];

				parameters[4] = new SqlParameter("@isEmail", SqlDbType.Bit);
				parameters[4].Value = folioAlertRow["CommByEmai"];

				parameters[5] = new SqlParameter("@isSMS", SqlDbType.Bit);
				parameters[5].Value = folioAlertRow["CommBySMS"];

				parameters[6] = new SqlParameter("@isPhone", SqlDbType.Bit);
				parameters[6].Value = folioAlertRow["CommByPhon"];

				parameters[7] = new SqlParameter("@folioAlerID", SqlDbType.Int );
				parameters[7].Value = code;

				// @message is InputOutput with a 100-character limit and starts as NULL; the
				// procedure's text is read back from this parameter after execution.
				parameters[8] = new SqlParameter("@message", SqlDbType.VarChar,100); 
				parameters[8].Direction = ParameterDirection.InputOutput; 
				parameters[8].Value = DBNull.Value; 

				this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure,SPName, parameters);
					
				// Convert.ToString turns a NULL left in @message into an empty string, so nothing
				// is recorded in that case. A non-empty message is added to the collection, and
				// only if the collection then holds hard-type errors is the application exception
				// thrown and true not returned.
				errorMessage					= Convert.ToString(parameters[8].Value); 
	
				if(errorMessage != "")
				{
					errors.Add( errorMessage );
				}

				//Check for hard error only
				if(errors.Filter(ErrorTypes.Hard).Count>0)
				{
					//Throw
					throw new Bralerio.AppServices.Exception.Exception(errors);
				}

				//Save without error
				result = true;
				
			}
			catch(Bralerio.AppServices.Exception.Exception)
			{
				throw;
			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
			finally
			{
				parameters							= null;
			}
			return result;
		}

		internal bool DeleteMaster(Object folioAlertID)
		{
			bool   result				= false;
			bool   hasError             = false;
			string SPCMD				= "";
			IDbTransaction transaction = null;
			IDbConnection connection = null;

			try
			{
				connection				= this.dataLibrary.GetConnection();
				// The delete runs on this transaction, so it is committed only if the statement
				// succeeds.
				transaction				= connection.BeginTransaction();
	
				SPCMD					= "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFolioAlertDelete " + Convert.ToInt32(folioAlertID);

				this.dataLibrary.ExecuteNonQuery(transaction, CommandType.Text, SPCMD);

				transaction.Commit();

				result					= true;
			}
			
			catch(SqlException)
			{
				// Each handler flags the failure before rethrowing so the finally block rolls the
				// transaction back. If BeginTransaction failed, the transaction is still null and
				// rollback is skipped.
				hasError			= true;
				throw;
			}
			catch(OleDbException)
			{
				hasError			= true;
				throw;
			}
			catch
			{
				hasError			= true;
				throw;
			}
			finally
				{
					if(hasError)
					{
						if(transaction!=null)
						{
							transaction.Rollback();
						}
					}
				transaction		= null;
				// Once a connection was obtained, it is closed on every path, after either commit
				// or rollback.
				if(connection!=null)
				{
					connection.Close();
				}
			}
			return result;
		}

		internal DataSet GetLookUpViewData(DBParameters parameters)
		{
			DataSet dataSet	= null;
			string  sqlParam	= "";

			try
			{
				//Configure Parameters
				foreach( DBParameter dbParam in parameters )
				{
					// Each value's runtime type chooses how it is written. Strings and DateTime
					// values (as sortable "s" text) are quoted with single quotes doubled, DBNull
					// becomes NULL and anything else uses ToString. A null Value throws here.
					Type type	= dbParam.Value.GetType();

					if(type==typeof(DateTime) || type==typeof(string))
						sqlParam	= sqlParam + "'" + (type==typeof(DateTime) ? ((DateTime)dbParam.Value).ToString("s") : dbParam.Value.ToString()).Replace("'", "''") + "'" ;
					else
						sqlParam	+= (type==typeof(DBNull) ? "NULL" : dbParam.Value.ToString());

					sqlParam		+= ",";
				}
				// Drops the trailing comma; for example, the values "O'Neil", 5 and DBNull give
				// 'O''Neil',5,NULL. At least one parameter is required, because an empty list
				// leaves an empty string and Substring then throws.
				sqlParam			= sqlParam.Substring(0, sqlParam.Length-1);

				dataSet					= this.dataLibrary.ExecuteDataset(CommandType.Text, @"EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spTransactionGetLookUp " + sqlParam);


				// The result must hold at least two tables; the first is renamed FolioData and the
				// second FundData so callers can find them by name.
				dataSet.Tables[0].TableName	= "FolioData";
				dataSet.Tables[1].TableName		= "FundData";

			}
			catch(SqlException)
			{
				throw;
			}
			catch(OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}

			return dataSet;
		}
	}
}
