// SQL Server stand-in (see README): the tables and one short entry a procedure that the DAL
// calls, each computing its answer from the data the server holds.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SqlServerStandIn
{
    public partial class StandInServer
    {
        private const string SipSave = "FundID FoliID StarDate EndDate Amount Frequency NoOfInst EntrLoad PaymMode BankName BankBran MICRNumb BankAccoType BankAccoNumb BrokFrom BrokFromID SaleChanID BranID NextSIPDate DistID IsAutoCrea Remarks ModiBy DiviOpti DiviRemiBy SweeFundID - SIPID CeasDate SIPDay RegiTranNumb EntrMode BrokRateOffe CalcOn Objective IHNo RegiID RegiFundCode SIPDay2 SIPDay3 SIPDay4 SIPDay5 DistCode Status UploadFileLogID RegiDate SIPRegiNo SIPDay6";
        private const string StpSave = "FoliID FundIDFrom FundIDTo Remarks StarDate EndDate ExitLoad EntrLoad TranType Frequency NoOfTran WithBasi WithAmou WithUnit NextSTPDate IsAutoCrea ModiBy BrokFrom BrokFromID SaleChanID BranID DistID DiviOpti DiviRemiBy SweeFundID - STPID BrokRateOffe CalcOn RegiTranNumb UploadFileLogID CeasDate";
        private const string SwpSave = "FundID FoliID StarDate EndDate WithType ExitLoad Frequency NoOfInst WithBasi WithAmou WithUnit NextSWPDate Remarks IsAutoCrea ModiBy - SWPID";
        private const string DistributorSave = "DistName DistCode ARN ValiUpto ModiBy DistID EUIN ShortName Initials - CCNo ISACTIVE DPID ClieID GSTRegNumb PAN";
        private const string UpfrontSave = "DistID BrokFrom BrokFromID StatDate PeriFrom PeriTo StatID ModiBy - - - - -";

        /// <summary>
        /// The columns of each table: a master's are its key and the values its save stores, plus
        /// what else its SaveMaster reads from the row.
        /// </summary>
        private static readonly Dictionary<string, string[]> Schema = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["Agency"] = Columns("AgenID InsuID AgenInit AgenCode AgenType AgenName AgenShorName LiceReneDate ModiBy"),
            ["UXpolicy"] = Columns("PoliKey AgenID"),
            ["Bonus"] = Columns("BonuID FundID BonuRatiFirsValu BonuRatiSecoValu RecoDate ModiBy"),
            ["Brokerage"] = Columns("BrokCommID Title BrokType FundID OffeType OffeReceID UserId"),
            ["Fund"] = Columns("FundID FundName AMCID FundClasID"),
            ["CommBill"] = Columns("CommBillID BillCode BillDate PaymPeriStarDate PaymPeriEndDate AgenID FirsYearComm ReneComm BonuComm TopUpComm Recoveries ServTax TDS OtheDedu NettAmou ModeofPaym CheqNumb BankBran Remarks ModiBy"),
            ["UXCommReceived"] = Columns("CommRecdID CommBillID"),
            ["GroupMember"] = Columns("MembID GroupID IsGrouHead MembInde SaluCode FirstName MiddleName LastName ShortName FullName Mobile Email Pan SourceId Salutation ReferralCode"),
            ["CustGroup"] = Columns("GroupID GroupCode GroupName"),
            ["Registration"] = Columns("Name MobNo Email Password Pincode City StateID"),
            ["Distributor"] = Columns("DistID " + DistributorSave),
            ["EmpanelledAMC"] = Columns("DistID AMCID"),
            ["Transaction"] = Columns("TranID PlanType PlanID FoliID FundID TranDate TranType Amount Units DistID Remarks ModiBy"),
            ["Dividend"] = Columns("DiviID FundID RecoDate DiviRate CorpDiviRate DiviAmou CorpDiviAmou ModiBy"),
            ["FolioAlert"] = Columns("FoliAlerID FundID FoliID StopLossAt BookProfAt CommByEmai CommBySMS CommByPhon"),
            ["Folio"] = Columns("FoliID FoliNo AMCID"),
            ["FundClass"] = Columns("FundClasID FundClasDesc FundCateID"),
            ["RebaPortLog"] = Columns("LogID RequestID APIKey InputInfo type UserId Url GroupID MembID"),
            ["RiskApp"] = Columns("GroupID MembID RiskApp"),
            ["Rider"] = Columns("RideID InsuID RideName RideShorName RideDeta ModiBy"),
            ["SIP"] = Columns("SIPID " + SipSave + " AMCID SIPTranDate Mode PlanSave IsPartiallySave"),
            ["SIPDetail"] = Columns("SIPID DueDate"),
            ["AutoTransactionPendingLog"] = Columns("PlanType PlanID TranDate"),
            ["FundHoliday"] = Columns("FundID HoliDate"),
            ["STP"] = Columns("STPID " + StpSave + " AMCID Mode PlanSave BrokRate IsPartiallySave"),
            ["SWP"] = Columns("SWPID " + SwpSave + " AMCID Mode PlanSave IsPartiallySave"),
            ["Otp"] = Columns("ID OTP MobileNO Source"),
            ["SubBrokCategory"] = Columns("CateID CateName"),
            ["SubBrokCateRule"] = Columns("RuleID CateID WEFDate EquiAUM HybrAUM DebtAUM LiquAUM TotaAUM"),
            ["SubBrokProcess"] = Columns("ProcDate"),
            ["UlipFund"] = Columns("FundID InsuID FundName FundShorName FundCate InceDate"),
            ["UpfrontReconcillation"] = Columns("StatID " + UpfrontSave),
        };

        private static string[] Columns(string names) => names.Split(' ').Where(name => name != "-").Distinct().ToArray();

        private void Proc(string name, Func<Call, DataTable[]> procedure) => procedures.Add(name, procedure);

        /// <summary>
        /// The list, read and delete procedures of a master; its save too when one is named.
        /// </summary>
        private void Master(string table, string key, string keyRows, string getRow, string delete, string save = null, string saveColumns = null)
        {
            Proc(keyRows, c => KeyRows(table, key, c));
            Proc(getRow, c => GetRow(table, key, c.Int(0)));
            Proc(delete, c => Delete(table, key, c.Int(0)));
            if (save != null)
                Proc(save, c => { Save(table, key, c, saveColumns); return None; });
        }

        private static readonly DataTable[] None = new DataTable[0];

        /// <summary>
        /// Sets the @count output (the last argument) to the number of other rows with the values.
        /// </summary>
        private DataTable[] CountOthers(Call c, string table, string key, int keyIndex, params object[] columnsAndValues)
        {
            c.Out(c.Count - 1, Others(table, key, c[keyIndex], columnsAndValues).Length);
            return None;
        }

        private void RegisterProcedures()
        {
            // 1. Agency
            Master("Agency", "AgenID", "spAgencyGetKeyRows", "spGetAgencyRow", "spAgencyDelete", "spSaveAgency", "InsuID AgenInit AgenCode AgenType AgenName AgenShorName LiceReneDate ModiBy AgenID");
            Proc("spAgencyCheckUnique", c => CountOthers(c, "Agency", "AgenID", 2, "InsuID", c[0], "AgenCode", c[1]));

            // 2. Bonus
            Master("Bonus", "BonuID", "spBonusGetKeyRows", "spBonusGetRow", "spBonusDelete", "spBonusSave", "FundID BonuRatiFirsValu BonuRatiSecoValu RecoDate ModiBy BonuID -");
            Proc("spBonusCheckUnique", c => Scalar(Others("Bonus", "BonuID", 0, "RecoDate", c.Date(0), "FundID", c[1]).Length));

            // 3. Brokerage: 1 title clash, 2 combination clash, 3 one other rule with both.
            Master("Brokerage", "BrokCommID", "spBrokerageGetKeyRow", "spBrokerageGetRow", "spBrokerageDelete", "spBrokerageSave", "BrokCommID Title BrokType FundID OffeType OffeReceID UserId");
            Proc("spBrokerageCheckUnique", c =>
            {
                DataRow[] others = Others("Brokerage", "BrokCommID", c[1]);
                Func<DataRow, bool> title = row => Same(row["Title"], c[0]);
                Func<DataRow, bool> combination = row => Same(row["BrokType"], c[2]) && Same(row["FundID"], c[3]) && Same(row["OffeType"], c[4]) && Same(row["OffeReceID"], c[5]);
                c.Out(6, others.Any(row => title(row) && combination(row)) ? 3 : others.Any(title) ? 1 : others.Any(combination) ? 2 : 0);
                return None;
            });
            Proc("spBrokerageGetLookUp", c => new[] { Project("Fund", Where("Fund", "AMCID", c.Int(0))) });

            // 4. Commission bill
            Master("CommBill", "CommBillID", "spCommBillGetKeyRows", "spCommBillGetRow", "spCommBillDelete", "spCommBillSave", "BillCode BillDate PaymPeriStarDate PaymPeriEndDate AgenID FirsYearComm ReneComm BonuComm TopUpComm Recoveries ServTax TDS OtheDedu NettAmou ModeofPaym CheqNumb BankBran Remarks ModiBy CommBillID");
            Proc("spCommBillCheckUnique", c => CountOthers(c, "CommBill", "CommBillID", 1, "BillCode", c[0]));

            // 5 and 12. Customer registration and sign-up
            Proc("SpCustExists", c =>
            {
                DataRow member = Rows("GroupMember").FirstOrDefault(row => Same(row["Mobile"], c[1]) || Same(row["Email"], c[2]));
                c.Out(5, member == null ? "" : "Customer is already registered.");
                return new[] { Project(new DataRow[0], "GroupID", "MembID").Rows.Add(member == null ? new object[] { "", DBNull.Value } : new[] { member["GroupID"], member["MembID"] }).Table };
            });
            Proc("spNewGroupCodeGet", c =>
            {
                string series = c.Str(0);
                int last = Rows("CustGroup").Select(row => Convert.ToString(row["GroupCode"]))
                    .Where(code => code.StartsWith(series, StringComparison.OrdinalIgnoreCase) && int.TryParse(code.Substring(series.Length), out _))
                    .Select(code => int.Parse(code.Substring(series.Length))).DefaultIfEmpty(0).Max();
                c.Out(1, series + (last + 1).ToString("000"));
                return None;
            });
            Proc("spGroupMembersCountGet", c => Scalar(Rows("GroupMember").Length));
            Proc("SpInsertUcRegiData", c =>
            {
                if (c.Count == 5)
                {
                    // Sign-up: Name, MobNo, Email, Password, @output.
                    bool registered = Rows("Registration").Any(row => Same(row["MobNo"], c[1]) || Same(row["Email"], c[2]));
                    if (!registered)
                        Add("Registration", "Name", c[0], "MobNo", c[1], "Email", c[2], "Password", c[3]);
                    c.Out(4, registered ? 0 : 1);
                    return None;
                }
                Add("Registration", "Name", c[0], "MobNo", c[1], "Email", c[2], "Password", c[3], "Pincode", c[4], "City", c[8], "StateID", c[9]);
                int groupID = NextKey("CustGroup", "GroupID");
                Add("CustGroup", "GroupID", groupID, "GroupCode", c[5], "GroupName", c[6]);
                c.Out(7, groupID);
                return None;
            });
            Proc("spCheckGroupMemberShortNameUnique", c =>
            {
                c.Out(3, Others("GroupMember", "MembID", c[1], "GroupID", c[0], "ShortName", c[2]).Length == 0);
                return None;
            });
            Proc("spGroupMemberApi", c =>
            {
                c.Out(9, 0);
                Save("GroupMember", "MembID", c, "GroupID IsGrouHead MembInde SaluCode FirstName MiddleName LastName ShortName FullName MembID Mobile Email Pan SourceId Salutation ReferralCode");
                return None;
            });

            // 6. Distributor
            Proc("spDistributorGetKeyRows", c => KeyRows("Distributor", "DistID", c));
            Proc("spDistributorGetRow", c =>
            {
                DataTable row = Project("Distributor", Where("Distributor", "DistID", c.Int(0)));
                row.Columns.Add("AMCIDs", typeof(object));
                foreach (DataRow distributor in row.Rows)
                    distributor["AMCIDs"] = string.Join("~", Where("EmpanelledAMC", "DistID", c.Int(0)).Select(mapping => mapping["AMCID"]));
                return new[] { row };
            });
            Proc("spDistributorSave", c =>
            {
                bool codeInUse = Others("Distributor", "DistID", c[5], "DistCode", c[1]).Length > 0;
                c.Out(9, codeInUse ? "Distributor Code already exists." : "");
                if (!codeInUse)
                    Save("Distributor", "DistID", c, DistributorSave);
                return None;
            });
            Proc("spEmpanalledAMCSave", c =>
            {
                if (!Where("EmpanelledAMC", "DistID", c[0]).Any(row => Same(row["AMCID"], c[1])))
                    Add("EmpanelledAMC", "DistID", c[0], "AMCID", c.Int(1));
                return None;
            });
            Proc("spEmpanalledAMCMappDelete", c =>
            {
                string[] kept = c.Str(0).Split(',');
                foreach (DataRow row in Where("EmpanelledAMC", "DistID", c[1]).Where(row => !kept.Any(id => Same(row["AMCID"], id))))
                    row.Delete();
                Table("EmpanelledAMC").AcceptChanges();
                return None;
            });
            Proc("spDistributorTransactionCount", c =>
            {
                bool hasTransactions = Where("Transaction", "DistID", c[0]).Length > 0;
                c.Out(1, hasTransactions ? "Distributor has transactions. It cannot be deleted." : "");
                if (!hasTransactions)
                {
                    Delete("Distributor", "DistID", c[0]);
                    Delete("EmpanelledAMC", "DistID", c[0]);
                }
                return None;
            });

            // 7. Dividend
            Master("Dividend", "DiviID", "spDividendGetKeyRows", "spDividendGetRow", "spDividendDelete", "spDividendSave", "DiviID FundID RecoDate DiviRate CorpDiviRate DiviAmou CorpDiviAmou ModiBy -");
            Proc("spDividendCheckUnique", c => Scalar(Others("Dividend", "DiviID", 0, "RecoDate", c.Date(0), "FundID", c[1]).Length));

            // 8. Folio alert; 14 to 16 use its lookup too.
            Master("FolioAlert", "FoliAlerID", "spFolioAlertGetKeyRows", "spFolioAlertGetRow", "spFolioAlertDelete");
            Proc("spFolioAlertSave", c =>
            {
                Save("FolioAlert", "FoliAlerID", c, "FundID FoliID StopLossAt BookProfAt CommByEmai CommBySMS CommByPhon FoliAlerID -");
                c.Out(8, "");
                return None;
            });
            Proc("spTransactionGetLookUp", c => new[]
            {
                Project("Folio", Where("Folio", "AMCID", c.Int(0))),
                Project("Fund", Where("Fund", "AMCID", c.Int(0))),
                Project("Fund", Where("Fund", "AMCID", c.Int(0))),
                Project("Fund", Where("Fund", "AMCID", c.Int(0))),
            });

            // 9. Fund class
            Master("FundClass", "FundClasID", "spFundClassGetKeyRow", "spFundClassGetRow", "spFundClassDelete", "spFundClassSave", "FundClasID FundClasDesc FundCateID");
            Proc("spFundClassValidateDelete", c => Scalar(Where("Fund", "FundClasID", c.Int(0)).Length));
            Proc("spFundClassCheckUnique", c => Scalar(Others("FundClass", "FundClasID", c[2], "FundClasDesc", c[0], "FundCateID", c[1]).Length));

            // 10 and 11. Rebalancing request, risk appetite and rebalancer data
            Proc("SpSaveRebaPortLog", c => GetRow("RebaPortLog", "LogID", Save("RebaPortLog", "LogID", c, "RequestID APIKey InputInfo type UserId Url GroupID MembID")));
            Proc("SpSaveRiskApp", c =>
            {
                foreach (DataRow row in Where("RiskApp", "GroupID", c[0]).Where(row => Same(row["MembID"], c[1])))
                    row.Delete();
                Table("RiskApp").AcceptChanges();
                Add("RiskApp", "GroupID", c[0], "MembID", c[1], "RiskApp", c[2]);
                return None;
            });
            Proc("SpGetRebaPortData", c => new[] { Project("RiskApp", Where("RiskApp", "GroupID", c[2]).Where(row => Same(row["MembID"], c[3]))) });

            // 13. Rider
            Master("Rider", "RideID", "spRiderGetKeyRows", "spRiderGetRow", "spRiderDelete", "spRiderSave", "InsuID RideName RideShorName RideDeta ModiBy RideID");
            Proc("spRiderCheckUnique", c => CountOthers(c, "Rider", "RideID", 2, "InsuID", c[0], "RideName", c[1]));

            // 14. SIP
            Proc("spSIPGetKeyRows", c => KeyRows("SIP", "SIPID", c));
            Proc("spSIPGetRow", c => GetRow("SIP", "SIPID", c.Int(0)));
            Proc("spSIPDelete", c => { Delete("SIPDetail", "SIPID", c.Int(0)); return Delete("SIP", "SIPID", c.Int(0)); });
            Proc("spSIPSave", c => SavePlan(c, "SIP", "SIPID", SipSave));
            Proc("spSIPDetaSave", c => { Add("SIPDetail", "SIPID", c[0], "DueDate", c[1]); return None; });
            Proc("spSIPDetaDelete", c => Delete("SIPDetail", "SIPID", c.Int(0)));
            Proc("spSipValidate", c => Duplicate(c, "SIP", "SIPID", 5, 6, "FoliID", c[1], "FundID", c[2], "StarDate", c[3], "Amount", c[4], "SIPDay", c[7]));
            Proc("spAutoTransactionPendingLogDelete", c =>
            {
                foreach (DataRow row in Where("AutoTransactionPendingLog", "PlanID", c[1]).Where(row => Same(row["PlanType"], c[2]) && ToDate(row["TranDate"]) > c.Date(3)))
                    row.Delete();
                Table("AutoTransactionPendingLog").AcceptChanges();
                return None;
            });
            Proc("spSIPNextDateUpdate", c => NextDate(c, "SIP", "SIPID", "NextSIPDate"));
            Proc("spSIPMappedDataUpdate", c =>
            {
                DataRow sip = Where("SIP", "SIPID", c[0]).First();
                object folio = c.Int(1) == 0 ? sip["FoliID"] : c[1], fund = c.Int(2) == 0 ? sip["FundID"] : c[2];
                DateTime from = c.IsNull(3) ? ToDate(sip["StarDate"]) : c.Date(3), to = c.IsNull(4) ? ToDate(sip["EndDate"]) : c.Date(4);
                foreach (DataRow row in Rows("Transaction").Where(row => row.IsNull("PlanID") && Same(row["FoliID"], folio) && Same(row["FundID"], fund)
                    && ToDate(row["TranDate"]) >= from && ToDate(row["TranDate"]) <= to))
                {
                    // The SIP plan type, as CreateTransactions stores it.
                    row["PlanType"] = 1;
                    row["PlanID"] = c[0];
                }
                return None;
            });
            Proc("spFundHolidayGetList", c => new[] { Project(Where("FundHoliday", "FundID", c[0]), "HoliDate") });
            Proc("spAutoTransactionSave", c =>
            {
                bool holiday = Where("FundHoliday", "FundID", c[3]).Any(row => ToDate(row["HoliDate"]).Date == c.Date(4).Date);
                c.Out(11, holiday ? c.Date(4).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + " is a holiday for the fund." : "");
                if (!holiday)
                    Add("Transaction", "TranID", NextKey("Transaction", "TranID"), "PlanType", c[0], "PlanID", c[1], "FoliID", c[2], "FundID", c[3], "TranDate", c[4],
                        "TranType", c[5], "Amount", c[6], "Units", c[7], "DistID", c[8], "Remarks", c[9], "ModiBy", c[10]);
                return None;
            });

            // 15. STP
            Master("STP", "STPID", "spSTPGetKeyRows", "spSTPGetRow", "spSTPDelete");
            Proc("spSTPSave", c => SavePlan(c, "STP", "STPID", StpSave));
            Proc("spSTPValidate", c => Duplicate(c, "STP", "STPID", 6, 7, "FoliID", c[1], "FundIDFrom", c[2], "FundIDTo", c[3], "StarDate", c[4], "WithAmou", c[5]));
            Proc("spSTPNextDateUpdate", c => NextDate(c, "STP", "STPID", "NextSTPDate"));

            // 16. SWP
            Master("SWP", "SWPID", "spSWPGetKeyRows", "spSWPGetRow", "spSWPDelete");
            Proc("spSWPSave", c => SavePlan(c, "SWP", "SWPID", SwpSave));
            Proc("spSWPValidate", c => Duplicate(c, "SWP", "SWPID", 5, 6, "FoliID", c[1], "FundID", c[2], "StarDate", c[3], "WithAmou", c[4]));
            Proc("spSWPNextDateUpdate", c => NextDate(c, "SWP", "SWPID", "NextSWPDate"));

            // 17. OTP
            Proc("SpSaveOtp", c => GetRow("Otp", "ID", Save("Otp", "ID", c, "ID OTP MobileNO Source")));

            // 18. Sub-broker category rules
            Proc("spSubBrokCateSaveRow", c =>
            {
                DataRow rule = Where("SubBrokCateRule", "CateID", c[0]).FirstOrDefault(row => ToDate(row["WEFDate"]) == c.Date(1));
                Save("SubBrokCateRule", "RuleID", c, "CateID WEFDate EquiAUM HybrAUM DebtAUM LiquAUM TotaAUM", rule?["RuleID"]);
                return None;
            });
            Proc("spSubBrokCateGetRow", c => new[] { Project("SubBrokCateRule", Rows("SubBrokCateRule").Where(row => ToDate(row["WEFDate"]) == c.Date(0))) });
            Proc("spSubBrokGetKeyRows", c => KeyRows("SubBrokCateRule", "RuleID", c));
            Proc("spGetSubBrokCateRulePrevProcDate", c => new[] { Project(new DataRow[0], "PrevProcDate").Rows.Add(PrevProcDate() ?? (object)DBNull.Value).Table });
            Proc("spSaveSubBrokCategory", c => GetRow("SubBrokCategory", "CateID", Save("SubBrokCategory", "CateID", c, "CateName CateID")));
            Proc("spSubBrokCateMastGetRow", c => GetRow("SubBrokCategory", "CateID", c.Int(0)));
            Proc("spSubBrokCateDelete", c =>
            {
                DataRow rule = Where("SubBrokCateRule", "RuleID", c.Int(0)).FirstOrDefault();
                if (rule != null && PrevProcDate() is DateTime processed && ToDate(rule["WEFDate"]) <= processed)
                    return Scalar("Fail");
                Delete("SubBrokCateRule", "RuleID", c.Int(0));
                return Scalar("Success");
            });

            // 19. ULIP fund
            Master("UlipFund", "FundID", "spUlipFundGetKeyRow", "spUlipFundGetRow", "spUlipFundDelete", "spUlipFundSave", "InsuID FundName FundShorName FundCate InceDate FundID");
            Proc("spUlipFundCheckUnique", c => CountOthers(c, "UlipFund", "FundID", 2, "InsuID", c[0], "FundName", c[1]));

            // 20. Upfront reconciliation statement
            Master("UpfrontReconcillation", "StatID", "spUpfrontReconcillationGetKeyRows", "spUpfrontReconcillationGetRow", "spUpfrontReconcillationDelete");
            Proc("spUpfrontReconcillationSave", c =>
            {
                bool overlaps = Others("UpfrontReconcillation", "StatID", c[6], "DistID", c[0]).Any(row => ToDate(row["PeriFrom"]) <= c.Date(5) && c.Date(4) <= ToDate(row["PeriTo"]));
                c.Out(12, overlaps ? "Statement already exists for this period." : "");
                if (!overlaps)
                    Save("UpfrontReconcillation", "StatID", c, UpfrontSave);
                return None;
            });
        }

        /// <summary>
        /// Saves a plan unless its end date is before its start date, which the @errorMessage
        /// output (the argument before the key) reports.
        /// </summary>
        private DataTable[] SavePlan(Call c, string table, string key, string saveColumns)
        {
            string[] columns = saveColumns.Split(' ');
            int start = Array.IndexOf(columns, "StarDate"), end = Array.IndexOf(columns, "EndDate"), message = Array.IndexOf(columns, key) - 1;
            bool endsBeforeStart = c.Date(end) < c.Date(start);

            c.Out(message, endsBeforeStart ? "End date is before start date." : "");
            if (!endsBeforeStart)
                Save(table, key, c, saveColumns);
            return None;
        }

        /// <summary>
        /// Sets @validateIDs to "Y" when another plan has the values, else to " ".
        /// </summary>
        private DataTable[] Duplicate(Call c, string table, string key, int keyIndex, int outIndex, params object[] columnsAndValues)
        {
            c.Out(outIndex, Others(table, key, c[keyIndex], columnsAndValues).Length > 0 ? "Y" : " ");
            return None;
        }

        /// <summary>
        /// Stores the plan's next due date: plan ID, date.
        /// </summary>
        private DataTable[] NextDate(Call c, string table, string key, string column)
        {
            foreach (DataRow row in Where(table, key, c[0]))
                row[column] = c[1];
            return None;
        }

        /// <summary>
        /// The latest sub-broker process date, null when none.
        /// </summary>
        private DateTime? PrevProcDate() => Rows("SubBrokProcess").Select(row => (DateTime?)ToDate(row["ProcDate"])).Max();
    }
}
