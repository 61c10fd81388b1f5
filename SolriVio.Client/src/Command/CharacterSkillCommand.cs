/*
 * Each class here takes one skill-related server message and passes its arguments, unchanged and
 * in the same order, to the matching method on the current character. They assume GameWorld
 * already has a current character when Execute is called.
 */
using System.Collections.Generic;
namespace SolriVio.Client.Command
{
    public class UpgradeCharacterSkillSuccess
    {
        public static void Execute(int skillId)
        {
            GameWorld.Instance.CurrentCharacter.DoCharacterUpgradeSkill(skillId);
        }
    }
    public class UpgradePetSkillSuccess
    {
        public static void Execute(string petUID, int skillId)
        {
            GameWorld.Instance.CurrentCharacter.DoUpgradePetSkillSuccess(petUID, skillId);
        }
    }

    public class PetSkillInfo
    {
        public static void Execute(string petUID, int skillId, int lv)
        {
            GameWorld.Instance.CurrentCharacter.RefreshPetSkill(petUID, skillId, lv);
        }
    }

    public class TitanOpponentSkillsInfo
    {
        /// <summary>
        /// skillsInfo is handed over as the same dictionary object, so later changes by either side
        /// are seen by both.
        /// </summary>
        public static void Execute(string uid,Dictionary<int, int> skillsInfo)
        {
            GameWorld.Instance.CurrentCharacter.RefreshTitanOpponentSkillsInfo(uid, skillsInfo);
        }
    }

}
