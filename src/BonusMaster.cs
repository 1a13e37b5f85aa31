/*
 * Implements IDEMasterDAL for bonus records by creating a new Bonus over the shared DataLib for
 * each row, key-list, save or delete call and returning its result. Uniqueness checks go to
 * DEMasterValidate with the Bonus master type. Exceptions from either helper reach the caller
 * unchanged.
 */
using System.Data;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
	public class BonusMaster: Bralerio.AppServices.DataAccess.IDAL.VMGold.IDEMasterDAL
	{
		DataLib dataLibrary = null;
		public BonusMaster(DataLib dataLib)
		{
			this.dataLibrary = dataLib;
		}

		#region IDEMasterDAL Members

		public bool ValidateMaster(DataRow bonusRow)
		{

			DEMasterValidate bonusMasterValidation = null;

			try
			{
				bonusMasterValidation = new DEMasterValidate(this.dataLibrary);
				// Returns whatever CheckUniqueValidation decides for this row under
				// MFDEMasters.Bonus; the finally block only clears the local reference.
				return ( bonusMasterValidation.CheckUniqueValidation(bonusRow,MFDEMasters.Bonus));
			}
			catch
			{
				throw;
			}
			finally
			{
				bonusMasterValidation = null;
			}
		}

		public DataRow GetMasterRow(object bonusID)
		{
			Bonus bonus = null;

			try
			{
				bonus = new Bonus(this.dataLibrary);
				return bonus.GetMasterRow(bonusID);
			}
			catch
			{
				throw;
			}
			finally
			{
				bonus = null;
			}
		}

		public bool DeleteMaster(object bonusID)
		{
			Bonus bonus = null;

			try
			{
				bonus = new Bonus(this.dataLibrary);
				// Bonus.DeleteMaster runs spBonusDelete directly, with no dependency lookup before
				// it like the one the agency delete has.
				return bonus.DeleteMaster(bonusID);
			}
			catch
			{
				throw;
			}
			finally
			{
				bonus = null;
			}
		}

		public bool SaveMaster(DataRow bonusRow)
		{
			Bonus bonus = null;

			try
			{
				bonus = new Bonus(this.dataLibrary);
				return (bonus.SaveMaster(bonusRow));
			}
			catch
			{
				throw;
			}
			finally
			{
				bonus = null;
			}
		}

		public DataTable GetMasterKeyData(string sortColumn)
		{
			Bonus bonus = null;

			try
			{
				bonus = new Bonus(this.dataLibrary);
				return bonus.GetMasterKeyData(sortColumn);
			}
			catch
			{
				throw;
			}
			finally
			{
				bonus = null;
			}
		}

		#endregion		
	}
}
