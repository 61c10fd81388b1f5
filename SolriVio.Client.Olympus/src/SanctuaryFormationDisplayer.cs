/*
 * PvP formation view for sanctuary battles, where both the player's lineup and the opponent's
 * depend on the round selected in the SanctuaryFormation GUI panel. Each lookup fetches that
 * panel's Round again and indexes the per-round formation maps with it. The character may be left
 * out of the formation, and removing a goddess by click hides the model before removing it from
 * its cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Client;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SanctuaryFormationDisplayer : PVPFormationDisplayer
    {
        protected override Vector3 formationCenter {
            get {
                // The current stage must be a SanctuaryStage; otherwise the `as` cast yields null
                // and this property throws.
                return (GameStageManager.Instance.CurrentStage as SanctuaryStage).SceneCenter;
            }
        }

        #region Framework

        public override bool AllowCharacterOutOfFormation()
        {
            return true;
        }
        #endregion
        
        #region Core
        public override Pet[] GetActivePetsBefore()
        {
            // The SanctuaryFormation panel must be registered and of this type, since its Round is
            // read without a null check.
            SanctuaryFormationPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryFormation) as SanctuaryFormationPanelGUIBehaviour;
            
            Character character = GameWorld.Instance.CurrentCharacter;
            Dictionary<string, int> formation = character.FormationForSanctuary[behaviour.Round];
            
            List<Pet> petList = new List<Pet>();
            foreach( string uid in formation.Keys ) {
                Pet pet = character.GetPetByUID(uid);
                if (pet != null) {
                    petList.Add(pet);
                }
            }
            
            return petList.ToArray();
        }
        public override bool IsCharacterInFormationBefore()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            SanctuaryFormationPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryFormation) as SanctuaryFormationPanelGUIBehaviour;
            Dictionary<string, int> formation = character.FormationForSanctuary[behaviour.Round];
            // True only when the character's UID is a key in this round's formation.
            foreach(var item in formation ) {
                if (item.Key == character.UID) {
                    return true;
                }
            }
            return false;
        }
        public override Goddess GetActiveGoddessBefore()
        {
            SanctuaryFormationPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryFormation) as SanctuaryFormationPanelGUIBehaviour;
            
            Character character = GameWorld.Instance.CurrentCharacter;
            Dictionary<string, int> formation = character.FormationForSanctuary[behaviour.Round];
            
            // Returns the first key that resolves to a goddess, or null.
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
            SanctuaryFormationPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryFormation) as SanctuaryFormationPanelGUIBehaviour;
            
            Character character = GameWorld.Instance.CurrentCharacter;
            // Missing pets give -1; placed ones give the 1-based position minus one.
            if (!character.FormationForSanctuary[behaviour.Round].ContainsKey(pet.UID)) {
                return -1;
            }
            
            return character.FormationForSanctuary[behaviour.Round][pet.UID] - 1;
        }
        
        protected override int getCharacterFormationCoord()
        {
            SanctuaryFormationPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryFormation) as SanctuaryFormationPanelGUIBehaviour;

            Character character = GameWorld.Instance.CurrentCharacter;
            if (!character.FormationForSanctuary[behaviour.Round].ContainsKey(character.UID)) {
                return -1;
            }

            return character.FormationForSanctuary[behaviour.Round][character.UID] - 1;
        }

        /// <summary>
        /// Unlike the base, which reads the opponent's first formation, this reads the formation
        /// for the current round and returns the stored 1-based value.
        /// </summary>
        protected override int getFormationIndex(string uid)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.PVPOpponent == null) {
                return -1;
            }
            
            SanctuaryFormationPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.SanctuaryFormation) as SanctuaryFormationPanelGUIBehaviour;
            foreach(var item in character.PVPOpponent.Formations[behaviour.Round]) {
                if (item.Key == uid) {
                    return item.Value;
                }
            }
            return -1;
        }
        
        protected override void removeFormationGoddessByClick(FormationCellContainer container, GameObject goHero, Action<GameObject> todo)
        {
                goHero.SetActive(false);
                container.RemoveHero(goHero.transform, todo);
        }
        #endregion
    }
}
