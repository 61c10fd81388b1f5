/*
 * Raises the static OnExecute event with money and double count; with no subscribers the call does
 * nothing.
 */
using System;

namespace SolriVio.Client.Command
{
    public class ExchangeMoneySucceed
    {
        public static event Action<int, int> OnExecute;
        public static void Execute(int money, int doubleTimes)
        {
            if (OnExecute != null)
            {
                OnExecute.Invoke(money, doubleTimes);
            }
        }
    }
}
