/*
 * Handles brokerage commission records through spBrokerage procedures, building each EXECUTE text
 * by hand and sending it through the DataLib given at construction. Single rows and key rows come
 * back as DataTable data, and saves flatten the row into a positional argument list. The lookup
 * view turns a DBParameters collection into literals whose form depends on each value's runtime
 * type, using IsNumericType to decide which values go unquoted. Delete and save return true
 * whenever they return, and errors pass to the caller unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for Brokerage.
	/// </summary>
	class Brokerage
	{
		private DataLib dataLibrary = null;
		internal Brokerage(DataLib dataLib)
		{
			this.dataLibrary = dataLib;
		}

		/// <summary>
		/// Gives the brokerage master detail
		/// </summary>
		/// <param name="brokCommID">The BrokCommID as the key</param>
		/// <returns>A data row containing records for Brokerage table</returns>
		internal DataRow GetMasterRow(object brokCommID)
		{
			DataTable brokerageDataTable = null;
			DataRow retDataRow = null;

			/* Exec spBrokerageGetRow 3 */
			try
			{
				// A null id becomes 0 through Convert.ToInt32.
				brokerageDataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBrokerageGetRow " + Convert.ToInt32(brokCommID));

				// No match yields a detached NewRow with the result's columns instead of null.
				retDataRow = ( brokerageDataTable.Rows.Count >= 1 ? brokerageDataTable.Rows[0] : brokerageDataTable.NewRow() );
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

		/// <summary>
		/// Deletes the record from Brokerage
		/// </summary>
		/// <param name="brokCommID">The brokCommID which has to be deleted</param>
		/// <returns>A boolean Indicating delete or not</returns>
		internal bool DeleteMaster(object brokCommID) 
		{
			string strSP = "";

			bool retVal	=	false;

			try
			{
				strSP = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBrokerageDelete " + Convert.ToInt32(brokCommID);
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

		/// <summary>
		/// Saves the Brokerage master detail
		/// </summary>
		/// <param name="brokerageRow">Data row containing the Brokerage record</param>
		/// <returns>A boolean Indicating saved or not</returns>
		internal bool SaveMaster(DataRow brokerageRow)
		{
			StringBuilder strBuild	= null;
			bool retVal				= false;

			int	brokCommID = 0;

			try 
			{
				strBuild = new StringBuilder();
				// A DBNull id becomes 0; it is the first argument of spBrokerageSave.
				brokCommID = ( brokerageRow["brokCommID"] == System.DBNull.Value ? 0 : Convert.ToInt32(brokerageRow["brokCommID"]) );

				strBuild.Append("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBrokerageSave " + brokCommID + ",");
				// The title passes through StringLibrary.ConvertToEscapeQuote with quote
				// characters as arguments and is appended as returned, with no quotes added here.
				strBuild.Append(StringLibrary.ConvertToEscapeQuote(Convert.ToString(brokerageRow["Title"]), "'", "'") + ",");
				// BrokType, FundID, OffeType and UserId are converted without null checks, so a
				// DBNull in any of them throws InvalidCastException before the call.
				strBuild.Append(Convert.ToInt32(brokerageRow["BrokType"]) + ",");
				strBuild.Append(Convert.ToInt32(brokerageRow["FundID"]) + ",");
				strBuild.Append(Convert.ToInt32(brokerageRow["OffeType"]) + ",");
				// OffeReceID goes through DBLibrary.IsNull with "null" as the fallback, and its
				// text is written without quotes.
				strBuild.Append(Convert.ToString(DBLibrary.IsNull(brokerageRow["OffeReceID"], typeof(int), "null")) + ",");
				strBuild.Append(Convert.ToInt32(brokerageRow["UserId"]));				

				this.dataLibrary.ExecuteNonQuery(CommandType.Text, strBuild.ToString());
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
			finally
			{
				strBuild = null;
			}

			return retVal;
		}

		internal DataTable GetMasterKeyData(string orderByColumn)
		{
			DataTable retDataTable = null;
			string	 orderByCol = "";

			try
			{
				// Non-blank input becomes a quoted, bracketed literal with inner quotes doubled,
				// so "Title" gives '[Title]'; blank input sends ''.
				orderByCol = (orderByColumn.Trim() != "" ? "'[" + orderByColumn.Replace("'", "''") + "]'" : "''");
				retDataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBrokerageGetKeyRow " + orderByCol);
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

		internal DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
		{
			DataSet retDataSet = null;
			string parameterString = "";

			try
			{
				// constructing the parameter for the stored procedure to be called
				foreach(DBParameter param in parameters)
				{
					// param.Value must not be null here, because GetType would throw; DBNull
					// values are handled below.
					Type dataType = param.Value.GetType();

					if( (dataType == typeof(System.DateTime)) || (dataType == typeof(System.String)) )
					{
						// A DateTime is written in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss)
						// and a string as it is; both are quoted with inner quotes doubled.
						parameterString = parameterString + 
							"'" + (dataType == typeof(System.DateTime) ? ((DateTime)param.Value).ToString("s") : param.Value.ToString()).Replace("'", "''") + "'";
					}
					else if( IsNumericType(dataType) || (dataType == typeof(System.DBNull)) )
					{
						// Numbers go in unquoted through ToString, and DBNull becomes the keyword
						// NULL.
						parameterString += (dataType == typeof(System.DBNull) ? "NULL" : param.Value.ToString());
					}
					else
					{
						// Any other type, such as bool or char, is quoted, so true becomes 'True'.
						parameterString += "'" + Convert.ToString(param.Value).Replace("'", "''") + "'";
					}

					// Each value is followed by a comma; for "it's", 12 and DBNull the string
					// becomes 'it''s',12,NULL once the trim below runs.
					parameterString += ",";
				}

				// Drops the final comma; with an empty collection the string is empty and
				// Substring(0, -1) throws ArgumentOutOfRangeException.
				parameterString = parameterString.Substring(0,parameterString.Length - 1);

				retDataSet = this.dataLibrary.ExecuteDataset(CommandType.Text, "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBrokerageGetLookUp " + parameterString);
				// The first result table is renamed Fund, so the procedure must return at least
				// one table or the indexing throws.
				retDataSet.Tables[0].TableName = "Fund";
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

			return retDataSet;
		}

		/// <summary>
		/// Counts the eleven built-in integer and floating-point types as numeric; bool, char and
		/// every other type fall to the quoted branch.
		/// </summary>
		private static bool IsNumericType(Type dataType)
		{
			return dataType == typeof(System.Byte) || dataType == typeof(System.SByte)
				|| dataType == typeof(System.Int16) || dataType == typeof(System.UInt16)
				|| dataType == typeof(System.Int32) || dataType == typeof(System.UInt32)
				|| dataType == typeof(System.Int64) || dataType == typeof(System.UInt64)
				|| dataType == typeof(System.Decimal) || dataType == typeof(System.Double)
				|| dataType == typeof(System.Single);
		}
	}
}
