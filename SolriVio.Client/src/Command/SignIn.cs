/*
 * Four forwarders pass sign-in data to the current character unchanged: the reward outputs as four
 * arrays in their given order, the received indexes, the received flag, and a returned reward
 * index, which goes to SignIn.
 */
namespace SolriVio.Client.Command
{
    public class RefreshSignInOutputs
    {
        public static void Execute(int[] types, int[] ids, int[] amounts, int[] classifies)
        {
            GameWorld.Instance.CurrentCharacter.RefreshSignInOutputs(types, ids,amounts,classifies);
        }
    }

    public class RefreshRecieveSignInIndexes
    {
        public static void Execute(int[] recieves)
        {
            GameWorld.Instance.CurrentCharacter.RefreshRecieveSignIn(recieves);
        }
    }

    public class RefreshHasRecieveSignIn
    {
        public static void Execute(bool hasRecieve)
        {
            GameWorld.Instance.CurrentCharacter.RefreshHasRecieveSignIn(hasRecieve);
        }
    }

    public class ReturnSignInRewardIndex
    {
        public static void Execute(int index)
        {
            GameWorld.Instance.CurrentCharacter.SignIn(index);
        }
    }
}
