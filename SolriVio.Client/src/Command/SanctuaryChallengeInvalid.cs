/*
 * Converts the raw integer into a ChallengeValidation and hands it to the current character.
 * Enum.ToObject does not check for defined members, so unknown numbers pass through as undefined
 * values.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    public class SanctuaryChallengeInvalid
    {
        public static void Execute(int invalidType)
        {
            ChallengeValidation invalid = (ChallengeValidation)Enum.ToObject(typeof(ChallengeValidation), invalidType);
            GameWorld.Instance.CurrentCharacter.SanctuaryChallengeInvalid(invalid);
        }
    }
}
