/*
 * Player-side methods read Titan formation slots and the TitanConsume alive state from the current
 * character. Opponent-side methods match a UID against the TitanOpponent, its pets, its goddess
 * and its FormationForPVPGuard map. A unit counts as dead only when it has a TitanConsume whose
 * Alive is false, so a missing record means alive.
 */
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Formation displayer for the titan hero challenge: every slot lookup uses
    /// FormationType.Titan, and opponent data comes from
    /// CurrentCharacter.TitanOpponent.
    /// </summary>
    public class TitanFormationDisplayer : PVPFormationDisplayer
    {
        public override void Dispose()
        {
            base.Dispose();
        }

        public override bool AllowCharacterOutOfFormation()
        {
            return true;
        }

        public override Client.Pet[] GetActivePetsBefore()
        {
            // Returns null when there is no current character, so callers must handle null.
            var currCharacter = GameWorld.Instance.CurrentCharacter;
            if (currCharacter == null)
                return null;
            return currCharacter.GetFormationPets(FormationType.Titan);
        }

        public override Client.Goddess GetActiveGoddessBefore()
        {
            var currCharacter = GameWorld.Instance.CurrentCharacter;
            if (currCharacter == null)
                return null;
            return currCharacter.GetFormationGoddess(FormationType.Titan);
        }

        /// <summary>
        /// A character without a TitanConsume counts as not in formation here, while
        /// IsCharacterDead treats the same case as not dead.
        /// </summary>
        public override bool IsCharacterInFormationBefore()
        {
            var currCharacter = GameWorld.Instance.CurrentCharacter;
            // Index 0 or below counts as out of formation.
            return (currCharacter.TitanConsume != null && currCharacter.TitanConsume.Alive && currCharacter.GetFormationIndex(FormationType.Titan, currCharacter.UID) > 0);
        }

        public bool IsPetDead(Client.Pet pet)
        {
            return pet.TitanConsume != null && !pet.TitanConsume.Alive;
        }

        public bool IsCharacterDead()
        {
            var currCharacter = GameWorld.Instance.CurrentCharacter;
            return (currCharacter.TitanConsume != null && !currCharacter.TitanConsume.Alive);
        }

        /// <summary>
        /// The opponent character is checked first, then its pets; any other uid, the goddess
        /// included, reports not dead.
        /// </summary>
        protected override bool isOpponentDead(string uid)
        {
            var currCharacter = GameWorld.Instance.CurrentCharacter;
            if (currCharacter.IsTitanOpponent(uid))
            {
                return (currCharacter.TitanOpponent != null && currCharacter.TitanOpponent.TitanConsume != null && !currCharacter.TitanOpponent.TitanConsume.Alive);
            }
            TitanPet titanPet = null;
            // On a match, IsTitanOpponentPet fills titanPet through the ref argument.
            if (currCharacter.IsTitanOpponentPet(uid, ref titanPet))
            {
                return (titanPet.TitanConsume != null && !titanPet.TitanConsume.Alive);
            }
            return false;
        }

        protected override bool isOpponentGoddess(string uid)
        {
            var opponent = GameWorld.Instance.CurrentCharacter.TitanOpponent;
            return (opponent != null && opponent.Goddess != null && opponent.Goddess.UID.Equals(uid));
        }

        protected override string getModelName(string uid)
        {
            var currCharacter = GameWorld.Instance.CurrentCharacter;
            if (currCharacter.TitanOpponent == null)
            {
                return string.Empty;
            }

            // The uid is matched in order: opponent character, then pets, then goddess.
            if (currCharacter.TitanOpponent.UID.Equals(uid))
            {
                return CharacterResource.GetCharacterModelName(currCharacter.TitanOpponent.Surface);
            }

            if (currCharacter.TitanOpponent.Pets != null)
            {
                foreach (var monster in currCharacter.TitanOpponent.Pets)
                {
                    if (monster == null)
                        continue;

                    if (monster.UID.Equals(uid))
                    {
                        // Pets resolve through the monster model table by ID rather than through a
                        // character surface.
                        return MonsterCore.Instance.GetMonsterModelByID(monster.ID);
                    }
                }
            }

            // Any uid not matched above gets the goddess model whenever a goddess exists, without
            // comparing the uid.
            if (currCharacter.TitanOpponent.Goddess != null)
            {
                return CharacterResource.GetCharacterModelName(currCharacter.TitanOpponent.Goddess.Surface);
            }

            return string.Empty;
        }

        protected override int getFormationIndex(string uid)
        {
            var currCharacter = GameWorld.Instance.CurrentCharacter;
            if (currCharacter.TitanOpponent == null)
            {
                return -1;
            }

            // Returns -1 when there is no map or the uid is absent; otherwise the stored value is
            // returned without the one-off shift used for player slots.
            if (currCharacter.TitanOpponent.FormationForPVPGuard == null ||
                !currCharacter.TitanOpponent.FormationForPVPGuard.ContainsKey(uid))
            {
                return -1;
            }

            return currCharacter.TitanOpponent.FormationForPVPGuard[uid];
        }

        protected override int getPetFormationCoord(Client.Pet pet)
        {
            if (!IsPetInFormation(pet))
            {
                return -1;
            }

            // Subtracting one turns a formation index of 3 into coordinate 2.
            return pet.Owner.GetFormationIndex(FormationType.Titan, pet.UID) - 1;
        }

        protected override int getCharacterFormationCoord()
        {
            if (!IsCharacterInFormation)
            {
                return -1;
            }

            var currCharacter = GameWorld.Instance.CurrentCharacter;
            return currCharacter.GetFormationIndex(FormationType.Titan, currCharacter.UID) - 1;
        }

    }
}
