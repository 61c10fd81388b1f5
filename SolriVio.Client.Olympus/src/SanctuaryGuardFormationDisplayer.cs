/*
 * Guard formation view for one sanctuary, chosen by PrepareDisplay, which must run before any
 * lookup. Every query reads the character's FormationForSanctuaryGuard entry at that index, a map
 * of UID to 1-based position. The character may stay out of the formation, and removing a goddess
 * by click hides the model before removing it.
 */
using System;
using System.Collections.Generic;
using SolriVio.Client;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SanctuaryGuardFormationDisplayer : GuardFormationDisplayer
    {
        /// <summary>
        /// Index into FormationForSanctuaryGuard; defaults to 0 until PrepareDisplay sets it.
        /// </summary>
        private int currentIndex;
		
		#region Core
		
        public override bool AllowCharacterOutOfFormation()
        {
            return true;
        }
		
        public void PrepareDisplay(int sanctuaryIndex)
        {
          currentIndex = sanctuaryIndex;
        }
		
        /// <summary>
        /// Keys that do not resolve to pets are skipped.
        /// </summary>
        public override Pet[] GetActivePetsBefore()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
			Dictionary<string, int> formation = character.FormationForSanctuaryGuard[currentIndex];

            List<Pet> petList = new List<Pet>();
            foreach (string uid in formation.Keys) {
                Pet pet = character.GetPetByUID(uid);
                if (pet != null) {
                    petList.Add(pet);
                }
            }

            return petList.ToArray();
        }

        public override Goddess GetActiveGoddessBefore()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
			Dictionary<string, int> formation = character.FormationForSanctuaryGuard[currentIndex];

            // Returns the first key that resolves to a goddess, or null.
            foreach (string uid in formation.Keys) {
                Goddess goddess = character.GetGoddessByUID(uid);
                if (goddess != null) {
                    return goddess;
                }
            }

            return null;
        }
		
        /// <summary>
        /// Overrides the guard base's constant true, since AllowCharacterOutOfFormation lets the
        /// character be absent.
        /// </summary>
        public override bool IsCharacterInFormationBefore()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
			Dictionary<string, int> formation = character.FormationForSanctuaryGuard[currentIndex];
            foreach (var item in formation ) {
                if (item.Key == character.UID) {
                    return true;
                }
            }
            return false;
			
		}
		
        #endregion

        #region Internal

        /// <summary>
        /// No key check here, so the pet's UID must be in the selected formation; the 1-based value
        /// becomes a 0-based cell, e.g. 2 becomes 1.
        /// </summary>
        protected override int getPetFormationCoord(Pet pet)
        {
			return GameWorld.Instance.CurrentCharacter.FormationForSanctuaryGuard[currentIndex][pet.UID] - 1;
        }

        /// <summary>
        /// Returns -1 when the character is not placed, matching AllowCharacterOutOfFormation.
        /// </summary>
        protected override int getCharacterFormationCoord()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (!character.FormationForSanctuaryGuard[currentIndex].ContainsKey(character.UID)) {
                return -1;
            }
			return character.FormationForSanctuaryGuard[currentIndex][character.UID] - 1;
        }

        protected override void removeFormationGoddessByClick(FormationCellContainer container, GameObject goHero, Action<GameObject> todo)
        {
                goHero.SetActive(false);
                container.RemoveHero(goHero.transform, todo);
        }

        #endregion
    }
}
