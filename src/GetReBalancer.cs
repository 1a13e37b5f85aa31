/*
 * Fetches rebalancing portfolio data by running SpGetRebaPortData with values taken from a
 * caller-supplied DataTable. GetReBalancerMaster exposes this only through an explicit
 * IDEMasterDAL.GetMasterRow, so it is reachable only through an interface reference; every other
 * member throws NotSupportedException. That call passes its key object to
 * GetReBalancer.SaveMaster, which treats it as a DataTable, runs the procedure and returns the
 * first row of the first result table.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using System.Data.SqlClient;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using System.Data.OleDb;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class GetReBalancerMaster : IDEMasterDAL
    {
        private DataLib dataLibrary = null;

        public GetReBalancerMaster(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        #region IDEMasterDAL Members

        bool IDEMasterDAL.DeleteMaster(object primaryKey)
        {
            throw new NotSupportedException();
        }

        DataTable IDEMasterDAL.GetMasterKeyData(string sortColumn)
        {
            throw new NotSupportedException();
        }

        DataRow IDEMasterDAL.GetMasterRow(object primaryKey)
        {
            GetReBalancer reBalancer = null;
            try
            {
                reBalancer = new GetReBalancer(this.dataLibrary);

                // The primary key argument is expected to be a DataTable carrying the request
                // fields, not an ID, and it is passed on unchanged.
                return reBalancer.SaveMaster(primaryKey); 
            }
            catch
            {
                throw;
            }
            finally
            {
                reBalancer = null;
            }
        }

        bool IDEMasterDAL.SaveMaster(DataRow masterRow)
        {
            throw new NotSupportedException();
        }

        bool IDEMasterDAL.ValidateMaster(DataRow masterRow)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    public class GetReBalancer
    {
        private DataLib dataLibrary = null;
        internal GetReBalancer(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal DataRow SaveMaster(Object CustData)
        {
            // The as cast yields null for anything that is not a DataTable, and GetReBalancerData
            // then fails as soon as it reads that table's rows.
            DataTable tranData = CustData as DataTable;
            DataRow result = null;
            DataTable resultTable = null;
            try
            {
                resultTable= GetReBalancerData(tranData);
                // An empty result table gives a null return rather than an exception.
                if (resultTable.Rows.Count > 0)
                    result = resultTable.Rows[0];
            }
            catch
            {
                throw;
            }
            finally
            {

            }
            return result;
        }

        internal DataTable GetReBalancerData(DataTable dt)
        {
            string SPName = "";
            IDbConnection connection = null;
            IDbDataParameter[] parameters = null;
            DataSet dataSet = null;
            try
            {
                connection = this.dataLibrary.GetConnection();
                SPName = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpGetRebaPortData";

                parameters = new IDbDataParameter[5];

                parameters[0] = new SqlParameter("@RequestID", SqlDbType.Int);
                // All five values come from the first row only, so the table needs at least one
                // row with RequestID, APIKey, GroupID, MembID and Creaon columns. Any further rows
                // are ignored, and values are passed as stored.
                parameters[0].Value = dt.Rows[0]["RequestID"];

                parameters[1] = new SqlParameter("@APIKey", SqlDbType.VarChar);
                parameters[1].Value = dt.Rows[0]["APIKey"];

                parameters[2] = new SqlParameter("@GroupID", SqlDbType.Int);
                parameters[2].Value = dt.Rows[0]["GroupID"];

                parameters[3] = new SqlParameter("@MembID", SqlDbType.Int);
                parameters[3].Value = dt.Rows[0]["MembID"];

                parameters[4] = new SqlParameter("@Creaon", SqlDbType.DateTime);
                parameters[4].Value = dt.Rows[0]["Creaon"];

                dataSet = this.dataLibrary.ExecuteDataset(CommandType.StoredProcedure,SPName,parameters);
            }
            catch
            {
                throw;
            }
            finally
            {
                connection = null;
                parameters = null;
            }
            // Returns null when the data set is missing or has no tables, and otherwise only the
            // first table; any additional result sets are dropped.
            if (dataSet != null && dataSet.Tables.Count > 0)
                return dataSet.Tables[0];
            return null;
        }
    }
}
