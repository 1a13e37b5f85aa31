/*
 * Refuses to let an insurance master reuse a code or name already stored. CheckUniqueValidation
 * fills the row's values for the chosen MIDEMaster and leaves the last array slot to CheckUnique.
 * CheckUnique puts the InputOutput @count there, runs the procedure through DataLib with no
 * transaction argument and reads the count back. Each clash becomes one error; when any is
 * collected they are thrown together, else false comes back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Unique checks of the insurance masters.
    /// </summary>
    internal class MasterValidateMI
    {
        private DataLib dataLibrary = null;

        internal MasterValidateMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns false or throws; it never returns true. A clash becomes a FormException error of
        /// severity Window on the clashing field, thrown as one Exception. The row's own ID (0 when
        /// new) goes to the procedure, so a record does not clash with itself.
        /// </summary>
        internal bool CheckUniqueValidation(DataRow masterRow, MIDEMaster miDEMaster)
        {
            ErrorCollection errors = null;
            IDbDataParameter[] parameterList = null;

            try
            {
                errors = new ErrorCollection();

                // An MIDEMaster value with no case here builds no parameters, calls no procedure
                // and falls through to return false.
                switch (miDEMaster)
                {
                    case MIDEMaster.Agency:
                        // The array has one slot more than the row values it fills: CheckUnique
                        // writes @count into the last one, index 3 here.
                        parameterList = new IDbDataParameter[4];
                        parameterList[0] = new SqlParameter("@insuID", SqlDbType.Int);
                        parameterList[0].Value = masterRow["InsuID"];
                        parameterList[1] = new SqlParameter("@agenCode", SqlDbType.VarChar, 12);
                        parameterList[1].Value = masterRow["AgenCode"];
                        parameterList[2] = new SqlParameter("@agenID", SqlDbType.Int);
                        // A DBNull AgenID, as on an unsaved row, is sent as 0 rather than DBNull.
                        parameterList[2].Value = IDOf(masterRow, "AgenID");
                        if (CheckUnique("spAgencyCheckUnique", parameterList) > 0)
                            errors.Add(new Error(ErrorTypes.FormException, SeverityTypes.Window, 0, "AgenCode", "Agency Code already exists."));
                        break;
                    case MIDEMaster.CommissionBill:
                        // This check passes only two row values and @count: the bill code check
                        // gets no InsuID, and @count lands at index 2.
                        parameterList = new IDbDataParameter[3];
                        parameterList[0] = new SqlParameter("@billCode", SqlDbType.VarChar, 12);
                        parameterList[0].Value = masterRow["BillCode"];
                        parameterList[1] = new SqlParameter("@commBillID", SqlDbType.Int);
                        parameterList[1].Value = IDOf(masterRow, "CommBillID");
                        if (CheckUnique("spCommBillCheckUnique", parameterList) > 0)
                            errors.Add(new Error(ErrorTypes.FormException, SeverityTypes.Window, 0, "BillCode", "Bill Code already exists."));
                        break;
                    case MIDEMaster.RiderMaster:
                        parameterList = new IDbDataParameter[4];
                        parameterList[0] = new SqlParameter("@insuID", SqlDbType.Int);
                        parameterList[0].Value = masterRow["InsuID"];
                        parameterList[1] = new SqlParameter("@rideName", SqlDbType.VarChar, 50);
                        parameterList[1].Value = masterRow["RideName"];
                        parameterList[2] = new SqlParameter("@rideID", SqlDbType.Int);
                        parameterList[2].Value = IDOf(masterRow, "RideID");
                        if (CheckUnique("spRiderCheckUnique", parameterList) > 0)
                            errors.Add(new Error(ErrorTypes.FormException, SeverityTypes.Window, 0, "RideName", "Rider Name already exists."));
                        break;
                    case MIDEMaster.UlipFund:
                        parameterList = new IDbDataParameter[4];
                        parameterList[0] = new SqlParameter("@insuID", SqlDbType.Int);
                        parameterList[0].Value = masterRow["InsuID"];
                        parameterList[1] = new SqlParameter("@fundName", SqlDbType.VarChar, 60);
                        parameterList[1].Value = masterRow["FundName"];
                        parameterList[2] = new SqlParameter("@fundID", SqlDbType.Int);
                        parameterList[2].Value = IDOf(masterRow, "FundID");
                        if (CheckUnique("spUlipFundCheckUnique", parameterList) > 0)
                            errors.Add(new Error(ErrorTypes.FormException, SeverityTypes.Window, 0, "FundName", "Fund Name already exists."));
                        break;
                }

                // Every error added above is a FormException, so any clash throws; Filter returns
                // a new collection and leaves errors unchanged.
                if (errors.Filter(ErrorTypes.FormException).Count > 0)
                    throw new Bralerio.AppServices.Exception.Exception(errors);

                // False means no clash was found; callers read a clash from the thrown Exception,
                // whose Errors carry the clashing field, such as AgenCode.
                return false;
            }
            catch (Bralerio.AppServices.Exception.Exception) { throw; }
            catch (SqlException) { throw; }
            catch (OleDbException) { throw; }
            catch { throw; }
            finally
            {
                errors = null;
                parameterList = null;
            }
        }

        /// <summary>
        /// Runs the check procedure with the row's values in every slot but the last, where it
        /// puts the InputOutput @count, and returns the count it sets.
        /// </summary>
        private int CheckUnique(string procedure, IDbDataParameter[] parameterList)
        {
            // For the four-slot arrays last is 3, after slots 0 to 2; for CommissionBill's three
            // slots it is 2.
            int last = parameterList.Length - 1;

            parameterList[last] = new SqlParameter("@count", SqlDbType.Int);
            parameterList[last].Direction = ParameterDirection.InputOutput;
            // @count starts at 0, so a procedure that leaves it untouched reads back as no clash.
            parameterList[last].Value = 0;
            // No transaction argument is passed here, unlike the plan code that takes the caller's
            // trans.
            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + "." + procedure, parameterList);

            // Convert.ToInt32 reads the value the procedure set; a count above 0 is a clash.
            return Convert.ToInt32(parameterList[last].Value);
        }

        /// <summary>
        /// The row's own ID, 0 when it is new.
        /// </summary>
        private static int IDOf(DataRow masterRow, string column)
        {
            // The field is compared with DBNull, not null, because a DataRow field without a value
            // holds DBNull.Value.
            return masterRow[column] == DBNull.Value ? 0 : Convert.ToInt32(masterRow[column]);
        }
    }
}
