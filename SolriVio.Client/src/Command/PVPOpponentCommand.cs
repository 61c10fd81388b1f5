/*
 * Each class here forwards one PVP opponent message to the current character and assumes that
 * character already exists. The three info handlers pass their raw field dictionaries on without
 * reading them. PVPOppoentInfoEnd carries no data and only marks the end of a batch of opponent
 * info.
 */
using System.Collections.Generic;
namespace SolriVio.Client.Command
{
    public class HasRobSlave
    {
        public static void Execute(int index)
        {
            GameWorld.Instance.CurrentCharacter.HasRobSlave(index);
        }
    }

    public class PVPOppoentInfoEnd
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.PVPOppoentInfoEnd();
        }
    }

    public class PVPOpponentGoddessInfo
    {
        public static void Execute(Dictionary<string, object> fields)
        {
            GameWorld.Instance.CurrentCharacter.RefreshPVPOpponentGoddess(fields);
        }
    }

    public class PVPOpponentInfo
    {
        public static void Execute(Dictionary<string, object> fields)
        {
            GameWorld.Instance.CurrentCharacter.RefreshPVPOpponent(fields);
        }
    }

    public class PVPOpponentPetInfo
    {
        public static void Execute(Dictionary<string, object> fields)
        {
            GameWorld.Instance.CurrentCharacter.RefreshPVPOpponentPet(fields);
        }
    }
}
