/*
 * Converts the raw integer into a ChallengeValidation value and passes it to the current
 * character's ArenaChallengeInvalid handler.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class ArenaChallengeInvalid
    {
        public static void Execute (int invalidType)
        {
            ChallengeValidation invalidValidation = (ChallengeValidation)System.Enum.ToObject (typeof(ChallengeValidation), invalidType);
            GameWorld.Instance.CurrentCharacter.ArenaChallengeInvalid (invalidValidation);
        }
    }
}
