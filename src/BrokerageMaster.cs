/*
 * Implements IDEMasterDALExtended for brokerage entries by creating a new Brokerage over the
 * shared DataLib for each lookup, row, key-list, save or delete call and returning its result.
 * Unique-key checks go to DEMasterValidate with the BrokerageEntry master type. Each finally block
 * only clears the local reference, and every exception reaches the caller unchanged.
 */
using System.Data;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	public class BrokerageMaster: Bralerio.AppServices.DataAccess.IDAL.VMGold.IDEMasterDALExtended
	{
		DataLib dataLibrary = null;
		public BrokerageMaster(DataLib dataLib)
		{
			this.dataLibrary = dataLib;
		}

		#region IDEMasterDAL Members

		public DataSet GetLookUpViewData(Bralerio.Shared.DBParameters parameters)
		{
			Brokerage brokerage = null;

			try
			{
				brokerage = new Brokerage(this.dataLibrary);
				// The parameters reach Brokerage as given; it needs a non-empty collection with
				// non-null values and names the first returned table Fund.
				return brokerage.GetLookUpViewData(parameters);
			}
			catch
			{
				throw;
			}
			finally
			{
				brokerage = null;
			}
		}

		public bool ValidateMaster(DataRow brokerageRow)
		{

			DEMasterValidate brokerageMasterValidation = null;

			try
			{
				brokerageMasterValidation = new DEMasterValidate(this.dataLibrary);
				// The check runs under MFDEMasters.BrokerageEntry, and its verdict is returned as
				// it is.
				return ( brokerageMasterValidation.CheckUniqueValidation(brokerageRow,MFDEMasters.BrokerageEntry));
			}
			catch
			{
				throw;
			}
			finally
			{
				brokerageMasterValidation = null;
			}
		}

		public DataRow GetMasterRow(object brokCommID)
		{
			Brokerage brokerage = null;

			try
			{
				brokerage = new Brokerage(this.dataLibrary);
				return brokerage.GetMasterRow(brokCommID);
			}
			catch
			{
				throw;
			}
			finally
			{
				brokerage = null;
			}
		}

		public bool DeleteMaster(object brokCommID)
		{
			Brokerage brokerage = null;

			try
			{
				brokerage = new Brokerage(this.dataLibrary);
				return brokerage.DeleteMaster(brokCommID);
			}
			catch
			{
				throw;
			}
			finally
			{
				brokerage = null;
			}
		}

		public bool SaveMaster(DataRow brokerageRow)
		{
			Brokerage brokerage = null;

			try
			{
				brokerage = new Brokerage(this.dataLibrary);
				// Brokerage.SaveMaster needs BrokType, FundID, OffeType and UserId to be non-null,
				// or conversion throws before anything is sent.
				return (brokerage.SaveMaster(brokerageRow));
			}
			catch
			{
				throw;
			}
			finally
			{
				brokerage = null;
			}
		}

		public DataTable GetMasterKeyData(string sortColumn)
		{
			Brokerage brokerage = null;

			try
			{
				brokerage = new Brokerage(this.dataLibrary);
				return brokerage.GetMasterKeyData(sortColumn);
			}
			catch
			{
				throw;
			}
			finally
			{
				brokerage = null;
			}
		}

		#endregion		
	}
}
