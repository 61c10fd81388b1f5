/*
 * Runs the login stage, loading the "Login" scene and the "Login" GUI. Each of the two counts for
 * half of the init progress, and on FinishInit both are parented under this object. While the
 * stage is enabled and loaded, it listens for character login and mission-start commands and
 * switches stages from them.
 */
using UnityEngine;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class LoginStage : MonoBehaviour, IGameStage
    {
        #region IGameStage implementation

        public bool InitOK
        {
            get
            {
                return scene != null && gui != null;
            }
        }

        public GameObject Scene
        {
            get
            {
                return scene;
            }
        }

        public void Dispose()
        {
            guiResource.Release();
            sceneResource.Release();
        }

        public void OnEnable()
        {
            // If the stage is enabled before loading finishes, this returns early and no handlers
            // are attached, so the stage must be re-enabled after init.
            if (!InitOK) return;

            GameWorld.Instance.OnLoginCharacter += handleLoginCharacter;
            SolriVio.Client.Command.MissionStart.OnExecute += handleMissionStart;
            Show();
        }

        public void OnDisable()
        {
            if (!InitOK) return;

            GameWorld.Instance.OnLoginCharacter -= handleLoginCharacter;
            SolriVio.Client.Command.MissionStart.OnExecute -= handleMissionStart;
            Hide();
        }

        public void StartInit()
        {
            sceneResource = new SceneResource("Login", true);
            sceneResource.OnComplete += () =>
            {
                scene = sceneResource.Resource;
            };

            guiResource = new GUIResource("Login");
            guiResource.OnComplete += () =>
            {
                gui = GUIResource.GetGUIBehaviour(GUIPanel.Login).gameObject;
            };
        }

        public float GetInitProcess()
        {
            float process = 0F;
            if (scene != null)
            {
                process += 0.5F;
            }
            if (gui != null)
            {
                process += 0.5F;
            }
            return process;
        }

        public void FinishInit()
        {
            // Parenting the roots under this stage means they follow its activation state.
            scene.transform.root.parent = transform;
            gui.transform.root.parent = transform;

            scene.SetActive(true);
            guiResource.Resource.SetActive(true);
            gui.SetActive(true);
        }

        #endregion IGameStage implementation

        private GameObject scene;
        private GameObject gui;

        private GUIResource guiResource;
        private SceneResource sceneResource;

        private void Show()
        {
            scene.SetActive(true);
            gui.SetActive(true);
        }

        private void Hide()
        {
            scene.SetActive(false);
            gui.SetActive(false);
        }

        /// <summary>
        /// A character with no completed missions (MaxMission &lt;= 0) and no current mission sends
        /// a request to start mission 0, and then waits for handleMissionStart to change stage.
        /// With a current mission it enters the Mission stage directly. Any other character goes to
        /// the CityTown stage.
        /// </summary>
        private void handleLoginCharacter()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.MaxMission <= 0)
            {
                if (character.CurrentMission < 0)
                {
                    NetworkCore.Instance.Send(SolriVio.Message.MissionStart.Build(0), null);
                }
                else
                {
                    GameStageManager.Instance.ChangeStage(StageTag.Mission);
                }
            }
            else
            {
                GameStageManager.Instance.ChangeStage(StageTag.CityTown);
            }
        }

        private void handleMissionStart()
        {
            GameStageManager.Instance.ChangeStage(StageTag.Mission);
        }
    }
}
