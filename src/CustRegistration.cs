/*
 * Registers a customer from the first row of a DataTable, or returns the existing record when
 * SpCustExists finds one. For a new customer the full name is split into first, middle, last and
 * short name. Up to three letters of the last name, or of the first name, pick a series for
 * spNewGroupCodeGet. GetGroup inserts the registration and yields a group ID. A unique short name
 * is then chosen and the customer is saved as group head. Both inserts share one transaction, and
 * the result is a one-row table of GroupID and MembID.
 */
using System;
using System.Data;

using System.Data.SqlClient;

using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// This is CustRegistration class
    /// </summary>
    internal class CustRegistration
    {
        /// <summary>
        /// Supplies the connections and runs every call. Only the constructor sets it.
        /// </summary>
        private DataLib dataLibrary = null;

        internal CustRegistration(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// CustData must be a DataTable whose first row has Name, MobNo, Email, Password, Pincode,
        /// City, StateId, Pan, SourceId, Salutation and ReferralCode. Any other type ends in a
        /// NullReferenceException inside GetCustExists. The result is either the SpCustExists row
        /// for a known customer or a new GroupID/MembID row, with both set to 0 when no group was
        /// created.
        /// </summary>
        internal DataRow SaveMaster(object CustData)
        {
            DataTable dt = CustData as DataTable;
            DataRow _dr = null;
            int groupId = 0;
            int membId = 0;
            string shortName = "";//custShortName
            DataTable dtDataRow = null;
            IDbConnection connection = null;
            IDbTransaction transaction = null;

            try
            {
                DataTable dsCustExists = GetCustExists(CustData);
                // An empty first cell, including a null or DBNull one, means no matching customer.
                // Rows[0] needs the procedure to return at least one row.
                if (Convert.ToString(dsCustExists.Rows[0][0]) == "")
                {
                    string[] SplitName = null;
                    // Gives [first, middle, last, short name], so index 3 below is the short name.
                    SplitName = CreateGroupAndMemberName(dt.Rows[0]["Name"].ToString());

                    string GroupCode = "";
                    string series = null;

                    #region Group code from name series

                    // Get count of group members.
                    int IntGroupMembersCount = GetGroupMembersCount();
                    if (GroupCode == "")
                    {
                        if (GroupCode.Length == 0)
                        {

                            int seriesNameIndex;
                            // With four slots, index Length-2 is the last name. When it is blank,
                            // as for a one-word name, Length-4 falls back to the first name.
                            if (SplitName[SplitName.Length - 2].ToString().Trim() != "")
                            {
                                seriesNameIndex = SplitName.Length - 2;
                            }
                            else
                            {
                                seriesNameIndex = SplitName.Length - 4;
                            }

                            // The series is the first three characters upper-cased, or the whole
                            // part if it is shorter. Example: Sharma gives SHA and Jo gives JO.
                            if (SplitName[seriesNameIndex].Length > 3)
                            {
                                series = SplitName[seriesNameIndex].Substring(0, 3).ToUpper();
                            }
                            else
                            {
                                series = SplitName[seriesNameIndex].ToUpper();
                            }
                            // Dots become A, so a part reading J.K gives the series JAK.
                            // spNewGroupCodeGet receives it as VarChar(3).
                            GroupCode = GetNewGroupCode(series.Replace('.', 'A'));//for removing '.'

                        }
                    }
                    #endregion

                    // A group ID of 0 means no group came back. Then no member is saved, and both
                    // IDs are returned as 0. The group and its member commit together.
                    connection = dataLibrary.GetConnection();
                    // ReadUncommitted lets this transaction read rows that other sessions have not
                    // yet committed. Only GetGroup and SaveMember receive the transaction.
                    transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    groupId = GetGroup(dt, GroupCode, SplitName, transaction);
                    if (groupId != 0)
                    {
                        // membId is still 0 at this point. The uniqueness check runs without the
                        // transaction argument, against the common database.
                        shortName = GetGroupMemberShortNameUnique(groupId, membId, SplitName[3].ToString());
                        // The member ID that the procedure writes back replaces the 0 passed in.
                        membId = SaveMember(shortName, groupId, dt, SplitName, membId, transaction);
                    }
                    transaction.Commit();
                    // Cleared after commit, so the catch block will not try to roll back a
                    // committed transaction if building the result table throws.
                    transaction = null;

                    // Columns added by name alone are string-typed, so both IDs are stored as text
                    // in the returned row.
                    dtDataRow = new DataTable();
                    dtDataRow.Columns.Add("GroupID");
                    dtDataRow.Columns.Add("MembID");
                    dtDataRow.Rows.Add(new object[] { groupId, membId });
                    // Marks the row Unchanged rather than Added.
                    dtDataRow.AcceptChanges();
                    _dr = dtDataRow.Rows[0];
                }
                else
                {
                    _dr = dsCustExists.Rows[0];
                    // Returns the procedure's own row, whose columns are whatever SpCustExists
                    // produces.
                    return _dr;
                }
            }
            catch
            {
                // Rolls back only while a transaction is open. Failures before BeginTransaction or
                // after Commit are rethrown without a rollback.
                if (transaction != null)
                    transaction.Rollback();
                throw;

            }
            finally
            {
                // Runs on every exit. On the existing-customer path no connection was opened, so
                // nothing is closed.
                if (connection != null)
                    connection.Close();
            }
            return _dr;
        }

        /// <summary>
        /// Adds the customer as group head with member index 1 in the caller's transaction, and
        /// returns the member ID that the procedure writes back.
        /// </summary>
        internal int SaveMember(string ShortName, int groupID, DataTable dt, string[] splitName, int membId, IDbTransaction transaction)
        {
            string storedProc = "";
            IDbDataParameter[] parameter = null;
            try
            {
                #region StoredProc - Parameters - item

                storedProc = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGroupMemberApi";

                parameter = new IDbDataParameter[16];

                parameter[0] = new SqlParameter("@GroupID", SqlDbType.Int);
                parameter[0].Value = groupID;

                parameter[1] = new SqlParameter("@IsGrouHead", SqlDbType.Bit);
                parameter[1].Value = true;

                //Specifing the Member Index as 1 for each-time registraion.
                parameter[2] = new SqlParameter("@MembInde", SqlDbType.SmallInt);
                parameter[2].Value = 1;


                parameter[3] = new SqlParameter("@SaluCode", SqlDbType.VarChar);
                // The salutation code goes empty, while the text salutation is sent in @Salutation
                // below.
                parameter[3].Value = "";

                parameter[4] = new SqlParameter("@FirstName", SqlDbType.VarChar, 25);
                parameter[4].Value = splitName[0];

                parameter[5] = new SqlParameter("@MiddleName", SqlDbType.VarChar, 25);
                parameter[5].Value = splitName[1];

                parameter[6] = new SqlParameter("@LastName", SqlDbType.VarChar, 25);
                parameter[6].Value = splitName[2];

                parameter[7] = new SqlParameter("@ShortName", SqlDbType.VarChar, 21);
                parameter[7].Value = ShortName;

                parameter[8] = new SqlParameter("@FullName", SqlDbType.VarChar, 60);
                parameter[8].Value = dt.Rows[0]["Name"];

                parameter[9] = new SqlParameter("@MemberID", SqlDbType.Int);
                // InputOutput: the caller's membId goes in, and the procedure's value is read back
                // from index 9 after the call.
                parameter[9].Direction = ParameterDirection.InputOutput;
                parameter[9].Value = membId;

                parameter[10] = new SqlParameter("@Mobile", SqlDbType.VarChar, 15);
                parameter[10].Value = dt.Rows[0]["MobNo"];

                parameter[11] = new SqlParameter("@Email", SqlDbType.VarChar, 75);
                parameter[11].Value = dt.Rows[0]["Email"];

                parameter[12] = new SqlParameter("@Pan", SqlDbType.VarChar, 60);
                parameter[12].Value = dt.Rows[0]["Pan"];

                parameter[13] = new SqlParameter("@SourceId", SqlDbType.Int);
                parameter[13].Value = dt.Rows[0]["SourceId"];

                parameter[14] = new SqlParameter("@Salutation", SqlDbType.VarChar, 10);
                parameter[14].Value = dt.Rows[0]["Salutation"];

                parameter[15] = new SqlParameter("@ReferralCode", SqlDbType.VarChar, 50);
                parameter[15].Value = dt.Rows[0]["ReferralCode"];


                #endregion StoredProc - Parameters

                dataLibrary.ExecuteNonQuery(transaction, CommandType.StoredProcedure, storedProc, parameter);
                // This must stay in step with the array layout, since the member ID is read from
                // slot 9 only after execution.
                membId = Convert.ToInt32(parameter[9].Value);

                return membId;
            }
            catch
            {
                throw;
            }
            finally
            {
                parameter = null;
            }
        }

        internal int GetGroup(DataTable dt, string groupCode, string[] splitName, IDbTransaction transaction)
        {
            string storedProc = "";
            IDbDataParameter[] parameter = null;
            int latestgroupId = 0;

            try
            {
                parameter = new IDbDataParameter[10];
                storedProc = DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpInsertUcRegiData";


                parameter[0] = new SqlParameter("@Name", SqlDbType.VarChar);

                parameter[1] = new SqlParameter("@MobNo", SqlDbType.VarChar);

                parameter[2] = new SqlParameter("@Email", SqlDbType.VarChar);

                parameter[3] = new SqlParameter("@Password", SqlDbType.VarChar);

                parameter[4] = new SqlParameter("@Pincode", SqlDbType.VarChar);

                parameter[5] = new SqlParameter("@GrouCodeCheck", SqlDbType.VarChar);

                parameter[6] = new SqlParameter("@GrouName", SqlDbType.VarChar);

                parameter[7] = new SqlParameter("@grouID", SqlDbType.Int);

                parameter[8] = new SqlParameter("@city", SqlDbType.VarChar);

                parameter[9] = new SqlParameter("@stateID", SqlDbType.Int);

                parameter[0].Value = dt.Rows[0]["Name"];
                parameter[1].Value = dt.Rows[0]["MobNo"];
                parameter[2].Value = dt.Rows[0]["Email"];
                parameter[3].Value = dt.Rows[0]["Password"];
                parameter[4].Value = dt.Rows[0]["Pincode"];
                parameter[5].Value = groupCode;
                parameter[6].Value = splitName[3];
                parameter[7].Value = 0;
                // @grouID starts at 0 and is InputOutput, so a procedure that sets nothing leaves
                // 0 to be returned.
                parameter[7].Direction = ParameterDirection.InputOutput;
                parameter[8].Value = dt.Rows[0]["City"];
                parameter[9].Value = dt.Rows[0]["StateId"];

                // The returned DataSet is not kept, since only the output parameter is used.
                dataLibrary.ExecuteDataset(transaction, CommandType.StoredProcedure, storedProc, parameter);
                latestgroupId = Convert.ToInt32(parameter[7].Value);
            }
            catch
            {
                throw;
            }
            finally
            {
                parameter = null;
            }
            return latestgroupId;
        }

        /// <summary>
        /// Asks spCheckGroupMemberShortNameUnique whether the name is free in the group. If it is
        /// not, the method appends a random number and recurses, so suffixes accumulate. Example:
        /// if Ravi Sharma and then Ravi Sharma4821 are both taken, the result can be Ravi
        /// Sharma48217733. Recursion ends only when the procedure reports the name unique.
        /// </summary>
        internal string GetGroupMemberShortNameUnique(int groupID, int membID, string shortName)
        {
            string storedProc = "";
            string uniqueShortName = "";
            IDbDataParameter[] parameter = null;
            bool isGroupMemberShortNameUnique = false;
            int suffix = 0;
            Random r = null;

            try
            {
                storedProc = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCheckGroupMemberShortNameUnique";

                parameter = new IDbDataParameter[4];
                parameter[0] = new SqlParameter("@GrouID", SqlDbType.Int);
                parameter[0].Value = groupID;

                parameter[1] = new SqlParameter("@MembID", SqlDbType.Int);
                parameter[1].Value = membID;

                parameter[2] = new SqlParameter("@ShorName", SqlDbType.VarChar, 50);
                parameter[2].Value = shortName;

                parameter[3] = new SqlParameter("@IsShortNameUnique", SqlDbType.Bit);
                parameter[3].Direction = ParameterDirection.Output;

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, parameter);

                // The Bit output converts to true or false, and that value decides whether another
                // attempt is made.
                isGroupMemberShortNameUnique = Convert.ToBoolean(parameter[3].Value);

                if (!isGroupMemberShortNameUnique)
                {
                    r = new Random();
                    // The upper bound of Next is exclusive, so the suffix runs from 1000 to 9999
                    // and always has four digits.
                    suffix = r.Next(1000, 10000);

                    uniqueShortName = GetGroupMemberShortNameUnique(groupID, membID, shortName + suffix.ToString());
                }
                else
                {
                    uniqueShortName = shortName;
                }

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
            return uniqueShortName;
        }

        //To check if Cust is exists
        internal DataTable GetCustExists(object CustData)
        {
            // Sends name, mobile, email, password and pincode to SpCustExists and returns its
            // first result table unchanged. The Message output is declared but not read here.
            DataTable dtCust = CustData as DataTable;

            string storedProc = "";
            DataSet ds = null;
            IDbDataParameter[] parameter = null;

            try
            {
                storedProc = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpCustExists";

                parameter = new IDbDataParameter[6];
                parameter[0] = new SqlParameter("@Name", SqlDbType.VarChar);

                parameter[1] = new SqlParameter("@MobNo", SqlDbType.VarChar);

                parameter[2] = new SqlParameter("@Email", SqlDbType.VarChar);

                parameter[3] = new SqlParameter("@Password", SqlDbType.VarChar);

                parameter[4] = new SqlParameter("@Pincode", SqlDbType.VarChar);

                parameter[5] = new SqlParameter("@Message", SqlDbType.VarChar, 200);

                parameter[0].Value = dtCust.Rows[0]["Name"];
                parameter[1].Value = dtCust.Rows[0]["MobNo"];
                parameter[2].Value = dtCust.Rows[0]["Email"];
                parameter[3].Value = dtCust.Rows[0]["Password"];
                parameter[4].Value = dtCust.Rows[0]["Pincode"];

                parameter[5].Direction = ParameterDirection.Output;

                ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, storedProc, parameter);

                // Only the first table is returned, and Tables[0] needs the procedure to produce
                // at least one.
                return ds.Tables[0];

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
        }

        internal string GetNewGroupCode(string lastName)
        {
            string storedProc = "";
            IDbDataParameter[] parameter = null;
            string newCode = "";

            try
            {
                storedProc = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNewGroupCodeGet";

                parameter = new IDbDataParameter[3];

                parameter[0] = new SqlParameter("@series", SqlDbType.VarChar, 3);
                parameter[0].Value = lastName;


                parameter[1] = new SqlParameter("@GroupCode", SqlDbType.VarChar, 6);
                parameter[1].Direction = ParameterDirection.InputOutput;

                parameter[2] = new SqlParameter("@modeOfInput", SqlDbType.Bit);
                parameter[2].Value = 1;

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, parameter);
                // The output is read only after execution and converted with ToString.
                newCode = parameter[1].Value.ToString();

                return newCode;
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
        }

        /// <summary>
        /// Returns the scalar from spGroupMembersCountGet as an int, or 0 when the call returns
        /// null.
        /// </summary>
        internal int GetGroupMembersCount()
        {
            int count = 0;
            object obj = null;

            try
            {
                obj = dataLibrary.ExecuteScalar(CommandType.StoredProcedure, DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGroupMembersCountGet");
                if (obj != null)
                {
                    count = Convert.ToInt32(obj);
                }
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
                obj = null;
            }

            return count;
        }

        /// <summary>
        /// Splits a full name on single spaces into four slots: first, middle, last and short name,
        /// with each part title-cased by StringLibrary. One word fills first and short name. Two
        /// words fill first and last. With three or more, the second word goes to middle and the
        /// rest are joined as last. Consecutive spaces produce empty parts, and these count toward
        /// the word total.
        /// </summary>
        public string[] CreateGroupAndMemberName(string fullName)
        {
            string[] arrayFullName = null;
            string[] arrayName = null;

            try
            {
                arrayName = new string[4];

                if ((fullName != null) || (fullName != ""))
                {
                    arrayFullName = fullName.Split(' ');
                    switch (arrayFullName.Length)
                    {
                        case 1:
                            arrayName[0] = Bralerio.Shared.StringLibrary.ConvertToTitleCase(arrayFullName[0]);
                            arrayName[1] = "";
                            arrayName[2] = "";
                            arrayName[3] = Bralerio.Shared.StringLibrary.ConvertToTitleCase(arrayFullName[0]);
                            break;

                        case 2:
                            arrayName[0] = Bralerio.Shared.StringLibrary.ConvertToTitleCase(arrayFullName[0]);
                            arrayName[1] = "";
                            arrayName[2] = Bralerio.Shared.StringLibrary.ConvertToTitleCase(arrayFullName[1]);
                            arrayName[3] = GetShortName(arrayName[0], "", arrayName[2]);
                            break;

                        default:
                            arrayName[0] = Bralerio.Shared.StringLibrary.ConvertToTitleCase(arrayFullName[0]);
                            arrayName[1] = Bralerio.Shared.StringLibrary.ConvertToTitleCase(arrayFullName[1]);

                            for (int i = 2; i < arrayFullName.Length; i++)
                            {
                                // arrayName[2] starts null, and concatenating null adds nothing.
                                // For ravi kumar sharma das the loop builds " Sharma Das", and the
                                // Trim below removes the leading space.
                                arrayName[2] += " " + Bralerio.Shared.StringLibrary.ConvertToTitleCase(arrayFullName[i]);
                            }

                            arrayName[2] = arrayName[2].Trim();
                            arrayName[3] = GetShortName(arrayName[0], arrayName[1], arrayName[2]);
                            break;
                    }
                }

                return arrayName;
            }
            catch
            {
                throw;
            }
            finally
            {
                arrayFullName = null;
            }

        }

        /// <summary>
        /// Builds a short name aimed at 21 characters. Without a middle name it keeps the last
        /// name, unless first plus space plus last exceeds 21; then it uses the last initial. With
        /// a middle name it tries, in order, the full name, then the middle initial, then first
        /// plus last, then both initials, and stops at the first that fits.
        /// </summary>
        private string GetShortName(string firstName, string middleName, string lastName)
        {
            string shortName = null;

            try
            {
                if (middleName == "")
                {
                    shortName = firstName + " ";
                    if ((shortName.Length + lastName.Length) > 21)
                    {
                        shortName += lastName.Substring(0, 1).ToUpper();
                    }
                    else
                    {
                        shortName += lastName;
                    }
                }
                else
                {
                    shortName = firstName + " " + middleName + " " + lastName;
                    if (shortName.Length > 21)
                    {
                        shortName = firstName + " " + middleName.Substring(0, 1).ToUpper() + " " + lastName;
                        if (shortName.Length > 21)
                        {
                            // Example: Venkataraman Subramanian Krishnan has 33 characters and
                            // Venkataraman S Krishnan has 23, so this step gives Venkataraman
                            // Krishnan at exactly 21, which is kept.
                            shortName = firstName + " " + lastName;
                            if (shortName.Length > 21)
                            {
                                shortName = firstName + " " + middleName.Substring(0, 1).ToUpper() + " " + lastName.Substring(0, 1).ToUpper();
                            }
                        }
                    }
                }

                return shortName;
            }
            catch
            {
                throw;
            }
        }

    }
}
