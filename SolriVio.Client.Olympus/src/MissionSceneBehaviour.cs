/*
 * Scene root for mission scenes. It sets up the scene camera for world clicks, relays NPC clicks
 * through OnClickedNPC, and keeps the MissionDungeonMovement component in step with the camera.
 * That component is pointed at the new character whenever the player's character changes, and it
 * is stopped before the scene is left.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class MissionSceneBehaviour : SceneBehaviour
    {
        public event Action<GameObject> OnClickedNPC;
        
        private void Awake()
        {
           // Needs a "1Camera" child holding a Camera, as addUICamera looks it up by that name.
           addUICamera();
            // The CharacterManager singleton outlives this scene, so OnDestroy removes this
            // subscription.
            CharacterManager.Instance.OnMyCharacterChanged += handleOnMyCharacterChanged;
        }

        public void OnClickNPC(GameObject npc)
        {
            if (OnClickedNPC != null) {
                OnClickedNPC(npc);
            }
        }
        
        public override void HandleOnPreLeaveScene(Action todo)
        {
            MissionDungeonMovement comp = GetComponent<MissionDungeonMovement>();
            if (comp != null) {
                comp.ClearTarget();
                comp.enabled = false;
            }
            
            base.HandleOnPreLeaveScene(todo);
        }

        protected override void handleOnMyCharacterChanged (GameObject myNewCharacter)
        {
            // The base call points SmoothFollow at the new character before the movement component
            // is told about it.
            base.handleOnMyCharacterChanged (myNewCharacter);
            MissionDungeonMovement comp = GetComponent<MissionDungeonMovement>();
            if (comp != null) {
                comp.RefreshCharacter(myNewCharacter);
            }
        }
        
        private void OnDestroy()
        {
            CharacterManager.Instance.OnMyCharacterChanged -= handleOnMyCharacterChanged;
        }
    }
}
