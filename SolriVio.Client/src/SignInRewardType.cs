/*
 * Lists the kinds of reward a sign-in can grant, with fixed integer values.
 */
namespace SolriVio.Client
{
    public enum SignInRewardType
    {
        ItemId = 0,
        ItemType = 1,
        ItemValueLimit = 2,
        Money = 3,      //金钱
        Gem = 4,        //宝石
    }


}
