/*
 * Base behaviour for scene roots that drive a SmoothFollow camera under a "1Camera" child. On
 * enable it makes the camera follow the player's character, first moving the character onto the
 * pose of whatever object the camera was following and destroying that object. GUI panel hooks
 * pause the character and turn the follow and this component off while a panel is open, and undo
 * both when it closes. Leaving a scene pauses the character before running the caller's
 * continuation.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SceneBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Found lazily by ensureSmoothFollow; CameraFolowImmediately and ToggleSmoothFollow need
        /// it set by OnEnable or a character change.
        /// </summary>
        protected SmoothFollow smoothFollow;
        protected bool awakeFromGUI;

        protected virtual void OnEnable()
        {
            ensureSmoothFollow();
            // The camera must already follow something: that object's pose is copied to the
            // character below.
            OlympusDebug.Assert(smoothFollow.target != null);

            GameObject myCharacter = CharacterManager.Instance.MyCharacter;
            if (smoothFollow.target == myCharacter.transform) {
                return;
            }
            
            // Puts the character where the previous follow target stood, then destroys that target
            // and follows the character instead.
            myCharacter.transform.position = smoothFollow.target.position;
            myCharacter.transform.rotation = smoothFollow.target.rotation;
            Destroy(smoothFollow.target.gameObject);
            smoothFollow.target = myCharacter.transform;
        }

        protected void addUICamera()
        {
            Camera uiCamera = transform.Find("1Camera").gameObject.GetComponentInChildren<Camera>();
            UICamera uiCameracomponent = uiCamera.gameObject.GetComponent<UICamera>();
            if (uiCameracomponent == null) {
                uiCameracomponent = uiCamera.gameObject.AddComponent<UICamera>();
            }
            // Makes this camera raycast the 3D world for click events.
            uiCameracomponent.eventType = UICamera.EventType.World_3D;
            
            //不要让cameraui收到CustomUI类型的点击事件
            uiCameracomponent.eventReceiverMask = uiCameracomponent.eventReceiverMask & ~(1 << LayerMask.NameToLayer("CustomUI"));

            
            // Allows only one touch at a time for clicks on this camera.
            uiCameracomponent.allowMultiTouch = false;
        }
        
        protected virtual void handleOnMyCharacterChanged(GameObject myNewCharacter)
        {
            ensureSmoothFollow();
            OlympusDebug.Assert(smoothFollow.target != null);

            // Only retargets; unlike OnEnable, the new character's position is left alone.
            if (smoothFollow.target == myNewCharacter.transform) {
                return;
            }
            
            smoothFollow.target = myNewCharacter.transform;
        }

        private void ensureSmoothFollow()
        {
            if (smoothFollow == null) {
                Transform cameraTransform = transform.Find("1Camera");
                OlympusDebug.Assert(cameraTransform != null);
                
                smoothFollow = cameraTransform.gameObject.GetComponentInChildren<SmoothFollow>();
                OlympusDebug.Assert(smoothFollow != null);
            }
        }
		
        public void CameraFolowImmediately() {
			smoothFollow.AdjustImmediately();
		}
		
		public void ToggleSmoothFollow(bool toggle) {
			smoothFollow.SetEnabled(toggle);
		}
		
		public virtual void HandleOnPreGUIPanelAppear()
        {
            pauseCharacterMoving();

			//GUI出现之前，要关闭SmoothFollow（GUI出现后～GUI消失前，Character不允许移动，发点击位置移动消息，关闭该功能也不会导致Character会脱离SmoothFollow
            //而警报脚本会canmove，setTarget，一直进行位置的设置SmoothFollow脚本会继续运行，就会导致角色又会回到SmoothFollow的界面
            ToggleSmoothFollow(false);
            // Disabling here means the re-enable in HandleOnGUIPanelDisappear runs OnEnable again.
            enabled = false;
        }
        
        public virtual void HandleOnGUIPanelDisappear()
        {
            resumeCharacterMoving();

            awakeFromGUI = true;
            // Setting enabled triggers OnEnable, which relinks the camera before SmoothFollow is
            // turned back on.
            enabled = true;

			ToggleSmoothFollow(true);
        }

        public virtual void HandleOnPreLeaveScene(Action todo)
        {
            pauseCharacterMoving();
            if (todo != null) {
                todo();
            }
        }

        private void pauseCharacterMoving()
        {
            // Needs CharacterManager.MyCharacter to carry a CharacterBehaviour.
            GameObject myCharacter = CharacterManager.Instance.MyCharacter;
            CharacterBehaviour behaviour = myCharacter.GetComponent<CharacterBehaviour>();
            
            behaviour.PauseMoving();
        }
        
        private void resumeCharacterMoving()
        {
            GameObject myCharacter = CharacterManager.Instance.MyCharacter;
            CharacterBehaviour behaviour = myCharacter.GetComponent<CharacterBehaviour>();
            
            behaviour.ResumeMoving();
        }
    }
}
