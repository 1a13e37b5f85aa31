/*
 * Serves the distributor master through the IDEMasterDALNew contract. Each call creates a fresh
 * Distributor over the shared DataLib and returns whatever that object's matching method returns.
 * Lookup data, validation and filter parameters are stubs: they return null or false and ignore
 * their inputs.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.Shared.VMGold;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	/// <summary>
	/// Summary description for DistributorMaster.
	/// </summary>
	public class DistributorMaster: IDEMasterDALNew
	{
		/// <summary>
		/// Connection wrapper handed in by the constructor and passed to every Distributor created
		/// here; nothing in this class changes it.
		/// </summary>
		private	DataLib			dataLibrary = null;

		public DistributorMaster(DataLib dataLib)
		{
			this.dataLibrary	= dataLib;
		}
		#region IDEMasterDAL Members

		/// <summary>
		/// Always reads as null, and assignments are discarded, so a caller cannot use it to carry
		/// filter state between calls.
		/// </summary>
		public Shared.DBParameters FilterParameters
		{
			get
			{
				return null;
			}
			set
			{
				//no implementation
			}
		}

		/// <summary>
		/// For Future Use
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public System.Data.DataSet GetLookUpViewData(Shared.DBParameters parameters)
		{
			return null;
		}

		/// <summary>
		/// For Future Use
		/// </summary>
		/// <param name="masterRow"></param>
		/// <returns></returns>
		public bool ValidateMaster(System.Data.DataRow masterRow)
		{
			return false;
		}

		/// <summary>
		/// Each of the four delegating methods builds a new Distributor per call, so nothing
		/// carries over between calls except the shared DataLib, and any exception is rethrown
		/// unchanged.
		/// </summary>
		public DataRow GetMasterRow(Object distributorID)
		{
			Distributor distributor			= null;
			
			try
			{
				distributor					= new Distributor(this.dataLibrary);

				return distributor.GetMasterRow(distributorID);
			}

			catch
			{
				throw;
			}
			finally
			{
				distributor					= null;
			}
		}

		public DataTable GetMasterKeyData(string sortColumn)
		{
			Distributor distributor					= null;
			
			try
			{
				distributor					= new Distributor(this.dataLibrary);

				return distributor.GetMasterKeyData(sortColumn);
			}

			catch
			{
				throw;
			}
			finally
			{
				distributor					= null;
			}
		}
		
		public bool DeleteMaster(Object distributorID)
		{
			Distributor distributor					= null;
			
			try
			{
				distributor					= new Distributor(this.dataLibrary);

				return distributor.DeleteMaster(distributorID);
			}

			catch
			{
				throw;
			}
			finally
			{
				distributor					= null;
			}
		}
		
		public bool SaveMaster(DataRow distributorRow)
		{
			Distributor distributor					= null;
			
			try
			{
				distributor					= new Distributor(this.dataLibrary);

				return distributor.SaveMaster(distributorRow);
			}

			catch
			{
				throw;
			}
			finally
			{
				distributor					= null;
			}
		}

		#endregion
	}
}
