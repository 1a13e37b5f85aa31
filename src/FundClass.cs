/*
 * Stores and retrieves fund class records through spFundClass procedures, sent as EXECUTE text on
 * the shared DataLib. FundClassMaster is the IDEMasterDAL entry point: it checks uniqueness
 * through DEMasterValidate under the fund class type and passes every other call to a new internal
 * FundClass built over the same DataLib. Deletion is guarded: a validation procedure returns a
 * count first, and any count above zero becomes a hard application error instead of a delete.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for FundClassMaster.
	/// </summary>
	public class FundClassMaster : IDEMasterDAL
	{
		private	DataLib dataLibrary = null;
		
		public FundClassMaster(DataLib dataLib)
		{
			this.dataLibrary = dataLib;
		}
		#region IDEMasterDAL Members

		/// <summary>
		/// Returns DEMasterValidate.CheckUniqueValidation's answer for the row under
		/// MFDEMasters.FundClassType; no other checks happen here.
		/// </summary>
		public bool ValidateMaster(DataRow fundClassRow)
		{
			DEMasterValidate deMasterValidate = null;

			try
			{
				deMasterValidate = new DEMasterValidate(this.dataLibrary);

				return deMasterValidate.CheckUniqueValidation(fundClassRow, Shared.VMGold.MF.MFDEMasters.FundClassType);
			}
			catch
			{
				throw;
			}
			finally
			{
				deMasterValidate = null;
			}
		}

		public DataRow GetMasterRow(Object fundClassID)
		{
			FundClass fundClass = null;

			try
			{
				fundClass = new FundClass(this.dataLibrary);

				return fundClass.GetMasterRow(fundClassID);
			}
			catch
			{
				throw;
			}
			finally
			{
				fundClass = null;
			}
		}

		public bool DeleteMaster(Object fundClassID)
		{
			FundClass fundClass = null;

			try
			{
				fundClass = new FundClass(this.dataLibrary);

				return fundClass.DeleteMaster(fundClassID);
			}
			catch
			{
				throw;
			}
			finally
			{
				fundClass = null;
			}
		}

		public bool SaveMaster(DataRow fundClassRow)
		{
			FundClass fundClass = null;

			try
			{
				fundClass = new FundClass(this.dataLibrary);

				return fundClass.SaveMaster(fundClassRow);
			}
			catch
			{
				throw;
			}
			finally
			{
				fundClass = null;
			}
		}

		public DataTable GetMasterKeyData(string sortColumn)
		{
			FundClass fundClass = null;

			try
			{
				fundClass = new FundClass(this.dataLibrary);

				return fundClass.GetMasterKeyData(sortColumn);
			}
			catch
			{
				throw;
			}
			finally
			{
				fundClass = null;
			}
		}
		#endregion
	}

	internal class FundClass
	{
		private DataLib dataLibrary = null;
		internal FundClass(DataLib dataLib)
		{
			dataLibrary			= dataLib;
		}
		internal DataRow GetMasterRow(Object fundClassID)
		{
			DataTable dataTable		= null;
			DataRow   dataRow		= null;
			
			try
			{
				dataTable			= this.dataLibrary.GetDataTable(@"EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundClassGetRow " + Convert.ToInt32(fundClassID));

				// An unknown ID yields a new detached row with the result's columns rather than
				// null.
				dataRow				= dataTable.Rows.Count >=1 ? dataTable.Rows[0] : dataTable.NewRow();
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
		/// <summary>
		/// Returns true only after the delete statement has run. Otherwise it throws, either the
		/// application exception for a positive count or the underlying database error.
		/// </summary>
		internal bool DeleteMaster(Object fundClassID)
		{
			StringBuilder	sqlScript			= null;
			ErrorCollection errorCollection		= null;
			bool			result				= false;
			int				recordCount			= 0;
			
			try
			{
				sqlScript						= new StringBuilder();

				errorCollection					= new ErrorCollection();

				sqlScript.Append("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundClassValidateDelete ");
				
				sqlScript.Append(Convert.ToInt32(fundClassID));

				// The validation procedure's scalar decides whether the delete may run. A null
				// scalar converts to 0 and lets the delete proceed, while DBNull makes
				// Convert.ToInt32 throw.
				recordCount						= Convert.ToInt32(this.dataLibrary.ExecuteScalar(CommandType.Text,sqlScript.ToString()));

				if(recordCount > 0)
				{
					// The hard error names the FundClasDesc field. Because it was just added, the
					// filter below is never empty, so this branch always throws.
					errorCollection.Add(new Error(ErrorTypes.Hard,SeverityTypes.Error,0,"FundClasDesc","Fund Class already exists.\nYou cannot delete it."));
					
					if(errorCollection.Filter(ErrorTypes.Hard).Count > 0)
					{
						throw new Bralerio.AppServices.Exception.Exception(errorCollection);
					}
				}
				else
				{			
					string SPCommand		= "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundClassDelete " + Convert.ToInt32(fundClassID);

					// Returns true once this statement runs without an exception; affected rows
					// are not checked.
					this.dataLibrary.ExecuteNonQuery(CommandType.Text,SPCommand);
					
					result					= true;
				}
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
				sqlScript								= null;
				errorCollection							= null;
			}
			return result;
		}
		internal bool SaveMaster(DataRow fundClassRow)
		{
			StringBuilder  sqlScript						= null;
			bool		   result							= false;
			int			   code;

			try
			{
				sqlScript									= new StringBuilder();
				
				// A DBNull key is sent as 0; any other value must be convertible to int.
				if(fundClassRow["FundClasID"] == System.DBNull.Value)
				{
					code = 0;
				}
				else
				{
					code = Convert.ToInt32(fundClassRow["FundClasID"]);
				}

				sqlScript.Append("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundClassSave " + code + ",");

				// Arguments are appended as literals in the order code, description, category. For
				// example, code 7 and category 3 give "... .spFundClassSave 7,<description>,3",
				// where the description is whatever StringLibrary.ConvertToEscapeQuote returns for
				// the text. A DBNull category throws InvalidCastException.
				sqlScript.Append(StringLibrary.ConvertToEscapeQuote(Convert.ToString(fundClassRow["FundClasDesc"]),"'","'") + ",");
				sqlScript.Append(Convert.ToInt32(fundClassRow["FundCateID"]));

				this.dataLibrary.ExecuteNonQuery(CommandType.Text,sqlScript.ToString());

				result										= true;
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
				sqlScript									= null;
			}
			return result;
		}
		internal DataTable GetMasterKeyData(string orderByColumn)
		{
			DataTable dataTable					= null;
			string sortColumn					= "";
			try
			{
				// A blank name sends ''. Otherwise the name goes in brackets inside single quotes
				// with embedded quotes doubled; for example, "Desc" becomes '[Desc]'.
				sortColumn						= orderByColumn.Trim() != "" ? "'["+orderByColumn.Replace("'", "''")+"]'" : "''";

				dataTable						= this.dataLibrary.GetDataTable(@"EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundClassGetKeyRow " + sortColumn);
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
	}

}
