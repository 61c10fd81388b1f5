/*
 * Holds one sign-in reward. The constructor takes amount before classify and itemId last, and
 * itemId defaults to -1 when omitted.
 */
using System;

namespace SolriVio.Client
{
    public class SignInOutput
    {
        public SignInRewardType Type;
        public int ItemId;
        public int Amount;
        public int Classify;

        public SignInOutput(SignInRewardType type, int amount, int classify, int itemId = -1)
        {
            Type = type;
            Amount = amount;
            Classify = classify;
            ItemId = itemId;
        }
    }
}
