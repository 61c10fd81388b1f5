/*
 * Raises the static, parameterless OnExecute event when an explore fails. A call with no
 * subscribers does nothing.
 */
using System;

namespace SolriVio.Client.Command
{
    public class ExploreFailed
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
