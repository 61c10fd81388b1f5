/*
 * Concrete tutorial steps built on NewbieGuide, each pairing a readiness check with a display
 * routine. Every check first needs an unlocked module, then an existing, active panel, and some
 * steps add conditions such as a loaded opponent, a selected tab or an upgradable character. The
 * trial-site step draws through NewbieGuideDisplayer and finishes on an opponent click reported by
 * NewbieGuideMonitor. The others add a GUINewbieGuide to the panel, queue targets, start it and
 * finish when its OnGUIGuideFinished fires; OnDisable detaches these handlers.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Points at the trial-site opponent returned by GetMinForceOpponent and finishes on the next
    /// opponent click reported by the monitor.
    /// </summary>
    public class Guide_TrialSite_Challenge_Opponent : NewbieGuide
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribed while enabled rather than when displayed, so a click reported before the
            // arrow appears also finishes the step.
            NewbieGuideMonitor.Instance.ClickOpponent += handleOnClickOpponent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // After finishNewbieGuide disables the component, this removes the click handler so
            // later clicks do nothing.
            NewbieGuideMonitor.Instance.ClickOpponent -= handleOnClickOpponent;
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("TrialSite"))
            {
                return false;
            }

            TrialSiteGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.TrialSite) as TrialSiteGUIBehaviour;
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }

            // The cast assumes that, with the trial-site panel active, the current stage is a
            // TrialSiteStage.
            TrialSiteStage stage = GameStageManager.Instance.CurrentStage as TrialSiteStage;
            if (!stage.IsOpponentLoaded())
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            TrialSiteStage stage = GameStageManager.Instance.CurrentStage as TrialSiteStage;
            // The arrow points up at this object from an offset of (0, 150, 0), with a prompt to
            // pick an opponent.
            GameObject mintarget = stage.GetMinForceOpponent();

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID,
                    mintarget, GuideDirection.Up, new Vector3(0f, 150f, 0f), "戳这里选择对手", true);
        }

        private void handleOnClickOpponent()
        {
            finishNewbieGuide();
        }
    }

    /// <summary>
    /// Single-target step on the Divinity panel's Button_Upgrade, shown once the Divinity module is
    /// unlocked and the panel is active.
    /// </summary>
    public class Guide_Upgrade_Divinity : NewbieGuide
    {
        #region Mono

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The panel is looked up again instead of cached; if it no longer exists, there is no
            // handler to detach.
            DivinityPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Divinity) as DivinityPanelGUIBehaviour;
            if (behaviour != null)
            {
                GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null)
                {
                    // Only the handler is removed; the GUINewbieGuide stays on the panel and is
                    // reused the next time a guide is shown there.
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
        #endregion

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Divinity"))
            {
                return false;
            }

            GUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Divinity);
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            // No null check here: it relies on canDisplayNewbieGuide having just confirmed that
            // the panel exists and is active.
            DivinityPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Divinity) as DivinityPanelGUIBehaviour;

            GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
            // Added on first use and reused afterwards, so every step shown on the same panel
            // drives the same component.
            if (guiGuide == null)
            {
                guiGuide = behaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = behaviour.gameObject.GetComponent<GameObjectRef>();
            // Buttons are found by key in the panel's GameObjectRef, so the key must match the
            // name registered on the panel.
            GameObject btn = objRef["Button_Upgrade"];
            guiGuide.AddGuideTarget(ID, btn, GuideDirection.Up, Vector3.zero, "点击提升");

            // This subscription turns the GUI guide's completion into finishNewbieGuide for this
            // step.
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Completions that arrive while this step is disabled are ignored, so no completion is
            // sent for an inactive step.
            if (!enabled)
                return;
            finishNewbieGuide();
        }
    }

    /// <summary>
    /// Three-target sequence on the Equipment panel: the greyed upgrade tab, the weapon anchor,
    /// then the upgrade button.
    /// </summary>
    public class Guide_Upgrade_Equipment : NewbieGuide
    {
        #region Mono

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EquipmentPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Equipment) as EquipmentPanelGUIBehaviour;
            if (behaviour != null)
            {
                GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null)
                {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
        #endregion

        protected override bool canDisplayNewbieGuide()
        {
            // The module key here is UpgradeEquipment, not the panel name.
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("UpgradeEquipment"))
            {
                return false;
            }

            GUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Equipment);
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            EquipmentPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Equipment) as EquipmentPanelGUIBehaviour;

            GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null)
            {
                guiGuide = behaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = behaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject button_upgrade = objRef["Tab_Upgrade_Grey"];
            GameObject anchor_weapon = objRef["Anchor_Weapon"];
            GameObject button_jinjie = objRef["Button_Upgrade"];
            // The targets share this step's ID and are queued in the order the player taps them:
            // tab, weapon slot, upgrade button, each with its own arrow direction.
            guiGuide.AddGuideTarget(ID, button_upgrade, GuideDirection.Right, Vector3.zero, "点击升阶");
            guiGuide.AddGuideTarget(ID, anchor_weapon, GuideDirection.Up, Vector3.zero, "选择装备");
            guiGuide.AddGuideTarget(ID, button_jinjie, GuideDirection.Down, Vector3.zero, "点击升阶按钮，就可以轻松升级装备了");

            // The step finishes only when the whole queued sequence reports completion.
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!enabled)
                return;
            finishNewbieGuide();
        }
    }

    /// <summary>
    /// Points at the Goddess panel's Button_Promote, but only while the current character can
    /// upgrade the goddess.
    /// </summary>
    public class Guide_Upgrade_Goddess : NewbieGuide
    {
        #region Mono

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            GoddessPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Goddess) as GoddessPanelGUIBehaviour;
            if (behaviour != null)
            {
                GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null)
                {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
        #endregion

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Goddess"))
            {
                return false;
            }

            GUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Goddess);
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }

            Character chr = GameWorld.Instance.CurrentCharacter;
            // When this turns false while a guide is on screen, Update clears the prompt and drops
            // back to Init, so the arrow returns once an upgrade is possible again.
            if (!chr.CanUpgradedGoddess)
            {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            GoddessPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Goddess) as GoddessPanelGUIBehaviour;

            GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null)
            {
                guiGuide = behaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = behaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject btn = objRef["Button_Promote"];
            guiGuide.AddGuideTarget(ID, btn, GuideDirection.Up, Vector3.zero, "使用女神之泪提升我的力量");
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!enabled)
                return;
            finishNewbieGuide();
        }
    }

    /// <summary>
    /// Hallow power step on the Pet panel, shown only on the Quality tab while the character or a
    /// pet can raise its hallow power level.
    /// </summary>
    public class Guide_Upgrade_HallowPower_Level : NewbieGuide
    {
        #region Mono

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (behaviour != null)
            {
                GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null)
                {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
        #endregion

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower"))
            {
                return false;
            }
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }
            // Tab checks keep this step and the other Pet panel steps apart, although they share
            // one panel and one GUINewbieGuide.
            if (behaviour.CurrentPetListSouce != PetPanelGUIBehaviour.PetPanelTab.Quality)
            {
                return false;
            }

            Character chr = GameWorld.Instance.CurrentCharacter;
            if (!chr.CanUpgradeHallowPowerLvForSelfOrPet())
            {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            // A pet is selected before the button is fetched, so the arrow is placed after the
            // panel shows a pet that qualifies.
            behaviour.SelectHallowPowerLevelUpgradablePet();

            GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null)
            {
                guiGuide = behaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            // The button comes from a panel method rather than GameObjectRef.
            GameObject btn = behaviour.GetQualityPanelButtonUpgrade();
            guiGuide.AddGuideTarget(ID, btn, GuideDirection.Up, Vector3.zero, "点击觉醒");

            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!enabled)
                return;
            finishNewbieGuide();
        }
    }

    /// <summary>
    /// Points down at the Honor panel's Button_Upgrade while the current character can upgrade
    /// honor.
    /// </summary>
    public class Guide_Upgrade_Honor : NewbieGuide
    {
        #region Mono

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            HonorPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Honor) as HonorPanelGUIBehaviour;
            if (behaviour != null)
            {
                GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null)
                {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
        #endregion

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Honor"))
            {
                return false;
            }

            GUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Honor);
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }

            Character chr = GameWorld.Instance.CurrentCharacter;
            // Like the goddess check, the guide is withdrawn as soon as the upgrade is no longer
            // possible.
            if (!chr.CanUpgradeHonor)
            {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            HonorPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Honor) as HonorPanelGUIBehaviour;

            GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null)
            {
                guiGuide = behaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = behaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject btn = objRef["Button_Upgrade"];
            guiGuide.AddGuideTarget(ID, btn, GuideDirection.Down, Vector3.zero, "提升荣誉等级，我们可以得到更多的队伍属性加成和金币！");

            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!enabled)
                return;
            finishNewbieGuide();
        }
    }

    /// <summary>
    /// Pet star-up step, shown on the Pet panel's Character tab when the panel reports that the
    /// character or a pet can be upgraded.
    /// </summary>
    public class Guide_Upgrade_Pet : NewbieGuide
    {
        #region Mono

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (behaviour != null)
            {
                GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null)
                {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
        #endregion

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Pet"))
            {
                return false;
            }

            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }
            if (behaviour.CurrentPetListSouce != PetPanelGUIBehaviour.PetPanelTab.Character)
            {
                return false;
            }

            // Here the panel, not the current character, decides whether an upgrade is possible.
            if (!behaviour.CanUpgradeCharacterOrPet())
            {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            // Selects an upgradable entry first, so the upgrade button found next belongs to the
            // entry on show.
            behaviour.SelectUpgradablePet();

            GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null)
            {
                guiGuide = behaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObject btn = behaviour.GetCharacterPanelButtonUpgrade();
            guiGuide.AddGuideTarget(ID, btn, GuideDirection.Up, Vector3.zero, "戳这里开启升星");

            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!enabled)
                return;
            finishNewbieGuide();
        }
    }

    /// <summary>
    /// Two steps: tap the Skill tab, then tap the skill upgrade button.
    /// </summary>
    public class Guide_Upgrade_PetSkill : NewbieGuide
    {
        #region Mono

        /// <summary>
        /// Holds no handlers of its own; the base resets the state to Init.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (behaviour != null)
            {
                GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null)
                {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
        #endregion

        protected override bool canDisplayNewbieGuide()
        {
            // Unlike the other Pet panel steps, this one checks no tab, because its first target
            // is the Skill tab button itself.
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("PetSkill"))
            {
                return false;
            }
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (behaviour == null || !behaviour.gameObject.activeSelf)
            {
                return false;
            }
            // Held back while the panel is busy with a pet upgrade or conjure, so it does not
            // cover that flow.
            if (behaviour.IsUpgradeOrConjurePet())
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            PetPanelGUIBehaviour behaviour = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;

            GUINewbieGuide guiGuide = behaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null)
            {
                guiGuide = behaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObject panel = behaviour.GetButtonSkillStatic();
            GameObject btn = behaviour.GetSkillPanelButtonUpgrade();
            // The Skill tab target points right and comes first; the upgrade button follows,
            // pointing up.
            guiGuide.AddGuideTarget(ID, panel, GuideDirection.Right, Vector3.zero, "点击技能");
            guiGuide.AddGuideTarget(ID, btn, GuideDirection.Up, Vector3.zero, "让我们来升级一下技能！");

            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Same guard as the other GUI-driven steps: a disabled step ignores the shared
            // component's completion.
            if (!enabled)
                return;
            finishNewbieGuide();
        }
    }
}
