/*
 * Reads, saves, deletes and lists dividend records by sending EXECUTE statements for spDividend
 * procedures through the shared DataLib. The database and owner prefix come from DBSettings for
 * the DataLib's current database. DividendMaster is the IDEMasterDAL face: it checks uniqueness
 * through DEMasterValidate with the Dividend master type and hands every other call to a new
 * internal Dividend built over the same DataLib. Every catch block rethrows, so the save and
 * delete paths either return true or pass the exception to the caller unchanged.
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
    public class DividendMaster: IDEMasterDAL
	{
		private	DataLib			dataLibrary = null;

		public DividendMaster(DataLib dataLib)
		{
			this.dataLibrary		= dataLib;
		}

        #region IDEMasterDAL Members

        /// <summary>
        /// Returns whatever DEMasterValidate.CheckUniqueValidation reports for the row under the
        /// Dividend master type; this class adds no checks of its own.
        /// </summary>
        public bool ValidateMaster(DataRow dividendRow)
        {
            DEMasterValidate deMasterValidate = null;

            try
            {
                deMasterValidate = new DEMasterValidate(this.dataLibrary);

                return deMasterValidate.CheckUniqueValidation(dividendRow, Shared.VMGold.MF.MFDEMasters.Dividend);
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

        public DataRow GetMasterRow(object dividendID)
        {
            Dividend dividend = null;

            try
            {
                dividend = new Dividend(this.dataLibrary);

                return dividend.GetMasterRow(dividendID);
            }
            catch
            {
                throw;
            }
            finally
            {
                dividend = null;
            }
        }

        public bool DeleteMaster(object dividendID)
        {
            Dividend dividend = null;

            try
            {
                dividend = new Dividend(this.dataLibrary);

                return dividend.DeleteMaster(dividendID);
            }
            catch
            {
                throw;
            }
            finally
            {
                dividend = null;
            }
        }

        public bool SaveMaster(DataRow dividendRow)
        {
            Dividend dividend = null;

            try
            {
                dividend = new Dividend(this.dataLibrary);

                return dividend.SaveMaster(dividendRow);
            }
            catch
            {
                throw;
            }
            finally
            {
                dividend = null;
            }
        }

        public DataTable GetMasterKeyData(string sortColumn)
        {
            Dividend dividend = null;

            try
            {
                dividend = new Dividend(this.dataLibrary);

                return dividend.GetMasterKeyData(sortColumn);
            }
            catch
            {
                throw;
            }
            finally
            {
                dividend = null;
            }
        }
        #endregion
    }

	internal class Dividend
	{
		private DataLib dataLibrary = null;
		internal Dividend(DataLib dataLib)
		{
			dataLibrary				= dataLib;
		}
		internal DataRow GetMasterRow(Object dividendID)
		{
			DataTable	dataTable	= null;
			DataRow		dataRow		= null;

			try
			{
				// The ID is converted to int and appended as a literal, so it must be convertible
				// (a non-numeric string throws FormatException); for example, ID "42" sends "...
				// .spDividendGetRow 42".
				dataTable			= this.dataLibrary.GetDataTable(@" EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDividendGetRow " + Convert.ToInt32(dividendID));

				// When no row matches, a new detached row with the result's columns is returned
				// instead of null, so callers always get the record schema.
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
		internal bool DeleteMaster(Object dividendID)
		{
			string SPCommand			= "";
			bool   result				= false;

			try
			{
				SPCommand				= "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDividendDelete " + Convert.ToInt32(dividendID);

				// Success means only that no exception came back; the number of rows affected is
				// not checked, so deleting a missing ID still returns true.
				this.dataLibrary.ExecuteNonQuery(CommandType.Text,SPCommand);
				
				result					= true;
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
			return result;
		}
		internal bool SaveMaster(DataRow dividendRow)
		{
			StringBuilder	sqlScript			= null;
			bool			result				= false;
			int				code;
			IDbDataParameter[] parameters		= null;

			try
			{
				sqlScript						= new StringBuilder();

				//Chceck the table's primary key for insert / update
				if (dividendRow["DiviID"] == System.DBNull.Value)
				{
					// A DBNull key is sent to the procedure as 0; any other value must be
					// convertible to int.
					code						= 0;
				}
				else
				{
					code						= Convert.ToInt32( dividendRow["DiviID"] );
				}

				sqlScript.Append( "EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDividendSave " ); 
				// The literal 1 is always passed as the procedure's last argument. The named
				// placeholders must match the names given to the eight parameters below, and
				// SqlClient binds them by name.
				sqlScript.Append( "@code, @fundID, @recoDate, @diviRate, @corpDiviRate, @diviAmou, @corpDiviAmou, @modiBy, 1" );

				parameters						= new IDbDataParameter[8];

				parameters[0] = new SqlParameter("@code", SqlDbType.Int);
				parameters[0].Value = code;

				parameters[1] = new SqlParameter("@fundID", SqlDbType.Int);
				// FundID, RecoDate, DiviRate and CorpDiviRate are converted eagerly, so a DBNull
				// in any of them throws InvalidCastException before the statement runs.
				parameters[1].Value = Convert.ToInt32( dividendRow["FundID"] );

				parameters[2] = new SqlParameter("@recoDate", SqlDbType.VarChar);
				// The record date travels as VarChar text produced by
				// DateLibrary.ConvertDateToInternational, not as a DateTime value.
				parameters[2].Value = DateLibrary.ConvertDateToInternational(Convert.ToDateTime( dividendRow["RecoDate"] ));

				parameters[3] = new SqlParameter("@diviRate", SqlDbType.Decimal);
				parameters[3].Value = Convert.ToDecimal( dividendRow["DiviRate"] );

				parameters[4] = new SqlParameter("@corpDiviRate", SqlDbType.Decimal);
				parameters[4].Value = Convert.ToDecimal( dividendRow["CorpDiviRate"] );

				// The two amounts and ModiBy get no SqlDbType, so SqlClient infers the type from
				// each value, and a DBNull passes through as SQL NULL.
				parameters[5] = new SqlParameter();
				parameters[5].ParameterName = "@diviAmou";
				parameters[5].Value = dividendRow["DiviAmou"];

				parameters[6] = new SqlParameter();
				parameters[6].ParameterName = "@corpDiviAmou";
				parameters[6].Value = dividendRow["CorpDiviAmou"];

				parameters[7] = new SqlParameter();
				parameters[7].ParameterName = "@modiBy";
				parameters[7].Value = dividendRow["ModiBy"];

				this.dataLibrary.ExecuteNonQuery(CommandType.Text,sqlScript.ToString(), parameters);//spDividendSave
				
				result											= true;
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
				sqlScript										= null;
				parameters										= null;
			}
			return result;
		}
		internal DataTable GetMasterKeyData(string orderByColumn)
		{
			DataTable	dataTable		= null;
			string		sortColumn		= "";
			try
			{
				// A blank column name sends an empty quoted string. Otherwise the name is
				// bracketed and quoted with single quotes doubled; for example, "Fund's Rate"
				// becomes '[Fund''s Rate]'. A null argument throws on Trim.
				sortColumn				= orderByColumn.Trim() != "" ? "'["+orderByColumn.Replace("'", "''")+"]'" : "''";

				dataTable				= this.dataLibrary.GetDataTable(@"EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDividendGetKeyRows " + sortColumn);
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
