/*
 * Guard formation view for one slave, chosen by PrepareDisplay, which must run before any lookup.
 * Every query reads the character's FormationForSlaveGuard entry at that index, a map of UID to
 * 1-based position. Pets and the goddess come from resolving its keys, and cells are the stored
 * positions minus one.
 */
using System.Collections.Generic;
using SolriVio.Client;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SlaveGuardFormationDisplayer : GuardFormationDisplayer
    {
        /// <summary>
        /// Index into FormationForSlaveGuard; defaults to 0 until PrepareDisplay sets it.
        /// </summary>
        private int currentSlaveIndex;
        
        #region Core
        public void PrepareDisplay(int currentSalveIndex)
        {
            currentSlaveIndex = currentSalveIndex;
        }
        
        public override Pet[] GetActivePetsBefore()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            Dictionary<string, int> formation = character.FormationForSlaveGuard[currentSlaveIndex];
            
            List<Pet> petList = new List<Pet>();
            // Keys that do not resolve to pets are skipped.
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
            Dictionary<string, int> formation = character.FormationForSlaveGuard[currentSlaveIndex];
            
            // Returns the first key that resolves to a goddess, or null.
            foreach (string uid in formation.Keys) {
                Goddess goddess = character.GetGoddessByUID(uid);
                if (goddess != null) {
                    return goddess;
                }
            }
            
            return null;
        }
        #endregion

        #region Internal
        protected override int getPetFormationCoord(Pet pet)
        {
            // Pets outside the formation give -1; placed ones give the 1-based value minus one.
            if (!IsPetInFormation(pet)) {
                return -1;
            }
            
            return GameWorld.Instance.CurrentCharacter.FormationForSlaveGuard[currentSlaveIndex][pet.UID] - 1;
        }
        
        protected override int getCharacterFormationCoord()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Checks that the array, the index and the entry exist and that the character is
            // placed; the guard base always reports the character as placed.
            OlympusDebug.Assert(character.FormationForSlaveGuard != null
                               && currentSlaveIndex < character.FormationForSlaveGuard.Length
                               && character.FormationForSlaveGuard[currentSlaveIndex] != null
                               && character.FormationForSlaveGuard[currentSlaveIndex].ContainsKey(character.UID));
            
            return character.FormationForSlaveGuard[currentSlaveIndex][character.UID] - 1;
        }
        #endregion
    }
}
