/*
 * Reads, deletes and saves bonus records by sending EXECUTE text for the spBonus procedures
 * through the DataLib given at construction, with the database and owner names from DBSettings.
 * Row and key-row reads return what GetDataTable yields. The save flattens the row into a
 * comma-separated argument list built with a StringBuilder. Delete and save return true whenever
 * they return and pass every exception up unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for Bonus.
	/// </summary>
	class Bonus
	{
		DataLib dataLibrary = null;
		internal Bonus(DataLib dataLib)
		{
			this.dataLibrary = dataLib;
		}

		/// <summary>
		/// Gives the bonus master detail
		/// </summary>
		/// <param name="bonusID">The bonus id as the key</param>
		/// <returns>A data row containing records for Bonus table</returns>
		internal DataRow GetMasterRow(object bonusID)
		{
			DataTable bonusDataTable = null;
			DataRow retDataRow = null;

			/* Exec spBonusGetRow 3 */
			try
			{
				// A null bonusID becomes 0 through Convert.ToInt32, and non-numeric text throws
				// before the query runs.
				bonusDataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBonusGetRow " + Convert.ToInt32(bonusID));

				// An empty result yields a detached NewRow with the table's columns instead of
				// null.
				retDataRow = ( bonusDataTable.Rows.Count >= 1 ? bonusDataTable.Rows[0] : bonusDataTable.NewRow() );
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
		/// Deletes the record from Bonus
		/// </summary>
		/// <param name="bonusID">The bonus which has to be deleted</param>
		/// <returns>A boolean Indicating delete or not</returns>
		internal bool DeleteMaster(object bonusID) 
		{
			string strSP = "";

			bool retVal	=	false;

			try
			{
				strSP = "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBonusDelete " + Convert.ToInt32(bonusID);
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
		/// Saves the Bonus master detail
		/// </summary>
		/// <param name="bonusRow">Data row containing the Bonus record</param>
		/// <returns>A boolean Indicating saved or not</returns>
		internal bool SaveMaster(DataRow bonusRow)
		{
			StringBuilder strBuild	= null;
			bool retVal				= false;

			int	bonusID = 0;

			try 
			{
				strBuild = new StringBuilder();
				// A DBNull BonuID becomes 0, which is sent as the next-to-last argument.
				bonusID = ( bonusRow["BonuID"] == System.DBNull.Value ? 0 : Convert.ToInt32(bonusRow["BonuID"]) );

				strBuild.Append("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBonusSave ");
				// The arguments go in this order: FundID, the two ratio values, the quoted
				// RecoDate, ModiBy, the bonus id and a fixed 1. The first three and ModiBy pass
				// through DBLibrary.IsNull with typeof(int) before conversion.
				strBuild.Append(Convert.ToInt32(DBLibrary.IsNull(bonusRow["FundID"], typeof(int))) + ",");
				strBuild.Append(Convert.ToInt32(DBLibrary.IsNull(bonusRow["BonuRatiFirsValu"], typeof(int))) + ",");
				strBuild.Append(Convert.ToInt32(DBLibrary.IsNull(bonusRow["BonuRatiSecoValu"], typeof(int))) + ", '");
				// RecoDate has no null check, so Convert.ToDateTime throws InvalidCastException on
				// DBNull; the text from DateLibrary.ConvertDateToInternational is wrapped in
				// single quotes.
				strBuild.Append(DateLibrary.ConvertDateToInternational(Convert.ToDateTime(bonusRow["RecoDate"])) + "',");
				// ModiBy is converted to decimal, not int. With FundID 5, ratios 2 and 1, ModiBy 3
				// and a DBNull BonuID, the text ends with spBonusSave 5,2,1, '<date>',3,0, 1.
				strBuild.Append(Convert.ToDecimal(DBLibrary.IsNull(bonusRow["ModiBy"], typeof(int))) + "," + bonusID + ", 1");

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
				// A non-blank column is bracketed and quoted with inner quotes doubled, so "Fund"
				// becomes '[Fund]', while blank or all-space input sends ''; a null argument
				// throws NullReferenceException.
				orderByCol = (orderByColumn.Trim() != "" ? "'[" + orderByColumn.Replace("'", "''") + "]'" : "''");
				retDataTable = this.dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "."+DBSettings.DBObjectOwner+"."+"spBonusGetKeyRows " + orderByCol);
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
	}
}
