/*
 * Drives a modal panel for browsing the current character's galaxy nodes and activating the next
 * one. Every node switch goes through trySwitchToGalaxyNode, which moves the 3D scene, stores
 * selectedNodeLevel and repaints every label, button and arrow from the shared CurrentCharacter.
 * Subscriptions to the scene and character events are made in OnEnable and removed in OnDisable. A
 * galaxy level change plays a star effect, and that effect's last frame moves the view on to the
 * following node. A character model is loaded per enable, frozen on its first animation frame and
 * shown with swapped materials.
 */
using System;
using UnityEngine;
using SolriVio.Base;
using Message = SolriVio.Message;

namespace SolriVio.Client.Olympus
{   
    public class GalaxyPanelGUIBehaviour : ModalGUIBehaviour
	{
        /// <summary>
        /// Node currently shown; trySwitchToGalaxyNode only sets it to levels the scene reports as
        /// existing.
        /// </summary>
        private int selectedNodeLevel = 1;
        private GalaxySceneBehaviour sceneBehaviour;

        /// <summary>
        /// Start of the ten-level range shown in the range label, kept so that selecting a node
        /// equal to it keeps the range instead of dropping to the previous decade.
        /// </summary>
        private int currentStartLevel;
        /// <summary>
        /// Every node whose level is a multiple of this value is a rise-star node rather than a
        /// plain activation node.
        /// </summary>
        private int galaxyUpgradeInterval;

        private GameObject activateButton;
        private GameObject riseStarButton;
        private GameObject arrowLeft;
        private GameObject arrowRight;
        private GameObject starActiveEffect;
        private UILabel labelLevelRange;
        private UILabel labelAttribute;
        private UILabel labelForce;
        private UILabel labelName;
        private UILabel labelLv;
        private UILabel labelUpgradeRemain;
        private UILabel labelGalaxyLv;
        private UILabel labelAtk;
        private UILabel labelDef;
        private UILabel labelMagicDef;
        private UILabel labelHp;
        private GameObject[] spriteStars;
        private ModelView modelView;
        private ResourceAlignment resourceAlignment;
        private UISprite classIconSprite;
        private UISprite spriteAtk;
        private CharacterResource characterResource;
        private Config.DivinityEffectModel divinityEffectModelConfig;
        
        private void Awake()
        {
            GameObjectRef GORef = GetComponent<GameObjectRef>();
            // Looks children up by name through GameObjectRef, so renaming them in the prefab
            // breaks these lookups.
            activateButton = GORef["Activation"];
            riseStarButton = GORef["RiseStar"];
            arrowLeft = GORef["Arrow_Left"];
            arrowRight = GORef["Arrow_Right"];
            starActiveEffect = GORef["StarActiveEffect"];
            resourceAlignment = GORef["Label_Panel"].GetComponent<ResourceAlignment>();
            labelLevelRange = GORef["LevelRange"].GetComponent<UILabel>();
            labelAttribute = GORef["Attribute"].GetComponent<UILabel>();
            labelForce = GORef["Label_Force"].GetComponent<UILabel>();
            labelName = GORef["Label_Name"].GetComponent<UILabel>();
            labelLv = GORef["Label_Lv"].GetComponent<UILabel>();
            labelUpgradeRemain = GORef["Label_Upgrade_Remain"].GetComponent<UILabel>();
            labelGalaxyLv = GORef["Galaxy_Lv"].GetComponent<UILabel>();
            labelAtk = GORef["Label_Atk"].GetComponent<UILabel>();
            labelDef = GORef["Label_Def"].GetComponent<UILabel>();
            labelHp = GORef["Label_HP"].GetComponent<UILabel>();
            labelMagicDef = GORef["Label_MagicDef"].GetComponent<UILabel>();
            classIconSprite = GORef["Class_Icon"].GetComponent<UISprite>();
            spriteAtk = GORef["Word_Atk"].GetComponent<UISprite>();

            galaxyUpgradeInterval = ConfigCore.Instance.CommonConfig.GalaxyUpgradeInterval;

            spriteStars = new GameObject[5];
            // Star children are mapped by the number at the end of their names, so names ending in
            // 1 to 5 fill indices 0 to 4 whatever the child order.
            foreach (Transform child in GORef["Stars"].transform)
            {
                int id = Base.Utils.GetSuffixNumbers(child.gameObject.name);
                OlympusDebug.Assert(id >= 1 && id <= 5);
                spriteStars[id - 1] = child.gameObject;
            }

            Character character = GameWorld.Instance.CurrentCharacter;
            uint surfaceNumber = character.Surface;
            String characterModelName = CharacterResource.GetCharacterModelName(surfaceNumber);
            divinityEffectModelConfig = DivinityEffectCore.Instance.GetDivinityEffectModelByModelName(characterModelName);
            // modelView is assigned only when a config is found, and loadCharacterResource returns
            // early in the same case, so the model is never shown without it.
            if (divinityEffectModelConfig != null)
            {
                modelView = GORef["ModelView"].GetComponent<ModelView>();
                // Adds the configured rotation to the view's existing yaw rather than replacing
                // it.
                modelView.yawAngle += divinityEffectModelConfig.RotationY;
            }
            else
            {
                OlympusDebug.LogError("Divinity", string.Format("Divinity effect config for model {0} missed!", characterModelName));
            }
                
        }

        protected override void OnEnable()
        {
            GameObject galaxyScene = GameObject.FindGameObjectWithTag("GalaxyScene");
            OlympusDebug.Assert(galaxyScene != null);
            sceneBehaviour = galaxyScene.GetComponent<GalaxySceneBehaviour>();
            // Buttons are hidden while the scene is switching, so they are repainted when the
            // switch ends.
            sceneBehaviour.OnSwitchFinished += handleOnSwitchFinished;

            loadCharacterResource();

            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnGalaxyLevelChanged += handleOnGalaxyLevelChanged;
            character.OnStarLevelChanged += handleOnStarLevelChanged;

            // Opens on the next node to activate, falling back to the current level when no
            // further node exists.
            int nodeLevel = character.GalaxyLevel + 1;
            if (!sceneBehaviour.IsGalaxyNodeExist(nodeLevel))
            {
                nodeLevel = character.GalaxyLevel;
            }

            trySwitchToGalaxyNode(nodeLevel);
        }

        protected override void OnDisable()
        {
            // Mirrors every subscription made in OnEnable so that a disabled panel no longer
            // reacts to character or scene events.
            sceneBehaviour.OnSwitchFinished -= handleOnSwitchFinished;
            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnGalaxyLevelChanged -= handleOnGalaxyLevelChanged;
            character.OnStarLevelChanged -= handleOnStarLevelChanged;
            starActiveEffect.SetActive(false);
            // characterResource is only created when the model config exists, which is also when
            // modelView is set, so both are released together.
            if (characterResource != null)
            {
                characterResource.Release();
                modelView.Dispose();
            }
        }

        private void onClickCloseButton()
        {
            GameStageManager.Instance.ChangeStage(GameStageManager.Instance.LastTag);
        }

        private void onClickPrevNodeButton()
        {
            // Out-of-range targets, such as level 0 from node 1, are rejected inside
            // trySwitchToGalaxyNode, leaving the selection unchanged.
            int targetNodeLevel = selectedNodeLevel - 1;
            trySwitchToGalaxyNode(targetNodeLevel);
        }

        private void onClickNextNodeButton()
        {
            int targetNodeLevel = selectedNodeLevel + 1;
            trySwitchToGalaxyNode(targetNodeLevel);
        }

        private void onClickActivateButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Checks potential before star level, so a character short of potential sees the
            // resource prompt even when already at max stars.
            int costPotential = Formulas.CalcPotentialCostForGalaxyLevel(selectedNodeLevel, ConfigCore.Instance.CommonConfig.GalaxyUpgradeInterval);
            if (character.Potential < costPotential)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Potential);
                return;
            }

            if (character.StarLevel >= ConfigCore.Instance.CommonConfig.MaxCharacterStarLevel)
            {
                NotifyCore.DisplayTextNotify("■ 主角已达最大星级啦 ■");
                return;
            }
            // The panel changes nothing locally; activation only shows up once the character's
            // galaxy level changes and raises OnGalaxyLevelChanged.
            NetworkCore.Instance.Send(Message.ActivateGalaxyNode.Build(selectedNodeLevel));
        }

        private void handleOnGalaxyLevelChanged()
        {
            // The new galaxy level means the selected node is no longer the next one, so both
            // buttons are repainted right away.
            redrawButton();

            starActiveEffect.SetActive(true);
            starActiveEffect.animation.Play();
            int nodeLevel = GameWorld.Instance.CurrentCharacter.GalaxyLevel;
            sceneBehaviour.ActiveGalaxyNode(nodeLevel);
            AnimationListener listener = starActiveEffect.GetComponent<AnimationListener>();
            if (listener == null)
            {
                listener = starActiveEffect.AddComponent<AnimationListener>();
            }
            // Registered on each level change; the handler acts only on the effect's last frame.
            listener.RegisterAnimationTriggerDelegate(handleStarActiveEffectTriggered, false);
        }

        private void handleStarActiveEffectTriggered(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                // Moves on to the node after the newly activated one; if none exists the switch is
                // skipped but the effect is still hidden.
                int currentNodeLevel = GameWorld.Instance.CurrentCharacter.GalaxyLevel;
                int nextNodeLevel = currentNodeLevel + 1;
                trySwitchToGalaxyNode(nextNodeLevel);
                starActiveEffect.SetActive(false);
            }
        }

        private void trySwitchToGalaxyNode(int nodeLevel)
        {
            if (!sceneBehaviour.IsGalaxyNodeExist(nodeLevel))
            {
                return;
            }

            // Only the scene is moved here; selection and labels follow, and the buttons are
            // repainted again by handleOnSwitchFinished.
            sceneBehaviour.SwitchToGalaxyNode(nodeLevel);
            
            selectedNodeLevel = nodeLevel;

            // Must run before currentStartLevel is updated, because getStartLevelRange compares
            // the new selection with the previous start. Example: start 10, moving from 11 to 10
            // keeps the range 10-20; moving on to 9 gives 8/10*10 = 0, range 0-10.
            redraw();
            currentStartLevel = getStartLevelRange();
        }

        private void redraw()
        {
            redrawLevelRange();
            redrawButton();
            redrawArrow();
            redrawGalaxyDesc();
            redrawCharacterInfo();
            redrawStarLevelPromptInfo();
            redrawPotentialCostInfo();
            redrawAttrs();
        }

        private void redrawButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Only the node right after the current galaxy level can be acted on. With an interval
            // of 5 and galaxy level 6, node 7 shows the activate button; with galaxy level 9, node
            // 10 shows the rise-star button instead.
            bool enableActivateButton = selectedNodeLevel == character.GalaxyLevel + 1 
                && selectedNodeLevel % galaxyUpgradeInterval != 0 && !sceneBehaviour.IsSwitching;
            bool enableRiseStarButton = selectedNodeLevel == character.GalaxyLevel + 1 
                && selectedNodeLevel % galaxyUpgradeInterval == 0 && !sceneBehaviour.IsSwitching;
            activateButton.SetActive(enableActivateButton);
            riseStarButton.SetActive(enableRiseStarButton);
        }

        private void redrawLevelRange()
        {
            int startLevel = getStartLevelRange();
            int endLevel = getEndLevelRange();
            labelLevelRange.text = String.Format("【LV.{0}-{1}】", startLevel, endLevel);
        }

        private void redrawArrow()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (selectedNodeLevel == 1)
            {
                arrowLeft.SetActive(false);
            }
            else
            {
                arrowLeft.SetActive(true);
            }

            // The right arrow is hidden at level 100, or when an unactivated node sits at the end
            // of the shown range, so browsing cannot go past the end of the range beyond the
            // current progress.
            if ((selectedNodeLevel > character.GalaxyLevel && selectedNodeLevel == getEndLevelRange())
                || selectedNodeLevel == 100)
            {
                arrowRight.SetActive(false);
            }
            else
            {
                arrowRight.SetActive(true);
            }
        }

        private void redrawGalaxyDesc()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // A node counts as activated when its level is at or below the character's galaxy
            // level.
            string activeDesc = selectedNodeLevel > character.GalaxyLevel ? "（未激活）" : "（已激活）";

            labelGalaxyLv.text = String.Format("LV.{0} {1}{2}",
                selectedNodeLevel, GalaxyCore.Instance.GetGalaxyNodeAlias(selectedNodeLevel), activeDesc);

            Base.PropBonusType propBonusType = GalaxyCore.Instance.GetPropBonusType(selectedNodeLevel);
            int propBonusValue = GalaxyCore.Instance.GetPropBonusValue(selectedNodeLevel);

            String strPropBonusType = String.Empty;
            // Bonus types not listed below leave the name empty, so only "+value" is shown.
            switch (propBonusType)
            {
                    // 对于物攻和法攻，其alias需要动态切换
                case Base.PropBonusType.Attack:
                    // The attack alias follows the character's fighting mode, matching the Atk
                    // sprite choice in redrawAttrs.
                    strPropBonusType = Utils.GetAttackTypeAlias(Formulas.CalcAttackTypeByFightingMode(character.FightingMode));
                    break;
                case Base.PropBonusType.Defense:
                    strPropBonusType = "物防";
                    break;
                case Base.PropBonusType.Hp:
                    strPropBonusType = "生命";
                    break;
                case Base.PropBonusType.Speed:
                    strPropBonusType = "先攻";
                    break;
                case Base.PropBonusType.MagicDef:
                    strPropBonusType = "魔防";
                    break;
                default:
                    break;
            }

            labelAttribute.text = String.Format("{0}+{1}", strPropBonusType, propBonusValue);
        }

        private void redrawCharacterInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            classIconSprite.spriteName = String.Format("Class_Icon_{0}", character.Role.ToString());
            labelForce.text = "战力 " + character.Force.ToString();
            labelName.text = character.Name;
            labelLv.text = "Lv." + character.Level.ToString();
            GUIHelper.SetAttrColor(character.HallowPowerLv, labelName);
            GUIHelper.SetAttrColor(character.HallowPowerLv, labelLv);

            for (int i = 0; i < spriteStars.Length; i++)
            {
                // Stars are lit from the left; a StarLevel of 3 turns on indices 0 to 2 and hides
                // 3 and 4.
                spriteStars[i].SetActive(i < character.StarLevel);
            }
        }

        private void redrawStarLevelPromptInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            String promptInfo = String.Empty;
            if (character.StarLevel >= ConfigCore.Instance.CommonConfig.MaxCharacterStarLevel)
            {
                promptInfo = "■ 角色已升到最大星级 ■";
            }
            else
            {
                promptInfo = String.Format("再点亮{0}颗星辰主角就可以升星至{1}星啦■■■■■不需要翻译■■■■■", 
                    galaxyUpgradeInterval - character.GalaxyLevel % galaxyUpgradeInterval, character.StarLevel + 1); 
            }

            labelUpgradeRemain.text = promptInfo;
        }

        private void redrawPotentialCostInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Uses the same cost formula as onClickActivateButton, so the shown cost matches the
            // one checked on click.
            resourceAlignment.UpdateResource(Formulas.CalcPotentialCostForGalaxyLevel(selectedNodeLevel, ConfigCore.Instance.CommonConfig.GalaxyUpgradeInterval).ToString(), String.Format("(现有{0})", character.Potential));
        }

        private int getStartLevelRange()
        {
            // Floors to the decade below the level, with a decade's first level counted in the
            // range before it: 15 gives 10, 10 gives 0, 1 gives 0, and the Max keeps level 0 from
            // going negative.
            int lastIntegerDecade = Math.Max(0, selectedNodeLevel - 1) / 10 * 10;
            // Keeps the stored start when the selection equals it, so stepping back onto a decade
            // boundary does not shift the range.
            return (currentStartLevel == selectedNodeLevel) ? currentStartLevel : lastIntegerDecade;
        }

        private int getEndLevelRange()
        {
            // Ranges are always ten levels wide, for example 10-20.
            return getStartLevelRange() + 10;
        }

        private void handleOnSwitchFinished()
        {
            redrawButton();
        }

        private void handleOnStarLevelChanged()
        {
            // A star level change can alter the stars, prompt, attributes and buttons, so
            // everything is repainted.
            redraw();
        }

        private void loadCharacterResource()
        {
            if (divinityEffectModelConfig == null)
            {
                return;
            }

            string modelPath, weaponName;
            Character character = GameWorld.Instance.CurrentCharacter;
            uint surfaceNumber = character.Surface;
            modelPath = CharacterResource.GetCharacterModelName(surfaceNumber);
            weaponName = CharacterResource.GetWeaponName(surfaceNumber);
            // A new resource is built on every enable and released in OnDisable, so each showing
            // of the panel loads the model again.
            characterResource = new CharacterResource(modelPath);
            characterResource.AddAnimationClip(divinityEffectModelConfig.AnimName, true);
            if (weaponName != null)
            {
                characterResource.SetWeapon(weaponName, false);
            }
      
            // The model is shown only once loading completes; it is activated first so its
            // animation can be played and sampled.
            characterResource.OnComplete += () => {
                GameObject characterGO = characterResource.Resource;
                characterGO.SetActive(true);                
                setAnimation(characterGO);
                setModelGrey(characterGO);
                modelView.ShowModel(characterGO);
            };
        }

        private void setAnimation(GameObject go)
        {
            OlympusDebug.Assert(go.animation != null);
            string animationName = String.Empty;
            // Uses the first non-null clip in the animation component, which here is the config
            // clip added in loadCharacterResource unless the model has others.
            foreach (AnimationState clip in go.animation)
            {
                if (clip != null)
                {
                    animationName = clip.clip.name;
                    break;
                }
            }

            if (!go.animation.IsPlaying(animationName))
            {
                go.animation.Play(animationName);
            }

            AnimationState state = go.animation[animationName];
            // Zero speed and time plus Sample pose the model on the clip's first frame and hold it
            // there.
            state.speed = 0f;
            state.time = 0f;  
            go.animation.Sample();
        }

        private void setModelGrey(GameObject go)
        {
            // Looks for a UIAtlas on this panel's own object; without one the model keeps its
            // materials.
            UIAtlas atlas = GetComponent<UIAtlas>();
            if (atlas == null)
            {
                return;
            }

            Material material = atlas.spriteMaterial;
            // Each renderer gets its own copy of the atlas material carrying its own main texture,
            // so the shared atlas material is never changed.
            Material newMat = new Material(material);

            SkinnedMeshRenderer[] skinModels = go.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            // Only the first skinned mesh is changed, which covers the whole body only when the
            // model has exactly one.
            OlympusDebug.Assert(skinModels.Length == 1);

            SkinnedMeshRenderer skinMesh = skinModels[0];
            Texture t = skinMesh.material.mainTexture;
            newMat.mainTexture = t;
            skinMesh.material = newMat;

            MeshRenderer[] weaponMeshs = go.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer weaponMesh in weaponMeshs)
            {
                // Children whose names start with "Effect" keep their materials; every other mesh
                // renderer, such as the weapon, gets the copied material.
                if (weaponMesh.gameObject.name.StartsWith("Effect"))
                {
                    continue;
                }

                newMat = new Material(material);
                t = weaponMesh.material.mainTexture;
                newMat.mainTexture = t;
                weaponMesh.material = newMat;
            }
        }

        private void redrawAttrs()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            AttackType attackType = Formulas.CalcAttackTypeByFightingMode(character.FightingMode);
            // Physical attack shows the Atk word sprite; every other attack type shows the magic
            // one.
            if (attackType == AttackType.PhysicalAttack)
            {
                spriteAtk.spriteName = "Word_Atk";
            }
            else
            {
                spriteAtk.spriteName = "Word_MagicAtk";
            }
           
            redrawAttr(labelAtk, Base.PropBonusType.Attack, character.TotalAtk);
            redrawAttr(labelDef, Base.PropBonusType.Defense, character.TotalDef);
            redrawAttr(labelMagicDef, Base.PropBonusType.MagicDef, character.TotalMagicDef);
            redrawAttr(labelHp, Base.PropBonusType.Hp, character.TotalHp);
        }

        private void redrawAttr(UILabel label, Base.PropBonusType propBounsType, int currentValue)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            Base.PropBonusType propType = GalaxyCore.Instance.GetPropBonusType(selectedNodeLevel);
            int galaxyBonus = GalaxyCore.Instance.GetPropBonusValue(selectedNodeLevel);
            // The bonus is shown only on the label whose type matches the selected node, and only
            // when that node is the next to activate and its bonus is non-zero.
            if (galaxyBonus == 0 || propType != propBounsType || selectedNodeLevel != character.GalaxyLevel + 1)
            {
                label.text = currentValue.ToString();
                return;
            }

            // Appends the bonus in NGUI color markup, for example 1200 and 50 give
            // "1200[00FF00]+50[-]", a green "+50" after the current value.
            label.text = String.Format("{0}[00FF00]+{1}[-]", currentValue, galaxyBonus);
        }
	}
}
