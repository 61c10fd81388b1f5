/*
 * Drives the screen for raising the hallow power of the current character or of one of its pets:
 * when `character.GetPetByID(currentPetID)` finds no pet, the character's own data is used. Awake
 * builds six slots, each with an install button and a display object, and redraw shows one or the
 * other depending on whether that slot index is a key in the `HallowPowerItems` dictionary.
 * Clicking an empty slot stores the selection, shows the item info and opens the synthesis panel;
 * confirm and upgrade clicks send online operations. The character events bound in Init, and
 * unbound in Close, complete those operations, play effects and raise this panel's own events. The
 * synthesis panel's events are bound separately in OnEnable and unbound in OnDisable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Config;
using SolriVio.Message;
using HallowPowerInfo = SolriVio.Client.Config.HallowPowerInfo;
using Color = UnityEngine.Color;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// Depends on SubGUIBehaviour calling Init before any character event can arrive, and Close to
	/// drop those subscriptions and the loaded effect resources.
	/// </summary>
	public class QualityPanel : SubGUIBehaviour
	{
		/// <summary>
		/// Pet ID passed to `character.GetPetByID`. Most methods fall back to the character when
		/// the lookup returns null, but several compare against -1 directly to mean the character.
		/// It is set only through SetCurrentCharacterInfo.
		/// </summary>
		private int currentPetID;

		/// <summary>
		/// Info panel for the selected empty slot. Its activeSelf is also read by
		/// handleOnLevelChanged to decide whether a redraw is needed.
		/// </summary>
		private GameObject goItemInfo;
		/// <summary>
		/// Popup shown after an upgrade, with before and after portraits, force and any newly
		/// unlocked skill.
		/// </summary>
		private GameObject goQualityPromoted;
		/// <summary>
		/// Visible only when every slot holds an item and the hallow power level is still below
		/// `MaxHallowLv`.
		/// </summary>
		private GameObject goEffectButton;
		/// <summary>
		/// Hidden in Awake, shown while the upgrade animation plays and hidden again on its last
		/// frame.
		/// </summary>
		private GameObject goUpgradeEffectAnim;
		private GameObject goEffect;
		private GameObject goEffectTemplate;
		/// <summary>
		/// Hidden while the upgrade animation plays; shown again by onClosePromoted and
		/// OnCurrentPetSet.
		/// </summary>
		private GameObject goButtons;
		private GameObject goAfterGrid;
		private GameObject goBeforeGird;
		/// <summary>
		/// Taken from the promoted panel's own references, not this panel's. Its parent must carry
		/// a UIGrid, which redrawUpgradeAttrInfoAfter repositions.
		/// </summary>
		private GameObject goNewSkillItem;

		private UILabel labelName;
		private UILabel labelForce;
		private UILabel labelLv;
		private UILabel labelAtk;
		private UILabel labelDef;
		private UILabel labelMagicDef;
		private UILabel labelHp;
		private UILabel labelCrit;
		private UILabel labelDodge;
		private UILabel labelBlock;
		private UILabel labelHitBack;
		private UILabel labelNotEnoughItems;
		private UILabel labelEnoughItems;
		private UISprite spriteAtk;

		private UIProgressBar sliderTrainProgress;

		private QualitySynthesisPanel qualitySynthesisPanel;

		/// <summary>
		/// Skill item created lazily the first time an upgrade unlocks a skill, then reused on
		/// later unlocks.
		/// </summary>
		private GameObject newSkillItemObj;

		/// <summary>
		/// Sorted copy of the character's pets, assigned in OnEnable.
		/// </summary>
		private Pet[] pets;
		private Character character;

		private List<float> beforeAttrs;
		private List<float> afterAttrs;
		/// <summary>
		/// `installItems` and `displayItems` are parallel lists: position i in either list is slot
		/// key i in the `HallowPowerItems` dictionary.
		/// </summary>
		private List<GameObject> installItems;
		private List<GameObject> displayItems;
		/// <summary>
		/// Every load started by redrawItemEffect is added here. Entries are removed one at a time
		/// by releaseHallowPowerEffect, or all at once in Close.
		/// </summary>
		private List<HallowPowerEffectResource> hallowEffectResources;
		
		/// <summary>
		/// -1 means no slot is selected. onClickShowInfo sets it, and closing the info panel or a
		/// completed install resets it. OnDisable leaves it unchanged, so OnEnable can reopen the
		/// panels.
		/// </summary>
		private int selectedItemPos;
		private int selectedItemID;

		/// <summary>
		/// Last new-skill state shown: -1 before any upgrade, 0 when no skill was unlocked, 1 when
		/// one was. The grid is repositioned only when this changes.
		/// </summary>
		private int oldNewSkillState;

		public event Action OnHallowPowerLvUpgraded;
		public event Action OnHallowPowerItemInstalled;
		public event Action OnHallowpowerItemComposed;

		public QualityPanel() : base()
		{
		}

		// This is called when the component is being loaded.
		public void Awake()
		{
			// Got element references.
			GameObjectRef goRefs = base.gameObject.GetComponent<GameObjectRef>();
			// Each key must exist in the GameObjectRef, otherwise the lookup fails during load.
			goEffectButton = goRefs["Effect_Button"]; 
			goItemInfo = goRefs["SoulAttribute"];
			goQualityPromoted = goRefs["QualityPromotedPanel"];
			goUpgradeEffectAnim = goRefs["UpgradeEffect_Anim"];
			goEffect = goRefs["Effect"];
			goEffectTemplate = goRefs["EffectTemplate"];
			goButtons = goRefs["Buttons"];

			// Got label references.
			labelName = goRefs["Label_PetName"].GetComponent<UILabel>();
			labelForce = goRefs["Label_Num_Force"].GetComponent<UILabel>();
			labelLv = goRefs["Label_Lv"].GetComponent<UILabel>();
			labelAtk = goRefs["Label_Atk"].GetComponent<UILabel>();
			labelDef = goRefs["Label_Def"].GetComponent<UILabel>();
			labelHp = goRefs["Label_Hp"].GetComponent<UILabel>();
			labelMagicDef = goRefs["Label_MagicDef"].GetComponent<UILabel>();
			labelCrit = goRefs["Label_Crit"].GetComponent<UILabel>();
			labelHitBack = goRefs["Label_HitBack"].GetComponent<UILabel>();
			labelDodge = goRefs["Label_Dodge"].GetComponent<UILabel>();
			labelBlock = goRefs["Label_Block"].GetComponent<UILabel>();
			labelNotEnoughItems = goRefs["Label_Soul_NotEnough"].GetComponent<UILabel>();
			labelEnoughItems = goRefs["Label_Soul_Enough"].GetComponent<UILabel>();
			spriteAtk = goRefs["Word_Atk"].GetComponent<UISprite>();

			sliderTrainProgress = goRefs["ProgressBar"].GetComponent<UIProgressBar>();

			// The synthesis panel component is added at runtime rather than being placed on the
			// prefab.
			qualitySynthesisPanel = goRefs["QualitySynthesisPanel"].AddComponent<QualitySynthesisPanel>();

			goNewSkillItem = goQualityPromoted.GetComponent<GameObjectRef>()["NewSkillItemObj"];

			GameObject goPos1 = goRefs["Pos1"];
			GameObject goPos2 = goRefs["Pos2"];
			GameObject goPos3 = goRefs["Pos3"];
			GameObject goPos4 = goRefs["Pos4"];
			GameObject goPos5 = goRefs["Pos5"];
			GameObject goPos6 = goRefs["Pos6"];
			GameObject goInstall = goRefs["InstallTemplete"];
			GameObject goDisplay = goRefs["DisplayTemplete"];

			// Create a list of hallow power items.
			installItems = new List<GameObject>();

			// Create a list of hallow power displays.
			displayItems = new List<GameObject>();

			// Create a list of hallow power effect resources.
			hallowEffectResources = new List<HallowPowerEffectResource>();

			// Hide upgrade effect animation.
			goUpgradeEffectAnim.SetActive(false);

			// Hide template objects.
			goInstall.SetActive(false);
			// Templates are hidden before cloning, so every clone below starts inactive until
			// redrawHallowPower enables the right one.
			goDisplay.SetActive(false);
			goEffectTemplate.SetActive(false);

			// redrawItemInfo later finds this element as a child named "DropItem" under "Mat", so
			// that lookup relies on the instantiated element carrying this name.
			GameObject goDropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
			goDropItem.AddComponent<UIDropItem>();
			GameObjectRef itemInfoRefs = goItemInfo.GetComponent<GameObjectRef>();
			CommonUtils.SetParent(goDropItem, itemInfoRefs["Mat"].transform);

			selectedItemPos = -1;
			oldNewSkillState = -1;

			// Get items to be installed.
			List<GameObject> installPos = new List<GameObject>()
			{
				goPos1, goPos2, goPos3, goPos4, goPos5, goPos6
			};

			// Names count from 1 while list positions count from 0. For example, Pos3 yields
			// "Button_Equip3" and "Soul3", which are slot key 2.
			int index = 1;
			foreach (GameObject item in installPos)
			{
				GameObject go = Instantiate(goInstall) as GameObject;
				// Both clones sit centred on their anchor and take the anchor's local rotation and
				// scale.
				go.transform.parent = item.transform;
				go.transform.localPosition = new Vector3(0, 0, 0);
				go.transform.localRotation = item.transform.localRotation;
				go.transform.localScale = item.transform.localScale;
				go.name = string.Format("Button_Equip{0}", index);
				installItems.Add(go);

				GameObject handleGo = Instantiate(goDisplay) as GameObject;
				handleGo.transform.parent = item.transform;
				handleGo.transform.localPosition = new Vector3(0, 0, 0);
				handleGo.transform.localRotation = item.transform.localRotation;
				handleGo.transform.localScale = item.transform.localScale;
				handleGo.name = string.Format("Soul{0}", index);
				displayItems.Add(handleGo);

				++index;
			}

			// Draw the effects.
			foreach (Transform trans in goEffect.transform)
			{
				// Only children of goEffect whose names contain a number get an effect clone; a -1
				// result means no number was found. The number itself is used only for this check.
				int type = CommonUtils.GetFirstNumber(trans.name);
				if (type == -1)
				{
					continue;
				}

				GameObject go = Instantiate(goEffectTemplate) as GameObject;
				CommonUtils.SetParent(go, trans);
				// Activated explicitly because the template was deactivated above and the clone
				// inherits that state.
				go.gameObject.SetActive(true);
			}
		}

		// This is called when the panel becomes enabled.
		public void OnEnable()
		{
			// Get the current character.
			character = GameWorld.Instance.CurrentCharacter;

			// Sort pets.
			pets = (Pet[])character.Pets.Clone();
			// Sorting works on the array clone made just above, so the character's own Pets array
			// keeps its order.
			Utils.SortPets(pets);

			// Close the hallow power item info panel.
			goItemInfo.SetActive(false);

			// Close the hallow power upgrade panel.
			goQualityPromoted.SetActive(false);

			// Close the hallow power new skill panel.
			goNewSkillItem.SetActive(false);

			// Close the hallow power synthesis panel.
			qualitySynthesisPanel.gameObject.SetActive(false);

			// Add listeners.
			qualitySynthesisPanel.OnComposeSuccess += handleComposeSucceed;
			// These subscriptions are paired with removals in OnDisable, so each enable cycle
			// holds exactly one handler per event.
			qualitySynthesisPanel.SelectComposeMat += handleSelectComposeMat;
			qualitySynthesisPanel.SynthesisClosed += handleSynthesisClosed;

			// Redraw runs first so slot visibility is correct before the scale tweens restart.
			redraw();

			foreach (GameObject item in displayItems)
			{
				// Each display item must have a child named "MountPoint"; the same lookup appears
				// in OnCurrentPetSet and in both install handlers.
				resetTweenScale(item.transform.Find("MountPoint").gameObject);
			}

			// Restores the info and synthesis panels when a slot was still selected as the panel
			// was last disabled.
			if (selectedItemPos != -1)
			{
				qualitySynthesisPanel.gameObject.SetActive(true);
				goItemInfo.SetActive(true);
			}
		}

		public void OnDisable()
		{
			qualitySynthesisPanel.OnComposeSuccess -= handleComposeSucceed;
			qualitySynthesisPanel.SelectComposeMat -= handleSelectComposeMat;
			qualitySynthesisPanel.SynthesisClosed -= handleSynthesisClosed;
		}

		/// <summary>
		/// Character events are bound here and unbound in Close, a longer lifetime than the
		/// OnEnable/OnDisable listeners on the synthesis panel.
		/// </summary>
		public override void Init()
		{
			base.Init();

			character = GameWorld.Instance.CurrentCharacter;

			// Bind hallow power events.
			character.OnHallowPowerLvUpgraded += handleOnHallowPowerLvUpgraded;
			character.OnHallowPowerItemInstalled += handleHallowPowerItemInstalled;

			// Bind pet hallow power events.
			character.OnPetHallowPowerItemInstalled += handleOnPetHallowPowerItemInstalled;
			character.OnPetHallowPowerLvUpgraded += handleOnPetHallowPowerLvUpgraded;

			// Bind level change events.
			character.OnLevelChanged += handleOnLevelChanged;
		}

		/// <summary>
		/// Redraws this panel, then asks the synthesis panel to refresh its own content.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();

			redraw();
			qualitySynthesisPanel.Refresh();
		}

		public override void Close()
		{
			base.Close();

			// Unbind hallow power events.
			character.OnHallowPowerLvUpgraded -= handleOnHallowPowerLvUpgraded;
			character.OnHallowPowerItemInstalled -= handleHallowPowerItemInstalled;

			// Unbind pet hallow power events.
			character.OnPetHallowPowerItemInstalled -= handleOnPetHallowPowerItemInstalled;
			character.OnPetHallowPowerLvUpgraded -= handleOnPetHallowPowerLvUpgraded;

			// Unbind level change events.
			character.OnLevelChanged -= handleOnLevelChanged;

			// Releases effect resources last, after the character events are unbound and the
			// synthesis panel is closed.
			if (qualitySynthesisPanel != null)
			{
				qualitySynthesisPanel.Close();
			}

			// Release resources.
			releaseHallowPowerResources();
		}

		/// <summary>
		/// Only stores the ID; nothing is redrawn until Redraw, Refresh or OnEnable runs.
		/// </summary>
		public void SetCurrentCharacterInfo(int currentPetID)
		{
			this.currentPetID = currentPetID;
		}

		public void Redraw()
		{
			redraw();
		}

		// Refresh panel when current character is changed.
		public void OnCurrentPetSet()
		{
			// Reset UI.
			goItemInfo.SetActive(false);
			qualitySynthesisPanel.gameObject.SetActive(false);
			goQualityPromoted.SetActive(false);
			goNewSkillItem.SetActive(false);
			// The action buttons may still be hidden by an unfinished upgrade animation, so they
			// are forced visible here.
			goButtons.SetActive(true);

			// Replays the fade-in on every slot; the tween components are optional and skipped
			// when absent.
			foreach (GameObject item in displayItems)
			{
				TweenAllChildrenAlpha tw = item.GetComponent<TweenAllChildrenAlpha>();
				if (tw != null)
				{
					tw.ResetToBeginning();
					tw.PlayForward();
				}

				resetTweenScale(item.transform.Find("MountPoint").gameObject);
			}

			foreach (GameObject item in installItems)
			{
				TweenAllChildrenAlpha tw = item.GetComponent<TweenAllChildrenAlpha>();
				if (tw != null)
				{
					tw.ResetToBeginning();
					tw.PlayForward();
				}
			}
		}

		/// <summary>
		/// Looks up the upgrade button by its GameObjectRef key so outside code can point at it.
		/// </summary>
		public GameObject GetButtonUpgrade()
		{
			GameObjectRef goRefs = GetComponent<GameObjectRef>();
			return goRefs["Button_Upgrade_Background"];
		}

		/// <summary>
		/// Scans slots in index order and returns the background of the first empty slot whose
		/// required item the character holds at least once. For example, with slots 0 and 1 filled,
		/// slot 2's item not owned and slot 3's item owned, it returns slot 3.
		/// </summary>
		public GameObject GetCanInstallButton()
		{
			Dictionary<int, HallowPowerInfo> hallowPowerItems;
			Pet pet = character.GetPetByID(currentPetID);
			if (pet == null)
			{
				hallowPowerItems = character.HallowPowerItems;
			}
			else
			{
				hallowPowerItems = pet.HallowPowerItems;
			}

			int index = -1;

			for (int i = 0; i < displayItems.Count; ++i)
			{
				bool isEquiped = hallowPowerItems.ContainsKey(i);
				if (!isEquiped)
				{
					int itemId = 0;
					if (pet == null)
					{
						itemId = HallowPowerCore.Instance.GetHallowPowerItemId(character.HallowPowerTemplate, character.HallowPowerLv, i);
					}
					else
					{
						itemId = HallowPowerCore.Instance.GetHallowPowerItemId(pet.HallowPowerTemplate, pet.HallowPowerLv, i);
					}

					// Ownership is always checked in the character's inventory, even when a pet is
					// shown.
					if (character.HasEnoughItem(itemId, 1))
					{
						index = i;
						break;
					}
				}
			}

			OlympusDebug.Assert(index != -1);

			GameObjectRef goRefs = installItems[index].GetComponent<GameObjectRef>();
			return goRefs["Sprite_Background"];
		}

		public GameObject GetButtonConfirm()
		{
			GameObjectRef goRefs = GetComponent<GameObjectRef>();
			return goRefs["Button_Confirm"];
		}

		/// <summary>
		/// Redraws base info, slots, attributes and progress, in that order.
		/// </summary>
		private void redraw()
		{
			// Update name/level/force
			redrawBaseInfo();

			// Redraw hallow power ui.
			redrawHallowPower();

			// Redraw attrs.
			redrawAttrs();

			// Redraw progress.
			redrawProcess();
		}

		private void redrawBaseInfo()
		{
			int hallowPowerLv;
			int force;
			string name;

			Pet pet = character.GetPetByID(currentPetID);
			if (pet == null)
			{
				hallowPowerLv = character.HallowPowerLv;
				force = character.Force;
				name = character.Name;
			}
			else
			{
				hallowPowerLv = pet.HallowPowerLv;
				force = pet.Force;
				name = pet.Name;
			}

			// The name gets the rank alias for the hallow power level, and both name and level
			// labels are coloured by that level.
			labelName.text = name + Utils.GetHallowPowerRankLevelAlias(hallowPowerLv);
			GUIHelper.SetAttrColor(hallowPowerLv, labelName);

			labelLv.text = string.Format("{0}{1}", "Lv.", hallowPowerLv);
			GUIHelper.SetAttrColor(hallowPowerLv, labelLv);

			labelForce.text = force.ToString();
		}

		/// <summary>
		/// For each slot, shows either the installed item's effect or an install button whose
		/// sprite reflects ownership and the level requirement. It also decides whether the effect
		/// button is visible.
		/// </summary>
		private void redrawHallowPower()
		{
			OlympusDebug.Assert(displayItems.Count == installItems.Count);
			int count = displayItems.Count;

			Dictionary<int, HallowPowerInfo> hallowPowerItems;
			int hallowPowerLv = 0;
			Pet pet = character.GetPetByID(currentPetID);
			if (pet == null)
			{
				hallowPowerItems = character.HallowPowerItems;
				hallowPowerLv = character.HallowPowerLv;
			}
			else
			{
				hallowPowerItems = pet.HallowPowerItems;
				hallowPowerLv = pet.HallowPowerLv;
			}

			for (int i = 0; i < count; ++i)
			{
				if (hallowPowerItems.ContainsKey(i))
				{
					displayItems[i].SetActive(true);
					installItems[i].SetActive(false);
					GameObject effectMountPoint = displayItems[i].transform.Find("MountPoint").gameObject;
					// redrawItemEffect returns early when the mount point already holds this
					// item's effect, so repeated redraws do not reload it.
					redrawItemEffect(effectMountPoint, hallowPowerItems[i].Id);
				}
				else
				{
					displayItems[i].SetActive(false);
					installItems[i].SetActive(true);

					GameObjectRef installGoRefs = installItems[i].GetComponent<GameObjectRef>();
					GameObject normalGo = installGoRefs["Sprite_Default"];
					GameObject equipGo = installGoRefs["Sprite_Equip"];
					GameObject limitGo = installGoRefs["Sprite_Limit"];

					// The required item depends on the template, the current hallow power level
					// and the slot index, so it changes after each level upgrade.
					int itemId = 0;
					if (pet == null)
					{
						itemId = HallowPowerCore.Instance.GetHallowPowerItemId(character.HallowPowerTemplate, character.HallowPowerLv, i);
					}
					else
					{
						itemId = HallowPowerCore.Instance.GetHallowPowerItemId(pet.HallowPowerTemplate, pet.HallowPowerLv, i);
					}

					bool hasItem = character.HasEnoughItem(itemId, 1);
					if (hasItem)
					{
						normalGo.SetActive(false);

						// Check whether or not requirements are qualfied.
						HallowPowerInfo info = HallowPowerCore.Instance.GetItemAdditionInfo(itemId);

						// There are three states. Sprite_Default shows when the item is not owned,
						// Sprite_Equip when it is owned and the level is high enough, and
						// Sprite_Limit when it is owned but the level is too low. With no addition
						// info, all three sprites are hidden.
						if (info != null)
						{
							bool qualified;
							if (pet == null)
							{
								qualified = character.Level >= info.LvLimit;
							}
							else
							{
								qualified = pet.Level >= info.LvLimit;
							}

							equipGo.SetActive(qualified);
							limitGo.SetActive(!qualified);
						}
						else
						{
							equipGo.SetActive(false);
							limitGo.SetActive(false);
						}
					}
					else
					{
						normalGo.SetActive(true);
						equipGo.SetActive(false);
						limitGo.SetActive(false);
					}
				}
			}

			// For example, with 6 slots and 6 installed items below `MaxHallowLv`, the button is
			// shown; with 5 installed, or at the maximum level, it is hidden.
			bool enableEffectButton = hallowPowerItems.Count >= displayItems.Count && hallowPowerLv < HallowPowerCore.Instance.MaxHallowLv;
			goEffectButton.SetActive(enableEffectButton);
		}

		// Redraw one hallow power item info.
		private void redrawItemInfo(int itemId)
		{
			// Fills the info panel for any item ID; handleComposeSucceed and
			// handleSelectComposeMat pass IDs other than the selected slot's.
			goItemInfo.SetActive(true);

			GameObjectRef goRefs = goItemInfo.GetComponent<GameObjectRef>();
			UILabel labelAttr = goRefs["LabelAttr"].GetComponent<UILabel>();
			UILabel labelCount = goRefs["LabelCount"].GetComponent<UILabel>();
			Transform dropTransform = goRefs["Mat"].transform.Find("DropItem");
			dropTransform.GetComponent<UIDropItem>().SetItemInfo(itemId, 0);
			UILabel labelName = goRefs["MatName"].GetComponent<UILabel>();
			UILabel labelLv = goRefs["LabelLv"].GetComponent<UILabel>();
			GameObject goEquipButton = goRefs["Button_Equip"];
			goEquipButton.SetActive(true);

			// Only items of shape Normal have an attribute bonus and level requirement to show;
			// for other shapes both labels are blanked.
			ShapeType itemType = ItemCore.Instance.GetItemShape(itemId);

			if (itemType == ShapeType.Normal)
			{
				HallowPowerInfo info = HallowPowerCore.Instance.GetItemAdditionInfo(itemId);
				OlympusDebug.Assert(info != null);

				labelAttr.text = getAdditionInfo((AttributeType)info.Type, info.Addition);
				labelLv.text = string.Format("需要等级：{0}", info.LvLimit);

				int level = 0;
				// Chooses between character and pet by comparing `currentPetID` with -1, instead
				// of by the result of `GetPetByID`.
				if (currentPetID == -1)
				{
					level = character.Level;
				}
				else
				{
					Pet pet = character.GetPetByID(currentPetID);
					level = pet.Level;
				}

				// The requirement turns red when the level is below `LvLimit`; otherwise it takes
				// the attribute label's colour.
				labelLv.color = level >= info.LvLimit ? labelAttr.color : Color.red;
			}
			else
			{
				labelAttr.text = string.Empty;
				labelLv.text = string.Empty;
			}

			labelName.text = ItemCore.Instance.GetItemName(itemId);
			labelCount.text = "拥有：" + character.GetItemCount(itemId);
		}

		// Redraw attrs.
		private void redrawAttrs()
		{
			Pet pet = character.GetPetByID(currentPetID);
			
			if (pet == null)
			{
				// The fighting mode decides only the sprite and the attribute type passed on;
				// `TotalAtk` is shown in both cases.
				AttackType attackType = Formulas.CalcAttackTypeByFightingMode(character.FightingMode);
				if (attackType == AttackType.PhysicalAttack)
				{
					spriteAtk.spriteName = "Word_Atk";
					redrawAttr(labelAtk, AttributeType.Attack, character.TotalAtk);
				}
				else
				{
					spriteAtk.spriteName = "Word_MagicAtk";
					redrawAttr(labelAtk, AttributeType.MagicAttack, character.TotalAtk);
				}
				redrawAttr(labelDef, AttributeType.Defence, character.TotalDef);
				redrawAttr(labelMagicDef, AttributeType.MagicDefence, character.TotalMagicDef);
				redrawAttr(labelHp, AttributeType.Hp, character.TotalHp);
				redrawAttr(labelCrit, AttributeType.CriticalHit, character.TotalCriticalHit);
				redrawAttr(labelDodge, AttributeType.Dodge, character.TotalDodge);
				redrawAttr(labelBlock, AttributeType.Block, character.TotalBlock);
				redrawAttr(labelHitBack, AttributeType.HitBack, character.TotalHitBack);
			}
			else
			{
				AttackType attackType = Formulas.CalcAttackTypeByFightingMode(pet.FightingMode);
				if (attackType == AttackType.PhysicalAttack)
				{
					spriteAtk.spriteName = "Word_Atk";
					redrawAttr(labelAtk, AttributeType.Attack, pet.TotalAtk);
				}
				else
				{
					spriteAtk.spriteName = "Word_MagicAtk";
					redrawAttr(labelAtk, AttributeType.MagicAttack, pet.TotalAtk);
				}
				redrawAttr(labelDef, AttributeType.Defence, pet.TotalDef);
				redrawAttr(labelMagicDef, AttributeType.MagicDefence, pet.TotalMagicDef);
				redrawAttr(labelHp, AttributeType.Hp, pet.TotalHp);
				redrawAttr(labelCrit, AttributeType.CriticalHit, pet.TotalCriticalHit);
				redrawAttr(labelDodge, AttributeType.Dodge, pet.TotalDodge);
				redrawAttr(labelBlock, AttributeType.Block, pet.TotalBlock);
				redrawAttr(labelHitBack, AttributeType.HitBack, pet.TotalHitBack);
			}
		}

		// Redraw progress.
		private void redrawProcess()
		{
			// Progress is installed slots over the item count required for the current level. For
			// example, 4 of 6 gives 0.667 and the text "4/6" on the not-enough label.
			Dictionary<int, HallowPowerInfo> hallowPowerItems;
			List<int> hallowItemIds;
			Pet pet = character.GetPetByID(currentPetID);

			if (pet == null)
			{
				hallowPowerItems = character.HallowPowerItems;
				hallowItemIds = HallowPowerCore.Instance.GetUpgradeItems(character.HallowPowerTemplate, character.HallowPowerLv);
			}
			else
			{
				hallowPowerItems = pet.HallowPowerItems;
				hallowItemIds = HallowPowerCore.Instance.GetUpgradeItems(pet.HallowPowerTemplate, pet.HallowPowerLv);
			}

			OlympusDebug.Assert(hallowPowerItems != null);

			int count = hallowPowerItems.Count;
			int total = hallowItemIds.Count;

			// Float division, so a zero total gives a non-finite value rather than an exception.
			sliderTrainProgress.value = (float)count / total;

			// Both labels receive the same text; only which one is visible depends on whether the
			// requirement is met.
			if (count >= total)
			{
				labelEnoughItems.gameObject.SetActive(true);
				labelNotEnoughItems.gameObject.SetActive(false);
				labelEnoughItems.text = string.Format("神力注入 {0}/{1}", count, total);
			}
			else
			{
				labelEnoughItems.gameObject.SetActive(false);
				labelNotEnoughItems.gameObject.SetActive(true);
				labelNotEnoughItems.text = string.Format("神力注入 {0}/{1}", count, total);
			}
		}

		/// <summary>
		/// Splits a total into its base part and the bonus from the hallow power level. For
		/// example, a total of 1200 with a level value of 200 gives "1000" followed by a green
		/// "+200". A level value of 0 shows just "1200".
		/// </summary>
		private void redrawAttr(UILabel label, AttributeType attrType, int currentValue)
		{
			int curLvValue;
			Pet pet = character.GetPetByID(currentPetID);
			if (pet == null)
			{
				curLvValue = Convert.ToInt32(character.GetAttributeValue(attrType));
			}
			else
			{
				curLvValue = Convert.ToInt32(pet.GetAttributeValue(attrType));
			}

			if (curLvValue == 0)
			{
				label.text = currentValue.ToString();
				return;
			}

			label.text = string.Format("{0}[00FF00]+{1}[-]", currentValue - curLvValue, curLvValue);
		}

		/// <summary>
		/// Loads the effect for an item onto a slot's mount point, skipping the load when a child
		/// named for this item already exists.
		/// </summary>
		private void redrawItemEffect(GameObject go, int itemId)
		{
			string itemName = string.Format("HallowPower{0}", itemId);
			Transform trans = go.transform.Find(itemName);
			if (trans != null)
			{
				return;
			}

			string icon = ItemCore.Instance.GetItemIcon(itemId);
			string path = string.Format("Effect_UI_HallowPower_{0}", icon);

			HallowPowerEffectResource er = new HallowPowerEffectResource(path);
			// Runs when the load completes. It first releases the tagged effect already under the
			// mount point, such as the previous item's effect, then attaches the new one.
			er.OnComplete += delegate
			{
				trans = CommonUtils.FindChildWithTag(go.transform, "HallowPowerEffect");
				if (trans != null)
				{
					releaseHallowPowerEffect(trans.gameObject);
				}

				GameObject effect = er.Resource;

				effect.SetActive(true);
				// The tag is how the next completed load finds this effect to release it.
				effect.tag = "HallowPowerEffect";
				effect.transform.parent = go.transform;
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localScale = Vector3.one;
				effect.name = itemName;
				effect.animation.Play();

				AutoRenderQueue ar = effect.GetComponent<AutoRenderQueue>();
				if (ar == null)
				{
					ar = effect.AddComponent<AutoRenderQueue>();
				}
			};

			// The resource is tracked before its load completes, so Close can release it even if
			// the effect never attached.
			hallowEffectResources.Add(er);
		}
		
		/// <summary>
		/// Returns 0 when there is no current character. Reads
		/// `GameWorld.Instance.CurrentCharacter` directly rather than the `character` field.
		/// </summary>
		private int getForceValue()
		{
			Character c = GameWorld.Instance.CurrentCharacter;
			if (c == null)
			{
				return 0;
			}

			int iForce = 0;

			if (currentPetID == -1)
			{
				iForce = c.Force;
			}
			else if (currentPetID != -1)
			{
				Pet p = c.GetPetByID(currentPetID);
				iForce = p.Force;
			}

			return iForce;
		}
		
		/// <summary>
		/// Reuses or adds the portrait component, then draws the character's or the pet's default
		/// portrait with stars hidden.
		/// </summary>
		private void redrawHallowPowerUpPortrait(GameObject goParent)
		{
			Character c = GameWorld.Instance.CurrentCharacter;
			if (c == null)
			{
				return;
			}

			GUIPortraitItem pi = goParent.GetComponent<GUIPortraitItem>();
			if (pi == null)
			{
				pi = goParent.AddComponent<GUIPortraitItem>();
			}

			PortraitItemInfo info = new PortraitItemInfo();

			if (currentPetID == -1)
			{
				info = pi.getCharacterDefaultPortraitInfo(false, false);
				info.IsStarDisplay = false;
			}
			else if (currentPetID != -1)
			{
				Pet pet = c.GetPetByID(currentPetID);
				info = pi.getPetDefaultPortraitInfo(pet, false, false);
				info.IsStarDisplay = false;
			}

			pi.RedrawPortraitItem(info);
		}

		/// <summary>
		/// Called right after the upgrade request is sent. redrawUpgradeAttrInfoAfter runs only on
		/// the animation's last frame, so the two portraits and force values are read at those two
		/// moments.
		/// </summary>
		private void redrawUpgradeAttrInfoBefore()
		{
			GameObjectRef goRefs = goQualityPromoted.GetComponent<GameObjectRef>();
			GameObject goPetItem = goRefs["PetItem_Before"].transform.Find("PetItem").gameObject;
			redrawHallowPowerUpPortrait(goPetItem);

			UILabel attrForce = goRefs["Force_Before"].GetComponent<UILabel>();
			int force = getForceValue();
			// A force of 0 shows as an empty label; any other value is shown as its number.
			attrForce.text = (force == 0) ? string.Empty : string.Empty + force;
		}

		/// <summary>
		/// Fills the "after" half, opens the promoted popup and shows the skill unlocked at the new
		/// level, if there is one.
		/// </summary>
		private void redrawUpgradeAttrInfoAfter()
		{
			GameObjectRef goRefs = goQualityPromoted.GetComponent<GameObjectRef>();
			GameObject goPetItem = goRefs["PetItem_After"].transform.Find("PetItem").gameObject;
			redrawHallowPowerUpPortrait(goPetItem);

			UILabel attrForceAfter = goRefs["Force_After"].GetComponent<UILabel>();
			int force = getForceValue();
			attrForceAfter.text = (force == 0) ? string.Empty : string.Empty + force;
			goQualityPromoted.SetActive(true);

			Transform skillItemTrans = goRefs["SkillIconPos"].transform;
			int id = getNewSkillUnlocked();
			int flag = -1;
			if (id != -1)
			{
				flag = 1;

				goRefs["NewSkillItemObj"].SetActive(true);
				UILabel labelskill = goRefs["Label_Skill"].GetComponent<UILabel>();
				labelskill.text = SkillCore.Instance.GetSkillDescriptionByID(id, 1);
				// Reuses the existing skill item. After Destroy, that object compares equal to
				// null, so a new one is instantiated.
				GameObject handleGo = newSkillItemObj;
				if (handleGo == null)
				{
					handleGo = MainGameGUIBehaviour.Instance.InstantiateGUIElement("SkillItem");
					newSkillItemObj = handleGo;
					CommonUtils.SetParent(handleGo, skillItemTrans);
				}

				int atk = 0;
				AttackType at;
				if (currentPetID == -1)
				{
					at = Formulas.CalcAttackTypeByFightingMode(character.FightingMode);
					atk = character.TotalAtk;
				}
				else
				{
					Pet pet = character.GetPetByID(currentPetID);
					at = Formulas.CalcAttackTypeByFightingMode(pet.FightingMode);
					atk = pet.TotalAtk;
				}
				// A newly unlocked skill is always shown at level 1.
				redrawSkillItem(handleGo, id, 1, at, atk);
			}
			else
			{
				flag = 0;
				UILabel labelskill = goRefs["Label_Skill"].GetComponent<UILabel>();
				labelskill.text = string.Empty;
				// Destroy is asynchronous, and newSkillItemObj is not set to null here. A destroyed
				// object compares equal to null, so a later unlock instantiates a new skill item
				// instead of reusing this one.
				Destroy(newSkillItemObj);
			}
			
			// The grid repositions only when the presence of a new skill changes, for example from
			// 0 to 1.
			if (flag != oldNewSkillState)
			{
				goNewSkillItem.transform.parent.GetComponent<UIGrid>().repositionNow = true;
				oldNewSkillState = flag;
			}
		}

		/// <summary>
		/// Clamps the shown level to at least 1, while IsUnlocked still reflects the raw level. For
		/// example, skillLevel 0 shows level 1 as locked.
		/// </summary>
		private static void redrawSkillItem(GameObject skillItem, int skillID, int skillLevel, AttackType attackType, int attackValue)
		{
			UISkillItem item = skillItem.GetComponent<UISkillItem>();
			if (item == null)
			{
				item = skillItem.AddComponent<UISkillItem>();
			}

			SkillItemInfo info = new SkillItemInfo() {
				SkillID = skillID,
				SkillLevel = Math.Max(1, skillLevel),
				AttackType = attackType,
				IsUnlocked = skillLevel > 0,
				ShowTooltip = true,
				AttackValue = attackValue
			};

			item.SetSkillItemInfo(info);
		}

		/// <summary>
		/// Returns the first skill, in dictionary enumeration order, whose required quality level
		/// equals the current hallow power level, or -1 when none matches.
		/// </summary>
		private int getNewSkillUnlocked()
		{
			int retSkillID = -1;
			Character c = GameWorld.Instance.CurrentCharacter;

			Dictionary<int, int> skillsInfo = new Dictionary<int, int>();
			int hallowPowerLv = 0;

			if (currentPetID != -1)
			{
				Pet p = c.GetPetByID(currentPetID);
				skillsInfo = p.SkillsInfo;
				hallowPowerLv = p.HallowPowerLv;
			}
			else
			{
				skillsInfo = c.SkillsInfo;
				hallowPowerLv = c.HallowPowerLv;
			}
			foreach (KeyValuePair<int, int> skillPair in skillsInfo)
			{
				int id = skillPair.Key;
				int level = SkillCore.Instance.GetRequiredQualityLevel(id);
				if (level == hallowPowerLv)
				{
					retSkillID = id;
					break;
				}
			}

			return retSkillID;
		}

		/// <summary>
		/// Builds an attribute name followed by "+" and the value. Types outside the switch return
		/// an empty string without the value.
		/// </summary>
		private string getAdditionInfo(AttributeType type, int value)
		{
			string info = string.Empty;
			switch (type)
			{
				case AttributeType.Attack:
					info = "物攻";
					break;

				case AttributeType.Defence:
					info = "物防";
					break;

				case AttributeType.MagicAttack:
					info = "魔攻";
					break;

				case AttributeType.MagicDefence:
					info = "魔防";
					break;

				case AttributeType.Hp:
					info = "生命";
					break;

				case AttributeType.CriticalHit:
					info = "暴击";
					break;

				case AttributeType.HitBack:
					info = "反击";
					break;

				case AttributeType.Block:
					info = "格挡";
					break;

				case AttributeType.Dodge:
					info = "闪避";
					break;

				default:
					return info;
			}

			info = info + "+" + value;
			return info;
		}

		/// <summary>
		/// Maps an attribute type to its sprite name; types outside the switch give an empty
		/// string.
		/// </summary>
		private string getIcon(AttributeType type)
		{
			switch (type)
			{
				case AttributeType.Attack:
					return "Word_Atk";

				case AttributeType.Defence:
					return "Word_Def";

				case AttributeType.MagicAttack:
					return "Word_MagicAtk";

				case AttributeType.MagicDefence:
					return "Word_MagicDef";

				case AttributeType.Hp:
					return "Word_HP";

				case AttributeType.CriticalHit:
					return "Word_Crit";

				case AttributeType.HitBack:
					return "Word_HitBack";

				case AttributeType.Block:
					return "Word_Block";

				case AttributeType.Dodge:
					return "Word_Dodge";

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Undoes what the upgrade animation hid and closes the popup.
		/// </summary>
		private void onClosePromoted()
		{
			goQualityPromoted.SetActive(false);
			goNewSkillItem.SetActive(false);
			goButtons.SetActive(true);
		}

		private void onCloseItemInfo()
		{
			goItemInfo.SetActive(false);
			qualitySynthesisPanel.gameObject.SetActive(false);
			selectedItemPos = -1;
		}

		/// <summary>
		/// Handles a click anywhere inside an install button. IsChildOf also matches the button
		/// itself and deeper children, so the first matching slot is chosen.
		/// </summary>
		private void onClickShowInfo(GameObject sender)
		{
			// Get the select ui.
			GameObject select = null;

			foreach (GameObject item in installItems)
			{
				if (sender.transform.IsChildOf(item.transform))
				{
					select = item;
					break;
				}
			}

			if (select == null)
			{
				return;
			}

			// Check whether it has installed.

			int lv;
			int templateID;
			Dictionary<int, HallowPowerInfo> hallowPowerItems;
			Pet pet = character.GetPetByID(currentPetID);

			if (pet == null)
			{
				lv = character.HallowPowerLv;
				templateID = character.HallowPowerTemplate;
				hallowPowerItems = character.HallowPowerItems;
			}
			else
			{
				lv = pet.HallowPowerLv;
				templateID = pet.HallowPowerTemplate;
				hallowPowerItems = pet.HallowPowerItems;
			}
			

			if (lv > HallowPowerCore.Instance.MaxHallowLv)
			{
				NotifyCore.DisplayTextNotify("■ 已经达到最大等级 ■");
				return;
			}

			int index = installItems.IndexOf(select);

			// Filled slots are ignored here; their display objects show a tooltip instead.
			if (hallowPowerItems.ContainsKey(index))
			{
				return;
			}

			int itemId = HallowPowerCore.Instance.GetHallowPowerItemId(templateID, lv, index);
			// The selection is read later by onClickConfirm, by the install handlers and by
			// handleOnLevelChanged.
			selectedItemPos = index;
			selectedItemID = itemId;
			redrawItemInfo(selectedItemID);
			openQualitySynthesisPanel();
		}

		/// <summary>
		/// The sender must be a direct child of a display item, whose list index is the slot key.
		/// Empty slots show no tooltip.
		/// </summary>
		private void onToolTipPress(GameObject sender)
		{
			if (!displayItems.Contains(sender.transform.parent.gameObject))
			{
				return;
			}

			int index = displayItems.IndexOf(sender.transform.parent.gameObject);
			int itemId = 0;
			
			Pet pet = character.GetPetByID(currentPetID);
			if (pet == null)
			{
				Dictionary<int, HallowPowerInfo> items = character.HallowPowerItems;

				if (!items.ContainsKey(index))
				{
					return;
				}

				itemId = items[index].Id;
			}
			else
			{
				Dictionary<int, HallowPowerInfo> items = pet.HallowPowerItems;

				if (!items.ContainsKey(index))
				{
					return;
				}

				itemId = items[index].Id;
			}
			

			string name = ItemCore.Instance.GetItemName(itemId);
			string desc = ItemCore.Instance.GetItemDescribe(itemId);
			string func = ItemCore.Instance.GetItemFunction(itemId);
			int count = character.GetItemCount(itemId);
			string strCount = string.Format("   拥有数量：{0}", count);

			// The tooltip shows the name and owned count on the first line, the function below,
			// and the description in grey.
			UITooltipEx.ShowText(string.Format("[6699FF]【{0}】{1}\n{2}[-]\n\n[999999]{3}[-]", name, strCount, func, desc), null);
		}

		/// <summary>
		/// An empty string clears the tooltip when the press ends.
		/// </summary>
		private void onToolTipRelease(GameObject sender)
		{
			UITooltipEx.ShowText(string.Empty, null);
		}

		/// <summary>
		/// Checks, in order, the maximum level and whether upgrading is allowed, then sends the
		/// character or pet request; the pet request carries the pet's UID. The result arrives
		/// through the level-upgrade handlers.
		/// </summary>
		private void onClickUpgradeHallowLevel()
		{
			Pet pet = character.GetPetByID(currentPetID);
			if (pet == null)
			{
				if (character.HallowPowerLv >= HallowPowerCore.Instance.MaxHallowLv)
				{
					NotifyCore.DisplayTextNotify("■ 已经达到最大等级 ■");
					return;
				}

				if (!character.CanUpgradeHallowPowerLv())
				{
					NotifyCore.DisplayTextNotify("■ 额...升阶不能啊 ■\n需要将神力全部注入才可以呦");
					return;
				}

				byte[] msg = UpgradeHallowPowerLv.Build();
				OperationCore.Instance.DoOnlineOperation(OperationType.UpgradeHallowPowerLv, msg);
			}
			else
			{
				if (pet.HallowPowerLv >= HallowPowerCore.Instance.MaxHallowLv)
				{
					NotifyCore.DisplayTextNotify("■ 已经达到最大等级 ■");
					return;
				}

				if (!pet.CanUpgradeHallowPowerLv())
				{
					NotifyCore.DisplayTextNotify("■ 额...升阶不能啊 ■\n需要将神力全部注入才可以呦");
					return;
				}

				byte[] msg = PetUpgradeHallowPowerLv.Build(pet.UID);
				OperationCore.Instance.DoOnlineOperation(OperationType.PetUpgradeHallowPowerLv, msg);
			}

			redrawUpgradeAttrInfoBefore();
		}

		/// <summary>
		/// Checks, in order, that the selected slot is empty, that its item is owned and that the
		/// level requirement is met, then sends the install request. Each failure shows a notice
		/// and returns.
		/// </summary>
		private void onClickConfirm()
		{
			int hallowPowerLv;
			Dictionary<int, HallowPowerInfo> hallowPowerItems;
			int hallowPowerTemplate;
			int level;
			Pet pet = character.GetPetByID(currentPetID);

			if (pet == null)
			{
				hallowPowerItems = character.HallowPowerItems;
				hallowPowerLv = character.HallowPowerLv;
				hallowPowerTemplate = character.HallowPowerTemplate;
				level = character.Level;
			}
			else
			{
				hallowPowerItems = pet.HallowPowerItems;
				hallowPowerLv = pet.HallowPowerLv;
				hallowPowerTemplate = pet.HallowPowerTemplate;
				level = pet.Level;
			}

			bool equiped = hallowPowerItems.ContainsKey(selectedItemPos);
			if (equiped)
			{
				NotifyCore.DisplayTextNotify("■ 该装备格已有神力 ■");
				return;
			}

			int itemId = HallowPowerCore.Instance.GetHallowPowerItemId(hallowPowerTemplate, hallowPowerLv, selectedItemPos);
			bool hasItem = character.HasEnoughItem(itemId, 1);
			if (!hasItem)
			{
				NotifyCore.DisplayTextNotify("■ 该神力不足 ■");
				return;
			}

			HallowPowerInfo info = HallowPowerCore.Instance.GetItemAdditionInfo(itemId);
			// Missing addition info counts as not qualified.
			bool qualified = info != null && level >= info.LvLimit;
			if (!qualified)
			{
				NotifyCore.DisplayTextNotify("■ 未达到安装神力的等级 ■");
				return;
			}

			if (pet == null)
			{
				byte[] msg = InstallHallowPowerItem.Build(selectedItemPos);
				OperationCore.Instance.DoOnlineOperation(OperationType.InstallHallowPowerItem, msg);
			}
			else
			{
				byte[] msg = PetInstallHallowPowerItem.Build(pet.UID, selectedItemPos);
				OperationCore.Instance.DoOnlineOperation(OperationType.PetInstallHallowPowerItem, msg);
			}
		}

		/// <summary>
		/// Restarts a scale tween when the object has one; objects without it are left alone.
		/// </summary>
		private void resetTweenScale(GameObject go)
		{
			TweenScale tw = go.GetComponent<TweenScale>();
			if (tw != null)
			{
				tw.ResetToBeginning();
				tw.PlayForward();
			}
		}

		/// <summary>
		/// Finds the tracked resource by reference to its loaded object, releases it and stops
		/// tracking it.
		/// </summary>
		private void releaseHallowPowerEffect(GameObject effect)
		{
			HallowPowerEffectResource res = null;
			foreach (HallowPowerEffectResource item in hallowEffectResources)
			{
				if (item.Resource == effect)
				{
					res = item;
					break;
				}
			}

			// Check whether it is exist or not.
			OlympusDebug.Assert(res != null);
			res.Release();
			hallowEffectResources.Remove(res);
		}

		/// <summary>
		/// Releases every tracked load, then empties the list so the same resource is not released
		/// twice.
		/// </summary>
		private void releaseHallowPowerResources()
		{
			if (hallowEffectResources != null)
			{
				foreach (HallowPowerEffectResource hallowEffect in hallowEffectResources)
				{
					if (hallowEffect != null)
					{
						hallowEffect.Release();
					}
				}

				hallowEffectResources.Clear();
			}
		}

		/// <summary>
		/// `CurrentMatId` is assigned on every open, while Init runs only until the panel reports
		/// InitOK.
		/// </summary>
		private void openQualitySynthesisPanel()
		{
			qualitySynthesisPanel.gameObject.SetActive(true);
			qualitySynthesisPanel.CurrentMatId = selectedItemID;
			if (!qualitySynthesisPanel.InitOK)
			{
				qualitySynthesisPanel.Init();
			}
		}

		/// <summary>
		/// The animation is shown, and the buttons hidden, only inside the callback passed to
		/// InitAllEffectDisplayer.
		/// </summary>
		private void playHallowPowerLvUpgradedEffect()
		{
			AnimationListener ac = goUpgradeEffectAnim.GetComponent<AnimationListener>();
			if (ac == null)
			{
				ac = goUpgradeEffectAnim.AddComponent<AnimationListener>();
			}

			ac.RegisterAnimationTriggerDelegate(upgradeEffectTrigger);

			UIEffectDisplayer.InitAllEffectDisplayer(
				goUpgradeEffectAnim,
				() =>
				{
					goUpgradeEffectAnim.SetActive(true);
					goButtons.SetActive(false);
				}
			);
		}

		/// <summary>
		/// Ignores every animation event except the last frame. It then hides the animation, raises
		/// OnHallowPowerLvUpgraded and fills the popup's "after" half.
		/// </summary>
		private void upgradeEffectTrigger(AnimationEventBase e)
		{
			bool lastFrame = AnimationEventHelper.TriggerLastFrameEvent(e);
			if (!lastFrame)
			{
				return;
			}

			goUpgradeEffectAnim.SetActive(false);

			if (OnHallowPowerLvUpgraded != null)
			{
				OnHallowPowerLvUpgraded();
			}

			redrawUpgradeAttrInfoAfter();
		}

		/// <summary>
		/// Always completes the pending pet operation, but plays the effect only while a pet is
		/// shown.
		/// </summary>
		private void handleOnPetHallowPowerLvUpgraded()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.PetUpgradeHallowPowerLv);

			if (currentPetID == -1)
			{
				return;
			}

			playHallowPowerLvUpgradedEffect();
		}

		private void handleOnPetHallowPowerItemInstalled()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.PetInstallHallowPowerItem);

			goItemInfo.SetActive(false);
			qualitySynthesisPanel.gameObject.SetActive(false);

			if (OnHallowPowerItemInstalled != null)
			{
				OnHallowPowerItemInstalled();
			}

			// Uses the slot chosen in onClickShowInfo to restart that slot's scale tween, then
			// clears the selection.
			resetTweenScale(displayItems[selectedItemPos].transform.Find("MountPoint").gameObject);
			selectedItemPos = -1;
		}
		
		/// <summary>
		/// Mirrors the pet handler: it always completes the operation but plays the effect only
		/// while the character itself is shown.
		/// </summary>
		private void handleOnHallowPowerLvUpgraded()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradeHallowPowerLv);

			if (currentPetID != -1)
			{
				return;
			}

			playHallowPowerLvUpgradedEffect();
		}

		private void handleHallowPowerItemInstalled()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.InstallHallowPowerItem);

			goItemInfo.SetActive(false);
			qualitySynthesisPanel.gameObject.SetActive(false);

			if (OnHallowPowerItemInstalled != null)
			{
				OnHallowPowerItemInstalled();
			}

			resetTweenScale(displayItems[selectedItemPos].transform.Find("MountPoint").gameObject);
			selectedItemPos = -1;
		}

		/// <summary>
		/// Redraws only while the info panel is open, since a level change can flip the requirement
		/// colour.
		/// </summary>
		private void handleOnLevelChanged(CharacterBeforeLevelUpInfo info)
		{
			if (!goItemInfo.activeSelf)
			{
				return;
			}

			redrawItemInfo(selectedItemID);
		}

		/// <summary>
		/// Shows info for the composed item rather than the selected slot's item, then raises
		/// OnHallowpowerItemComposed.
		/// </summary>
		private void handleComposeSucceed(int itemId)
		{
			redrawItemInfo(itemId);

			if (OnHallowpowerItemComposed != null)
			{
				OnHallowpowerItemComposed();
			}
		}

		private void handleSelectComposeMat(int itemId)
		{
			redrawItemInfo(itemId);
		}

		/// <summary>
		/// Closing synthesis also closes the info panel and clears the selection, matching
		/// onCloseItemInfo.
		/// </summary>
		private void handleSynthesisClosed()
		{
			qualitySynthesisPanel.gameObject.SetActive(false);
			goItemInfo.SetActive(false);
			selectedItemPos = -1;
		}
	}
}
