/*
 * Groups thin command classes for the hallow power feature. Two push a level and a position array
 * to the current character, either for the character itself or for a pet chosen by UID. Others ask
 * the character to install an item at a position or to upgrade the level. The pet variants differ
 * only in passing the pet UID first. ActorActionStart does not touch the character; it relays a
 * combat action to OnExecute subscribers.
 */
namespace SolriVio.Client.Command
{
	/// <summary>
	/// 圣光系统数据
	/// </summary>
	public class HallowPowerInfo
	{
		public HallowPowerInfo()
		{
		}
		
		public static void Execute(int hallowPowerLv, int[] postions)
		{
			GameWorld.Instance.CurrentCharacter.RefreshHallowPower(hallowPowerLv, postions);
		}
	}
	
	/// <summary>
	/// 欲灵的圣光系统数据
	/// </summary>
	public class PetHallowPowerInfo
	{
		public PetHallowPowerInfo()
		{
		}
		
		/// <summary>
		/// UID selects the pet whose hallow power level and positions the character refreshes.
		/// </summary>
		public static void Execute(string UID, int hallowPowerLv, int[] postions)
		{
			GameWorld.Instance.CurrentCharacter.RefreshPetHallowPower(UID, hallowPowerLv, postions);
		}
	}
	
	public class InstallHallowPowerItem
	{
		public InstallHallowPowerItem()
		{
		}
		
		public static void Execute(int pos)
		{
			GameWorld.Instance.CurrentCharacter.InstallHallowPowerItem(pos);
		}
	}
	
	public class UpgradeHallowPowerLv
	{
		public UpgradeHallowPowerLv()
		{
		}
		
		public static void Execute()
		{
			GameWorld.Instance.CurrentCharacter.UpgradeHallowPowerLv();
		}
	}
	
	public class PetInstallHallowPowerItem
	{
		public PetInstallHallowPowerItem()
		{
		}
		
		public static void Execute(string UID, int pos)
		{
			GameWorld.Instance.CurrentCharacter.PetInstallHallowPowerItem(UID, pos);
		}
	}
	
	public class PetUpgradeHallowPowerLv
	{
		public PetUpgradeHallowPowerLv()
		{
		}
		
		public static void Execute(string UID)
		{
			GameWorld.Instance.CurrentCharacter.PetUpgradeHallowPowerLv(UID);
		}
	}
	
	// 角色出手
	public class ActorActionStart
	{
		/// <summary>
		/// Invokes subscribers with the source, target and skill id; a null event means no
		/// subscribers, so nothing runs.
		/// </summary>
		public static void Execute(string sourceUID, string targetUID, int skillID)
		{
			if (OnExecute != null)
			{
				OnExecute(sourceUID, targetUID, skillID);
			}
		}
		
		public delegate void ActorActionStartHandler(string sourceUID, string targetUID, int skillID);
		public static event ActorActionStartHandler OnExecute;
	}
}
