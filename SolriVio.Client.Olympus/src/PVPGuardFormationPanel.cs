/*
 * Guard-formation variant of the shared formation panel, used to set the player's PVP defence.
 * Init and Dispose add and remove the character's success and failure handlers as a pair.
 * confirmFormationChange compares the edited formation with the stored guard formation. With no
 * changes it reports success and closes at once; otherwise it sends ChangePVPGuardFormation as an
 * online operation. Whichever handler then fires completes that operation, shows the result and
 * closes the panel.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class PVPGuardFormationPanel : GuardFormationPanel
    {
        /// <summary>
        /// Handlers are attached after base.Init and only when a current character exists. Dispose
        /// removes the same pair, so each Init needs one matching Dispose to avoid duplicate
        /// callbacks.
        /// </summary>
        public override void Init()
        {
            base.Init();

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }
            character.OnChangePVPGuardFormationSucceeded += handleOnChangePVPGuardFormationSucceeded;
            character.OnChangePVPGuardFormationFailed += handleOnChangePVPGuardFormationFailded;
        }

        public override void Dispose()
        {
            base.Dispose();

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }
            character.OnChangePVPGuardFormationSucceeded -= handleOnChangePVPGuardFormationSucceeded;
            character.OnChangePVPGuardFormationFailed -= handleOnChangePVPGuardFormationFailded;
        }

        /// <summary>
        /// Reuses a guard displayer already on the stage scene root, or adds one. Unlike the battle
        /// panel, no press handler is attached.
        /// </summary>
        protected override void ensureFormationDisplayer(IGameStage currentStage)
        {
            // 添加保障用于显示阵型中的角色
            GameObject stageRoot = currentStage.Scene;
            formationDisplayer = stageRoot.GetComponent<PVPGuardFormationDisplayer>();
            if (formationDisplayer == null)
            {
                formationDisplayer = stageRoot.AddComponent<PVPGuardFormationDisplayer>();
            }
            formationDisplayer.enabled = true;
        }

        /// <summary>
        /// Only the player's own cell root is passed; no defender root is shown here.
        /// </summary>
        protected override void setFormationInfo()
        {
            (formationDisplayer as PVPGuardFormationDisplayer).SetFormationInfo(attackerFormationRoot, sortedPets, null, sortedGoddesses);
        }

        protected override void confirmFormationChange()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            var formation = character.FormationForPVPGuard;
            OlympusDebug.Assert(formation != null);
            confirmFormationChangeInfo(formation);
            // confirmFormationChangeInfo fills formationChangeInfo. An empty result means nothing
            // differs, so no request is sent and success is shown locally.
            if (formationChangeInfo.Count <= 0)
            {
                NotifyCore.DisplayTextNotify("■ 布置守卫阵型成功 ■");
                GUIManager.Instance.CloseGUI(GUIPanel.PVPGuardFormation);
            }
            else
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.ChangePVPGuardFormation, Message.ChangePVPGuardFormation.Build(formationChangeInfo), false);
            }
        }

        protected override void onClickCloseButton()
        {
            // The base close discards the unconfirmed changes; nothing is sent, and the panel
            // closes right away.
            base.onClickCloseButton();

            
            GUIManager.Instance.CloseGUI(GUIPanel.PVPGuardFormation);
        }

        /// <summary>
        /// Both outcomes complete the pending online operation before notifying and closing the
        /// panel.
        /// </summary>
        void handleOnChangePVPGuardFormationSucceeded()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            OperationCore.Instance.CompleteOnlineOperation(OperationType.ChangePVPGuardFormation);
            NotifyCore.DisplayTextNotify("■ 布置守卫阵型成功 ■");
            GUIManager.Instance.CloseGUI(GUIPanel.PVPGuardFormation);
        }

        void handleOnChangePVPGuardFormationFailded()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }

            OperationCore.Instance.CompleteOnlineOperation(OperationType.ChangePVPGuardFormation);
            NotifyCore.DisplayTextNotify("■ 设置守卫阵型失败 ■");
            GUIManager.Instance.CloseGUI(GUIPanel.PVPGuardFormation);
        }
    }
}
