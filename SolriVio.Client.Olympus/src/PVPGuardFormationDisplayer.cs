/*
 * Guard formation view whose starting lineup comes from the current character's
 * FormationForPVPGuard map of UID to 1-based position. Pets and the goddess are found by resolving
 * the map's keys, and coordinates are the stored positions shifted to 0-based.
 */
using System.Collections.Generic;
using SolriVio.Client;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class PVPGuardFormationDisplayer : GuardFormationDisplayer
    {
        #region Core
        public override Pet[] GetActivePetsBefore()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            Dictionary<string, int> formation = character.FormationForPVPGuard;

            List<Pet> petList = new List<Pet>();
            // Keys that are not pets, such as the character or goddess UID, resolve to null and
            // are skipped.
            foreach( string uid in formation.Keys ) {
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
            Dictionary<string, int> formation = character.FormationForPVPGuard;
            
            // Returns the first key that resolves to a goddess, or null when the formation holds
            // none.
            foreach( string uid in formation.Keys ) {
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
            if (!IsPetInFormation(pet)) {
                return -1;
            }
            
            // Converts the 1-based position to a cell index, e.g. 4 becomes 3.
            return GameWorld.Instance.CurrentCharacter.FormationForPVPGuard[pet.UID] - 1;
        }
        
        protected override int getCharacterFormationCoord()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Indexes without a key check, so the character's UID must be in FormationForPVPGuard;
            // the base class always reports the character as placed.
            return character.FormationForPVPGuard[character.UID] - 1;
        }
        #endregion
    }
}
