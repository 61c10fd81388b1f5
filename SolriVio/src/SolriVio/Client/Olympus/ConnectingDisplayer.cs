/*
 * Overlay that shows connection progress. SetStatus looks up a handler registered in Awake and
 * runs it; statuses with no handler are ignored. None hides everything and turns off this object.
 * Trigger turns on the collider and leaves the other parts as they were. Prompt shows the prompt
 * and Timeout shows the redo option. Awake ends by applying None, so the overlay starts hidden.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ConnectingDisplayer : MonoBehaviour
    {
        private GameObject goBackground;
        private GameObject goCollider;
        private GameObject goPrompt;
        private GameObject goRedo;

        public event Action OnRedoClicked;

        private void Awake()
        {
            GameObjectRef refs = this.GetComponent<GameObjectRef>();

            this.goBackground = refs["Background"];
            this.goCollider = refs["Collider"];
            this.goPrompt = refs["Prompt"];
            this.goRedo = refs["Redo"];

            // The dictionary must exist before registerStatusHandlers fills it and before
            // SetStatus reads it.
            this.statusHandlers = new Dictionary<ConnectingStatus, Action>();

            this.registerStatusHandlers();

            this.SetStatus(ConnectingStatus.None);
        }

        public void SetStatus(ConnectingStatus status)
        {
            if (!this.statusHandlers.ContainsKey(status))
            {
                return;
            }

            var func = this.statusHandlers[status];

            if (func != null)
            {
                func();
            }
        }

        private Dictionary<ConnectingStatus, Action> statusHandlers;

        private void activateCollider()
        {
            // The root is activated as well, because a child under an inactive root stays hidden.
            this.gameObject.SetActive(true);
            
			this.goCollider.SetActive(true);
		}

		private void displayConnectingPrompt()
        {
            this.gameObject.SetActive(true);

            this.goCollider.SetActive(true);
            this.goBackground.SetActive(true);
            this.goPrompt.SetActive(true);
            this.goRedo.SetActive(false);
        }

        private void hideConnectingInfo()
        {
            // Children are also turned off, so the next activation starts with every part hidden.
            this.gameObject.SetActive(false);

            this.goCollider.SetActive(false);
            this.goBackground.SetActive(false);
            this.goPrompt.SetActive(false);
            this.goRedo.SetActive(false);
        }

        private void displayRedoInfo()
        {
            this.gameObject.SetActive(true);

            this.goCollider.SetActive(true);
            this.goBackground.SetActive(true);
            this.goPrompt.SetActive(false);
            this.goRedo.SetActive(true);
        }

        /// <summary>
        /// Raises OnRedoClicked only when something has subscribed.
        /// </summary>
        private void onClickRedoButton()
        {
            if (OnRedoClicked != null)
            {
                this.OnRedoClicked();
            }
        }
        
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each status may be registered only once.
        /// </summary>
        private void registerStatusHandlers()
        {
            this.statusHandlers.Add(ConnectingStatus.None, () => this.hideConnectingInfo());
            this.statusHandlers.Add(ConnectingStatus.Trigger, () => this.activateCollider());
            this.statusHandlers.Add(ConnectingStatus.Prompt, () => this.displayConnectingPrompt());
            this.statusHandlers.Add(ConnectingStatus.Timeout, () => this.displayRedoInfo());
        }
    }
}
