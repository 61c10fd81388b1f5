/*
 * Raises the static, parameterless OnExecute event when explore info ends. A call with no
 * subscribers does nothing.
 */
using System;

namespace SolriVio.Client.Command
{
    public class ExploreInfoEnd
    {
        public static event Action OnExecute;

        public static void Execute()
        {
            if (OnExecute != null)
            {
                OnExecute();
            }
        }
    }
}
