/*
 * Lets the current character run its TitanInfoEnd first, so OnExecute subscribers run only after
 * that call has returned.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class TitanInfoEnd
    {
        public static event Action OnExecute;

        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.TitanInfoEnd();

            if (OnExecute != null)
                OnExecute();
        }
    }
}
