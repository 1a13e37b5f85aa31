/*
 * Exposes commission bill maintenance through IDEMasterDALExtended by creating a CommissionBillMI
 * over the stored DataLib for each row, key-list, save or delete call and passing its result back.
 * Unique-key checks go to MasterValidateMI with the CommissionBill master type. Filtering and
 * lookup views are not supported: FilterParameters reads as null and discards writes, and
 * GetLookUpViewData returns null.
 */
using System.Data;
using System.Data.SqlClient;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	public class CommissionBillMasterMI: Bralerio.AppServices.DataAccess.IDAL.VMGold.IDEMasterDALExtended
	{
		/// <summary>
		/// Every helper created below receives this; the parameterless constructor leaves it null,
		/// so those helpers then receive null.
		/// </summary>
		DataLib dataLibrary = null;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public CommissionBillMasterMI ()
		{ }

		/// <summary>
		/// Constructor with agruments
		/// </summary>
		/// <param name="datalib"></param>
		public CommissionBillMasterMI(Bralerio.Shared.DataAccess.DataLib datalib)
		{
			this.dataLibrary = datalib;
		}

		#region IDEMasterDAL Members

		public Bralerio.Shared.DBParameters FilterParameters
		{
			get
			{
				return null;
			}
			set
			{
				// do nothing
			}
		}

		/// <summary>
		/// Returns null whatever the parameters are, so callers get no lookup DataSet from this
		/// master.
		/// </summary>
		public DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
		{
			return null;
		}

		public bool ValidateMaster(DataRow masterRow)
		{
			try
			{
				MasterValidateMI masterValidateMI = new MasterValidateMI(this.dataLibrary);
				// Returns CheckUniqueValidation's verdict for the row under
				// MIDEMaster.CommissionBill.
				return masterValidateMI.CheckUniqueValidation(masterRow, MIDEMaster.CommissionBill);
			}
			catch
			{
				throw;
			}
		}

		public DataRow GetMasterRow(object CommBillID)
		{
			try
			{
				CommissionBillMI commissionBill = new CommissionBillMI(this.dataLibrary);
				return commissionBill.GetMasterRow(CommBillID);
			}
			catch
			{
				throw;
			}
		}
        public DataTable GetMasterKeyData(string sortColumn)
		{
			try
			{
				CommissionBillMI commissionBill = new CommissionBillMI(this.dataLibrary);
				return commissionBill.GetMasterKeyData(sortColumn);
			}
			catch
			{
				throw;
			}
		}

		public bool DeleteMaster(object commBillID)
		{
			try
			{
				CommissionBillMI commissionBill = new CommissionBillMI(this.dataLibrary);
				// The id is passed through unconverted, and any exception from CommissionBillMI
				// reaches the caller unchanged.
				return commissionBill.DeleteMaster(commBillID);
			}
			catch
			{
				throw;
			}
		}

		public bool SaveMaster(DataRow commBillRow)
		{
			try
			{
				CommissionBillMI commissionBill = new CommissionBillMI(this.dataLibrary);
				return commissionBill.SaveMaster(commBillRow);
			}
			catch
			{
				throw;
			}
		}
		#endregion

	}
}
