/*
 * Checks a data-entry master row for duplicates before it is saved, running only the one check
 * chosen by the MFDEMasters value given to CheckUniqueValidation. The SIP, SWP and STP plan checks
 * call stored procedures that return a one-character flag in an input-output parameter. The fund
 * class, dividend and bonus checks run an EXECUTE text through ExecuteScalar and read a count. The
 * brokerage check reads a coded result from an output parameter. A failed check adds an error to
 * one collection, which is thrown as a single application exception, so callers learn the outcome
 * from whether an exception is raised.
 */
using System;
using System.Text;
using System.Data;
using SqlClient = System.Data.SqlClient;
using DataLib = Bralerio.Shared.DataAccess.DataLib;
using StringLib = Bralerio.Shared.StringLibrary;
using DateLibrary = Bralerio.Shared.DateLibrary;
using AppException = Bralerio.AppServices.Exception;
using AppErrorTypes = Bralerio.AppServices.Exception.ErrorTypes;
using AppErrorSeverityTypes = Bralerio.AppServices.Exception.SeverityTypes;
using MFCommon = Bralerio.Shared.VMGold.MF;
using DBSettings = Bralerio.Shared.VMGold.DBSettings;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for DEMasterValidate.
	/// </summary>
	internal class DEMasterValidate
	{
		/// <summary>
		/// These three fields hold the last flag read from spSipValidate, spSWPValidate and
		/// spSTPValidate respectively; the helper and CheckUniqueValidation both write the same
		/// value, and it stays on the instance between calls.
		/// </summary>
		string	sipMessage = "";
		string	swpMessage = "";
		string	stpMessage = "";
		/// <summary>
		/// Set once in the constructor, this supplies the database name through DBInUse and runs
		/// every command in the class; nothing checks it for null.
		/// </summary>
		DataLib		dataLibrary		= null;

		#region Constructor	
		/// <summary>
		/// Constructor
		/// </summary>
		internal DEMasterValidate(DataLib dataLib)
		{
			dataLibrary	= dataLib;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Runs the single check chosen by mfDEMaster and throws an AppException.Exception holding
		/// the errors if that check fails. A normal return means the check passed, and the value
		/// returned is false on every such path. An enum value not listed in the switch runs no
		/// check. Database exceptions from the helpers propagate unchanged.
		/// </summary>
		internal bool CheckUniqueValidation(DataRow masterRow, MFCommon.MFDEMasters mfDEMaster)
		{
			StringBuilder	procedureName	= null;
			AppException.ErrorCollection	errors	= null;
			bool			returnValue		= false;
			int				validationCount			= 0;
			int				sipID;
			int				swpID;
			int				stpID;
			int				fundClassID	=	0;

			try
			{
				procedureName	= new StringBuilder();
				errors			= new AppException.ErrorCollection();

				switch (mfDEMaster)
				{
					case MFCommon.MFDEMasters.SIPEntry:
						sipID = (masterRow["SIPID"] == DBNull.Value ? 0 : Convert.ToInt32(masterRow["SIPID"]));
						sipMessage = CheckDuplication(masterRow);
						// The plan procedures signal no duplicate with a single space in the
						// char(1) output, and any other value adds an error. These plan errors use
						// Message severity and ask whether to continue, while the other branches
						// use Window severity.
						if (sipMessage != " ")
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Message, 0, "SipVali", "Systematic Investment Plan details already exists.\n\nDo you want to continue?"));
						}
						break;
					case MFCommon.MFDEMasters.SWPEntry:
						swpID = (masterRow["SWPID"] == DBNull.Value ? 0 : Convert.ToInt32(masterRow["SWPID"]));
						swpMessage = CheckSWPDuplication(masterRow);
						if (swpMessage != " ")
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Message, 0, "SwpVali", "Systematic Withdrawal Plan details already exists.\n\nDo you want to continue?"));
						}
						break;
					case MFCommon.MFDEMasters.STPEntry:
						stpID = (masterRow["STPID"] == DBNull.Value ? 0 : Convert.ToInt32(masterRow["STPID"]));
						stpMessage = CheckSTPDuplication(masterRow);
						if (stpMessage != " ")
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Message, 0, "StpVali", "Systematic Transfer Plan details already exists.\n\nDo you want to continue?"));
						}
						break;
					case MFCommon.MFDEMasters.FundClassType:
						fundClassID = (masterRow["FundClasID"] == DBNull.Value ? 0 : Convert.ToInt32(masterRow["FundClasID"]));
						// Builds the text EXECUTE <db>.<owner>.spFundClassCheckUnique <escaped
						// description>,<category>,<class>, for example ending ",3,0" for a new
						// class in category 3. Convert.ToInt32 throws if FundCateID is DBNull.
						procedureName.Append("EXECUTE " + DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFundClassCheckUnique ");
						procedureName.Append(StringLib.ConvertToEscapeQuote(Convert.ToString(masterRow["FundClasDesc"]),"'","'") + ",");
						procedureName.Append(Convert.ToInt32(masterRow["FundCateID"])+",");
						// fundClassID is 0 for a new row, so the procedure can tell an insert from an
						// edit of the same class.
						procedureName.Append(fundClassID);
						// The scalar result is read as a count, and any value above zero is
						// treated as a duplicate description.
						validationCount = Convert.ToInt32(dataLibrary.ExecuteScalar(CommandType.Text,procedureName.ToString()));
						if (validationCount > 0)
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Window, 0, "FundClasDesc", "Fund Class Type already exists."));
						}
						break;
					case MFCommon.MFDEMasters.Dividend:
						validationCount = DividendCheckUnique(masterRow);
						if (validationCount > 0)
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Window, 0, "RecoDate", "Record already exists for this date."));
						}
						break;
					case MFCommon.MFDEMasters.Bonus:
						validationCount = BonusCheckUnique(masterRow);
						if (validationCount > 0)
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Window, 0, "RecoDate", "Bonus Ratio already exists on this date."));
						}
						break;
					case MFCommon.MFDEMasters.BrokerageEntry:
						validationCount = BrokerageCheckUnique(masterRow);
						// The brokerage procedure returns a code rather than a count. A result of
						// 1 flags the title, while 2 and 3 both report a duplicate combination but
						// attach it to AMC and Title respectively. A result of 0, or any other
						// value, adds no error.
						if(validationCount == 1)
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Window, 0, "Title", "Brokerage Title already exists."));
						}
						else if(validationCount == 2)
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Window, 0, "AMC", "Combination already exists."));
						}
						else if(validationCount == 3)
						{
							errors.Add(new AppException.Error(AppErrorTypes.FormException, AppErrorSeverityTypes.Window, 0, "Title", "Combination already exists."));
						}
						break;
				}

				// Only FormException entries are counted here; every error added above has that
				// type, so any failed check reaches the throw.
				if (errors.Filter(AppErrorTypes.FormException).Count > 0)  
					throw new AppException.Exception(errors);

				return returnValue;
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
				procedureName	= null;
				errors			= null;
			}
		}
		#region Methods for SIPEntry Checking
		/// <summary>
		/// This method checks the sip duplicate validations by passing amcid,folioid etc.
		/// </summary>
		private string CheckDuplication(DataRow sipRow)
		{ 
			// Sends the SIP row's AMC, folio, fund, start date, amount, SIP day and ID to
			// spSipValidate. It returns the one-character flag the procedure leaves in
			// @validateIDs and also stores that flag in sipMessage.
			string	validationName			= "";
			IDbDataParameter[] parameterList	= null;
			int		sipID = 0;

			try
			{ 
				validationName = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSipValidate";
				parameterList = new IDbDataParameter[8]; 
				
				// A DBNull SIPID marks an unsaved row and is sent as 0, the same convention the
				// SWP, STP and brokerage checks use.
				sipID = (sipRow["SIPID"] == DBNull.Value ? 0 : Convert.ToInt32(sipRow["SIPID"]));
				parameterList[0] = new SqlClient.SqlParameter("@amcID", SqlDbType.Int);
				// Row values are passed as they stand, so a DBNull column reaches the procedure as
				// SQL NULL.
				parameterList[0].Value	= sipRow["AMCID"];
				parameterList[1] = new SqlClient.SqlParameter("@foliID", SqlDbType.Int);
				parameterList[1].Value	= sipRow["FoliID"];
				parameterList[2] = new SqlClient.SqlParameter("@fundID", SqlDbType.Int);
				parameterList[2].Value	= sipRow["FundID"];
				parameterList[3] = new SqlClient.SqlParameter("@starDate", SqlDbType.SmallDateTime);
				parameterList[3].Value	= sipRow["StarDate"];
				parameterList[4] = new SqlClient.SqlParameter("@amount", SqlDbType.Decimal);
				parameterList[4].Value	= sipRow["Amount"];
				parameterList[5] = new SqlClient.SqlParameter("@sipID", SqlDbType.Int);
				parameterList[5].Value	= sipID;
				parameterList[6] = new SqlClient.SqlParameter("@validateIDs", SqlDbType.Char, 1);
				parameterList[6].Value	= DBNull.Value;
				parameterList[6].Direction=ParameterDirection.InputOutput;
				 #region 29/01/2015 SIP Day
				 parameterList[7] = new SqlClient.SqlParameter("@sipDay", SqlDbType.Int, 1);
				parameterList[7].Value	= sipRow["SIPDay"];
				 #endregion
				// Output values are filled in only once the command has executed, so
				// parameterList[6] is read after this call.
				dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, validationName, parameterList);
				sipMessage = Convert.ToString(parameterList[6].Value);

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
				parameterList	= null;

			}
			return sipMessage;

		}
		#endregion
		#region Methods for SWPEntry Checking
		/// <summary>
		/// The method checks the validations by passing the amcid,folioid,fundid etc.
		/// </summary>
		private string CheckSWPDuplication(DataRow swpRow)
		{ string	validationName			= "";
			// Follows the same pattern as the SIP check but calls spSWPValidate with seven
			// parameters and no SIP day. The amount comes from the WithAmou column.
			IDbDataParameter[] parameterList	= null;
			int		swpID = 0;


			try
			{ 
				validationName = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSWPValidate";
				parameterList = new IDbDataParameter[7]; 
				
				swpID = (swpRow["SWPID"] == DBNull.Value ? 0 : Convert.ToInt32(swpRow["SWPID"]));
				parameterList[0] = new SqlClient.SqlParameter("@amcID", SqlDbType.Int);
				parameterList[0].Value	= swpRow["AMCID"];
				parameterList[1] = new SqlClient.SqlParameter("@foliID", SqlDbType.Int);
				parameterList[1].Value	= swpRow["FoliID"];
				parameterList[2] = new SqlClient.SqlParameter("@fundID", SqlDbType.Int);
				parameterList[2].Value	= swpRow["FundID"];
				parameterList[3] = new SqlClient.SqlParameter("@starDate", SqlDbType.SmallDateTime);
				parameterList[3].Value	= swpRow["StarDate"];
				parameterList[4] = new SqlClient.SqlParameter("@amount", SqlDbType.Decimal,9);
				parameterList[4].Value	= swpRow["WithAmou"];
				parameterList[5] = new SqlClient.SqlParameter("@swpID", SqlDbType.Int);
				parameterList[5].Value	= swpID;
				parameterList[6] = new SqlClient.SqlParameter("@validateIDs", SqlDbType.Char, 1);
				parameterList[6].Value	= DBNull.Value;
				parameterList[6].Direction=ParameterDirection.InputOutput;
				dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, validationName, parameterList);
				swpMessage = Convert.ToString(parameterList[6].Value);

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
				parameterList	= null;

			}
			return swpMessage;
		}
		#endregion

		#region Validations for STPEntry

		/// <summary>
		/// This method checks the stp duplicate validations by passing amcid,folioid etc.
		/// </summary>
		private string CheckSTPDuplication(DataRow stpRow)
		{ 
			// Follows the same pattern as the SWP check, but sends both the source and target
			// funds (FundIDFrom, FundIDTo), so the flag sits at index 7 of the eight parameters
			// instead of index 6.
			string	validationName			= "";
			IDbDataParameter[] parameterList	= null;
			int		stpID = 0;

			try
			{ 
				validationName = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTPValidate";
				parameterList = new IDbDataParameter[8]; 
				
				stpID = (stpRow["STPID"] == DBNull.Value ? 0 : Convert.ToInt32(stpRow["STPID"]));
				parameterList[0] = new SqlClient.SqlParameter("@amcID", SqlDbType.Int);
				parameterList[0].Value	= stpRow["AMCID"];
				parameterList[1] = new SqlClient.SqlParameter("@foliID", SqlDbType.Int);
				parameterList[1].Value	= stpRow["FoliID"];
				parameterList[2] = new SqlClient.SqlParameter("@fundIDFrom", SqlDbType.Int);
				parameterList[2].Value	= stpRow["FundIDFrom"];
				parameterList[3] = new SqlClient.SqlParameter("@fundIDTo", SqlDbType.Int);
				parameterList[3].Value	= stpRow["FundIDTo"];
				parameterList[4] = new SqlClient.SqlParameter("@starDate", SqlDbType.SmallDateTime);
				parameterList[4].Value	= stpRow["StarDate"];
				parameterList[5] = new SqlClient.SqlParameter("@amount", SqlDbType.Decimal,9);
				parameterList[5].Value	= stpRow["WithAmou"];
				parameterList[6] = new SqlClient.SqlParameter("@stpID", SqlDbType.Int);
				parameterList[6].Value	= stpID;
				parameterList[7] = new SqlClient.SqlParameter("@validateIDs", SqlDbType.Char, 1);
				parameterList[7].Value	= DBNull.Value;
				parameterList[7].Direction=ParameterDirection.InputOutput;
				dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, validationName, parameterList);
				stpMessage = Convert.ToString(parameterList[7].Value);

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
				parameterList	= null;

			}
			return stpMessage;

		}
		#endregion
		#region Dividend
		/// <summary>
		/// Counts existing dividend records for the row's record date and fund by running a text
		/// EXECUTE through ExecuteScalar. With FundID 12 the command ends in "'&lt;date&gt;' ,12",
		/// with the date text produced by ConvertDateToInternational. RecoDate and FundID must hold
		/// values, because Convert throws on DBNull.
		/// </summary>
		private int DividendCheckUnique(DataRow masterRow)
		{
			int			returnValue					= 0;
			StringBuilder sqlText					= null;
			AppException.ErrorCollection	errors	= null;

			try
			{
				sqlText			= new StringBuilder();
				errors			= new AppException.ErrorCollection();

				sqlText.Append("EXECUTE " +  DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spDividendCheckUnique '");
				sqlText.Append(DateLibrary.ConvertDateToInternational(Convert.ToDateTime(masterRow["RecoDate"])) + "' ,");
				sqlText.Append(Convert.ToInt32(masterRow["FundID"]));
				 
				returnValue			= Convert.ToInt32(dataLibrary.ExecuteScalar(CommandType.Text,sqlText.ToString()));

				return returnValue;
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
				sqlText			= null;
			}
		}
		#endregion
		#region Bonus
		/// <summary>
		/// Follows the same text-command pattern as the dividend check, against spBonusCheckUnique.
		/// Its scalar result is the count that CheckUniqueValidation compares with zero.
		/// </summary>
		private int BonusCheckUnique(DataRow masterRow)
		{
			StringBuilder sqlText			= null;
			int			returnValue			= 0;

			try
			{
				sqlText			= new StringBuilder();

				sqlText.Append("EXECUTE " +  DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBonusCheckUnique '");
				sqlText.Append(DateLibrary.ConvertDateToInternational(Convert.ToDateTime(masterRow["RecoDate"])) + "',");
				sqlText.Append(Convert.ToInt32(masterRow["FundID"]));
				 
				returnValue			= Convert.ToInt32(dataLibrary.ExecuteScalar(CommandType.Text,sqlText.ToString()));

				return returnValue;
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
				sqlText			= null;
			}
		}
		#endregion

		#region Brokerage
		private int BrokerageCheckUnique(DataRow masterRow)
		{
			string	validationName			= "";
			IDbDataParameter[] parameterList	= null;
			int counter	=	0;
			int brokCommID=	0;


			try
			{ 
				validationName = DBSettings.AppDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBrokerageCheckUnique";
				parameterList = new IDbDataParameter[7]; 
				
				// A missing BrokCommID is sent as 0, while the other values go across as stored in
				// the row.
				brokCommID = (masterRow["BrokCommID"] == DBNull.Value ? 0 : Convert.ToInt32(masterRow["BrokCommID"]));
				// All parameters are created before any value is set, so the indexes here must
				// match the value assignments below.
				parameterList[0] = new SqlClient.SqlParameter("@title", SqlDbType.VarChar,30);
				parameterList[1] = new SqlClient.SqlParameter("@brokCommID", SqlDbType.Int);
				parameterList[2] = new SqlClient.SqlParameter("@brokType", SqlDbType.Int);
				parameterList[3] = new SqlClient.SqlParameter("@fundid", SqlDbType.Int);
				parameterList[4] = new SqlClient.SqlParameter("@offetype", SqlDbType.Int);
				parameterList[5] = new SqlClient.SqlParameter("@offereceid", SqlDbType.Int);
				parameterList[6] = new SqlClient.SqlParameter("@count",SqlDbType.Int);
				parameterList[6].Direction = ParameterDirection.InputOutput;

				parameterList[0].Value	= masterRow["Title"];
				parameterList[1].Value	= brokCommID;
				parameterList[2].Value	= masterRow["BrokType"];
				parameterList[3].Value	= masterRow["fundid"];
				parameterList[4].Value	= masterRow["offetype"];
				parameterList[5].Value	= masterRow["offereceid"];
				parameterList[6].Value	= counter;
				
				dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, validationName, parameterList);
				counter	= Convert.ToInt32(parameterList[6].Value);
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
				parameterList	= null;

			}
			return counter;
		}
		#endregion

		#endregion 
	}
}
