/*
 * Raises the static OnExecute event with the kickout type. Nothing happens if no handler is
 * subscribed.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class Kickout
    {
        public static event Action<KickoutType> OnExecute;

        public static void Execute(KickoutType type)
        {
            if (OnExecute != null)
            {
                OnExecute(type);
            }
        }
    }
}
