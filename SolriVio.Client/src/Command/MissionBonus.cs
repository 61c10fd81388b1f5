/*
 * Turns a flat list of reward type and count pairs into Reward objects, then passes them with the
 * result index to the current character.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class MissionBonus
    {
        public static void Execute (int resultIndex, params int[] contents)
        {
            List<Reward> rewards = new List<Reward> ();

            // Reads contents two at a time, even slots as reward types and odd slots as counts, so
            // {3, 50, 7, 2} yields two rewards. An odd length throws IndexOutOfRangeException on
            // the last pair.
            for (int i = 0; i < contents.Length; i += 2) {
                RewardType reward = (RewardType)contents [i];
                int count = contents [i + 1];
                rewards.Add (new Reward (reward, count));
            }          

            GameWorld.Instance.CurrentCharacter.DoMissionBonus (resultIndex, rewards);
        }
    }
}
