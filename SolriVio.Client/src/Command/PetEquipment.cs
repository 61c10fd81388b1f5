/*
 * Three handlers pass pet equipment updates to the current character, casting the integer
 * equipment type to Base.EquipmentType first. In turn they refresh just the equipment ID, the
 * whole entry (UID, ID and level), or just the level.
 */
using SolriVio.Client.Config;

namespace SolriVio.Client.Command
{
	public class PetEquipmentIDInfo
	{
		public static void Execute(string petUID, int equipmentType, int id)
		{
			GameWorld.Instance.CurrentCharacter.RefreshPetEquipmentID (petUID, (Base.EquipmentType)equipmentType, id);
		}
	}

	public class PetEquipmentInfo
	{
		public static void Execute(string petUID, int equipmentType, string UID, int id, int level)
		{
			GameWorld.Instance.CurrentCharacter.RefreshPetEquipment (petUID, (Base.EquipmentType)equipmentType, UID, id, level);
		}
	}

	public class PetEquipmentLevelInfo
	{
		public static void Execute(string petUID, int equipmentType, int level)
		{
			GameWorld.Instance.CurrentCharacter.RefreshPetEquipmentLevel (petUID, (Base.EquipmentType)equipmentType, level);
		}
	}
}
