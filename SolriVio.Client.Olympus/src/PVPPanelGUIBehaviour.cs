/*
 * Modal PVP hub with two entries, the trial site and the arena, each gated by a module unlock
 * check. Init restarts the intro animation, records every tweener under the static sprites
 * (including inactive ones) and subscribes to OnSanctuaryOpened. Dispose resets those tweeners and
 * unsubscribes. Both skip all work, including the base call, when there is no current character.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    [ShowCharacter]
    [ShowCharacterName]
    [ShowOtherCharacters]
    public class PVPPanelGUIBehaviour : ModalGUIBehaviour
    {
        GameObject staticSprites;
        Animation animationUI;
        UITweener[] tweeners;

        void Awake()
        {
            GameObjectRef goRef = GetComponent<GameObjectRef>();
            staticSprites = goRef["Static_Sprite"];
            animationUI = staticSprites.GetComponent<Animation>();
        }

        public override void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            base.Init();

            // Collected here so that Dispose can rewind them to their starting state for the next
            // opening.
            tweeners = staticSprites.GetComponentsInChildren<UITweener>(true);
            animationUI.Stop();
            animationUI.Play();

            character.OnSanctuaryOpened += handleOnSanctuaryOpened;
        }

        public override void Dispose()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            base.Dispose();

            foreach (UITweener tweener in tweeners)
            {
                tweener.ResetToBeginning();
            }

            character.OnSanctuaryOpened -= handleOnSanctuaryOpened;
        }

        void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.PVP);
        }

        void onClickTrialSite()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            if (ModuleUnlockCore.Instance.IsModuleUnlocked("Sanctuary"))
            {
                // With a positive ranking the sanctuary is entered directly. With a ranking of 0
                // or below, the server is first asked to open it, and handleOnSanctuaryOpened
                // switches stage once OnSanctuaryOpened fires.
                if (character.SanctuaryRanking > 0)
                {
                    GameStageManager.Instance.ChangeStage(StageTag.Sanctuary);
                }
                else
                {
                    NetworkCore.Instance.Send(Message.OpenSanctuarySystem.Build());
                }

            }
            else
            {
                NotifyCore.DisplayTextNotify(Utils.GetModuleLockedTips("Sanctuary"));
            }
        }

        void onClickArena()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            if (ModuleUnlockCore.Instance.IsModuleUnlocked("Arena"))
            {
                GameStageManager.Instance.ChangeStage(StageTag.Arena);
            }
            else
            {
                NotifyCore.DisplayTextNotify(Utils.GetModuleLockedTips("Arena"));
            }
        }

        void handleOnSanctuaryOpened()
        {
            GameStageManager.Instance.ChangeStage(StageTag.Sanctuary);
        }
    }
}
