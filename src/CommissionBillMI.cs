/*
 * Reads, saves and deletes commission bill records through stored procedures and one count query,
 * all sent through the DataLib passed to the constructor. Every statement names its object as
 * database.owner.object, with the database name taken from DBSettings for the DataLib's DBInUse.
 * IDs are converted with Convert.ToInt32 before being concatenated into command text, and the sort
 * column is bracket-quoted and embedded as a string literal. The parameterless constructor leaves
 * the DataLib null, so the methods need an instance built with the other constructor. Deletion is
 * refused with an application error when receipts reference the bill.
 */
using System;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.Exception;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;

using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// This is CommissionBillMI class
    /// </summary>
    internal class CommissionBillMI
    {
        /// <summary>
        /// Shared by every method; it stays null when the parameterless constructor is used.
        /// </summary>
        private  DataLib dataLibrary = null;
        /// <summary>
        /// Consturctor CommissionBillMI()
        /// </summary>
        internal CommissionBillMI()
        {
        }
        /// <summary>
        /// Consturctor CommissionBillMI(DataLib datalib)
        /// </summary>
        /// <param name="datalib"></param>
        internal CommissionBillMI(DataLib datalib)
        {
            dataLibrary = datalib;
        }

        /// <summary>
        /// Returns the key rows listed by spCommBillGetKeyRows, passing the requested sort column
        /// as its single argument.
        /// </summary>
        internal DataTable GetMasterKeyData(string orderByColumn)
        {
            DataTable dt = null;
            // Wraps the column in brackets and doubles any ] inside, then doubles single quotes
            // and encloses the whole in quotes, so it reaches the procedure as one string literal.
            // Example: Bill]Code becomes '[Bill]]Code]', while a blank or all-space name becomes
            // ''. A null name throws at Trim.
            string column = "'" + (orderByColumn.Trim() != "" ? ("[" + orderByColumn.Replace("]", "]]") + "]").Replace("'", "''") : "") + "'";

            try
            {
                dt = dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCommBillGetKeyRows " + column);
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
            return dt;
        }

        internal DataRow GetMasterRow(object CommBillID)
        {
            DataTable dt = null;
            DataRow dr = null;

            try
            {

                // The ID is converted to an int before concatenation, so a non-numeric value
                // throws FormatException before any query runs.
                dt = dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCommBillGetRow " + Convert.ToInt32(CommBillID));

                // When no row matches, a new row with the result's schema is returned instead of
                // null. It is detached from the table and holds default column values, so callers
                // can bind it as a blank record.
                dr = dt.Rows.Count >= 1 ? dt.Rows[0] : dt.NewRow();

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

            return dr;
        }


        /// <summary>
        /// Sends the twenty commission bill fields to spCommBillSave as typed parameters. The row
        /// must contain every column named below, or the indexer throws. The method returns true or
        /// throws, never false.
        /// </summary>
        internal bool SaveMaster(DataRow commBillRow)
        {
            bool saved = false;

            string storedProc = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCommBillSave";
            // There are twenty slots, one for each parameter filled below, and the last is
            // @CommBillID.
            IDbDataParameter[] parameter = new IDbDataParameter[20];
            IDbConnection connection = null;
            try
            {
                Bralerio.AppServices.Exception.ErrorCollection trappedErrorCollection = new Bralerio.AppServices.Exception.ErrorCollection();
                connection = dataLibrary.GetConnection();
                // Save commission bill.

                parameter[0] = new SqlParameter("@BillCode", SqlDbType.VarChar, 12);
                parameter[0].Value = commBillRow["BillCode"];

                parameter[1] = new SqlParameter("@BillDate", SqlDbType.SmallDateTime);
                parameter[1].Value = commBillRow["BillDate"];

                parameter[2] = new SqlParameter("@PaymPeriStarDate", SqlDbType.SmallDateTime);
                parameter[2].Value = commBillRow["PaymPeriStarDate"];

                parameter[3] = new SqlParameter("@PaymPeriEndDate", SqlDbType.SmallDateTime);
                parameter[3].Value = commBillRow["PaymPeriEndDate"];

                parameter[4] = new SqlParameter("@AgenID", SqlDbType.Int);
                parameter[4].Value = commBillRow["AgenID"];

                parameter[5] = new SqlParameter("@FirsYearComm", SqlDbType.Decimal);
                parameter[5].Value = commBillRow["FirsYearComm"];

                parameter[6] = new SqlParameter("@ReneComm", SqlDbType.Decimal);
                parameter[6].Value = commBillRow["ReneComm"];

                parameter[7] = new SqlParameter("@BonuComm", SqlDbType.Decimal);
                parameter[7].Value = commBillRow["BonuComm"];

                parameter[8] = new SqlParameter("@TopUpComm", SqlDbType.Decimal);
                parameter[8].Value = commBillRow["TopUpComm"];

                parameter[9] = new SqlParameter("@Recoveries", SqlDbType.Decimal);
                parameter[9].Value = commBillRow["Recoveries"];

                parameter[10] = new SqlParameter("@ServTax", SqlDbType.Decimal);
                parameter[10].Value = commBillRow["ServTax"];

                parameter[11] = new SqlParameter("@TDS", SqlDbType.Decimal);
                parameter[11].Value = commBillRow["TDS"];

                parameter[12] = new SqlParameter("@OtheDedu", SqlDbType.Decimal);
                parameter[12].Value = commBillRow["OtheDedu"];

                parameter[13] = new SqlParameter("@NettAmou", SqlDbType.Decimal);
                parameter[13].Value = commBillRow["NettAmou"];


                parameter[14] = new SqlParameter("@ModeofPaym", SqlDbType.Char, 1);
                parameter[14].Value = commBillRow["ModeofPaym"];

                parameter[15] = new SqlParameter("@CheqNumb", SqlDbType.VarChar, 15);
                parameter[15].Value = commBillRow["CheqNumb"];

                parameter[16] = new SqlParameter("@BankBran", SqlDbType.VarChar, 50);
                parameter[16].Value = commBillRow["BankBran"];

                parameter[17] = new SqlParameter("@Remarks", SqlDbType.VarChar, 50);
                parameter[17].Value = commBillRow["Remarks"];

                parameter[18] = new SqlParameter("@ModiBy", SqlDbType.SmallInt);
                parameter[18].Value = commBillRow["ModiBy"];

                // The bill ID travels with the other fields, and the server decides what the
                // procedure does with it.
                parameter[19] = new SqlParameter("@CommBillID", SqlDbType.Int);
                parameter[19].Value = commBillRow["CommBillID"];

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, parameter);

                // Throw any trapped app errors.
                if (trappedErrorCollection.Filter(ErrorTypes.App).Count > 0)
                {
                    throw new Bralerio.AppServices.Exception.Exception(trappedErrorCollection);
                }

                saved = true;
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
                parameter = null;
            }

            return saved;
        }

        /// <summary>
        /// Deletes a bill only when no UXCommReceived row carries its ID. Otherwise it throws an
        /// application Exception whose collection holds one App-type Error against CommReceived. It
        /// returns true or throws.
        /// </summary>
        internal bool DeleteMaster(object CommBillID)
        {
            bool deleted = false;

            string sqlStmt = "";
            int recs = 0;

            try
            {
                // Counts the receipts that reference the bill. The int conversion of the ID keeps
                // the command text numeric.
                sqlStmt = "SELECT Count(CommBillID) FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceived WHERE CommBillID = " + Convert.ToInt32(CommBillID);
                recs = Convert.ToInt16(dataLibrary.ExecuteScalar(CommandType.Text, sqlStmt));

                // A single referencing receipt is enough to block the delete, and it does so
                // before spCommBillDelete is sent.
                if (recs > 0)
                {
                    deleted = false;
                    Bralerio.AppServices.Exception.ErrorCollection trappedErrorCollection = new Bralerio.AppServices.Exception.ErrorCollection();
                    string errorMessage = "You cannot delete this Commission Bill record, \nReceipt exists for this record";
                    trappedErrorCollection.Add(new Bralerio.AppServices.Exception.Error(Bralerio.AppServices.Exception.ErrorTypes.App, Bralerio.AppServices.Exception.SeverityTypes.Error, 0, "CommReceived", errorMessage));
                    throw new Bralerio.AppServices.Exception.Exception(trappedErrorCollection);
                }

                sqlStmt = "EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCommBillDelete " + Convert.ToInt32(CommBillID);
                // The EXECUTE statement goes as plain text, unlike the stored-procedure call in
                // SaveMaster.
                dataLibrary.ExecuteNonQuery(CommandType.Text, sqlStmt);
                deleted = true;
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
            return deleted;
        }
    }
}
