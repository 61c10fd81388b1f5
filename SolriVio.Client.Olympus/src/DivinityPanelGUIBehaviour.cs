/*
 * Runs a modal panel where the player picks their own character or one of their pets from an arc
 * list and spends strength of faith to raise its divinity. A selection sets currentPet, with null
 * meaning the character at list index 0. redraw then refreshes the labels, attribute rows and rank
 * bonus icons, and starts loading the selected 3D model in the background. Five effect templates
 * load in a chain; once both they and the selected model are ready, ten node clones and nine
 * connector clones are attached to that model's bones and cached by model name.
 * updateSelectedModel shows only the current model and lights nodes up to its level; Dispose
 * releases everything and removes the handlers Init added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Config;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// GUI behavior for divinity panel.
	/// </summary>
	[ShowOtherCharacters]
	[ShowCharacter]
	[ShowCharacterName]
	public class DivinityPanelGUIBehaviour : ModalGUIBehaviour
	{
		#region UI Component

		/// <summary>
		/// The cost row widgets; redrawBaseDivinityInfo sets their text and then lays them out
		/// leftwards from labelStrengthOfFaithRemain.
		/// </summary>
		private UILabel labelStrengthOfFaithRemain;
		private UILabel labelStrengthOfFaith;
		private UILabel labelCost;
		private UILabel labelPetName;
		private UILabel labelRankLevel;
		private UISprite resCost;
		
		/// <summary>
		/// Holds its own GameObjectRef with "Promote" and "Upgrade" children, and
		/// redrawBaseDivinityInfo shows exactly one of them.
		/// </summary>
		private GameObject buttonUpgrade;
		/// <summary>
		/// Current-rank and next-rank bonus widgets; OnPressRankBonusButton picks the rank by
		/// checking which of the two the pressed object sits under.
		/// </summary>
		private GameObject bonusItemFrom;
		private GameObject bonusItemTo;
		/// <summary>
		/// Parent of every loaded model; updateSelectedModel looks up the current model among its
		/// children by name.
		/// </summary>
		private GameObject goModels;
		/// <summary>
		/// The model that Drag rotates; it is set when a model finishes loading or becomes the
		/// shown model.
		/// </summary>
		private GameObject currentGO;
		private GameObject goRotateCharacterRegion;
		
		/// <summary>
		/// Effect templates, parented to this panel once loaded; attachDivinityEffects clones them
		/// for each model and never uses them directly.
		/// </summary>
		private GameObject nodeEffect;
		private GameObject baseNodeEffect;
		private GameObject explosionNodeEffect;
		private GameObject connectorEffect;
		private GameObject baseConnectorEffect;
		
		private GameObject upgradeArrow;
		#endregion

		/// <summary>
		/// Attribute rows in the order Attribute1, Attribute2 and so on, each showing one divinity
		/// level.
		/// </summary>
		private List<GameObject> attributeItems;

		/// <summary>
		/// Sorted copy of the character's pets; arc list index i greater than 0 maps to pets[i -
		/// 1].
		/// </summary>
		private Pet[] pets;
		private Pet currentPet;
		private ScrollableArcList scrollableArcList;
		private DragObject dragObject;

		/// <summary>
		/// Kept so Dispose can release the loaded effect templates.
		/// </summary>
		private EffectResource nodeEffectResource;
		private EffectResource baseNodeEffectResource;
		private EffectResource explosionNodeEffectResource;
		private EffectResource connectorEffectResource;
		private EffectResource baseConnectorEffectResource;

		/// <summary>
		/// Per-model clone arrays keyed by the model object's name: node arrays have 10 slots, and
		/// connector arrays have 9, where slot k joins node k to node k + 1.
		/// </summary>
		private Dictionary<string, GameObject[]> namesToNodes;
		private Dictionary<string, GameObject[]> namesToBaseNodes;
		private Dictionary<string, GameObject[]> namesToExplosionNodes;
		private Dictionary<string, GameObject[]> namesToConnectors;
		private Dictionary<string, GameObject[]> namesToBaseConnectors;
		/// <summary>
		/// Last level shown for each model; displayDivinityEffects does nothing while the level is
		/// unchanged.
		/// </summary>
		private Dictionary<string, int> namesToModelEffectLv;
		/// <summary>
		/// Models keyed by model name; an entry is added as soon as loading starts, before the
		/// resource exists.
		/// </summary>
		private Dictionary<string, CharacterResource> modelResources;
		private static Dictionary<string, int> fx;

		/// <summary>
		/// Effects are attached only when both flags are true, whichever load finishes last.
		/// </summary>
		private bool divinityEffectsLoaded = false;
		private bool selectedModelLoaded = false; // indicate the selected model is loaded or not.
		private bool shouldSpin;
		/// <summary>
		/// Name of the model that should be visible; a finishing model load compares against it to
		/// detect a selection made in the meantime.
		/// </summary>
		private string currentModelName;

		#region GUIBehaviour implementation

		/// <summary>
		/// Builds the caches and resolves every widget through the GameObjectRef name table, so
		/// those names must exist or the lookups fail here.
		/// </summary>
		private void Awake()
		{
			attributeItems = new List<GameObject>();
			namesToNodes = new Dictionary<string, GameObject[]>();
			namesToBaseNodes = new Dictionary<string, GameObject[]>();
			namesToExplosionNodes = new Dictionary<string, GameObject[]>();
			namesToConnectors = new Dictionary<string, GameObject[]>();
			namesToBaseConnectors = new Dictionary<string, GameObject[]>();
			namesToModelEffectLv = new Dictionary<string, int>();
			modelResources = new Dictionary<string, CharacterResource>();
			GameObjectRef goRef = GetComponent<GameObjectRef>();

			scrollableArcList = goRef["ScrollableArcList"].GetComponent<ScrollableArcList>();
			// Every arc list selection goes through onCurrentPetSet.
			scrollableArcList.OnCurrentItemSet += onCurrentPetSet;
			labelStrengthOfFaithRemain = goRef["Label_StrengthOfFaith_Remain"].GetComponent<UILabel>();
			labelStrengthOfFaith = goRef["Label_StrengthOfFaith"].GetComponent<UILabel>();
			labelCost = goRef["Label_Cost"].GetComponent<UILabel>();
			resCost = goRef["Res_Cost"].GetComponent<UISprite>();
			labelPetName = goRef["Label_PetName"].GetComponent<UILabel>();
			labelRankLevel = goRef["Label_Rank_Level"].GetComponent<UILabel>();
			buttonUpgrade = goRef["Button_Upgrade"];
			bonusItemFrom = goRef["RewardFrom"];
			bonusItemTo = goRef["RewardTo"];
			upgradeArrow = goRef["Arrow"];
			goModels = goRef["Models"];
			GameObject attributesRoot = goRef["Attributes"];

			// Rows are found by name rather than sibling order, so every child of Attributes must
			// be named Attribute1..AttributeN; a missing name makes Find return null and the Add
			// line throw.
			for (int i = 0; i < attributesRoot.transform.childCount; i++) 
			{
				Transform attributeItem = attributesRoot.transform.Find(string.Format("Attribute{0}", i + 1));
				attributeItems.Add(attributeItem.gameObject);
			}

			goRotateCharacterRegion = goRef["Rotate_Character_Region"];
			dragObject = goRotateCharacterRegion.GetComponent<DragObject>();
		}

		/// <summary>
		/// With no current character it returns before subscribing anything. resetPanel must come
		/// before redraw so that pets and the list count exist.
		/// </summary>
		public override void Init()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			divinityEffectsLoaded = false;

			resetPanel();
			redraw();

			// If the templates survive from an earlier opening, this callback runs immediately;
			// otherwise it runs after the fifth load completes.
			loadDivinityEffects(delegate {
				divinityEffectsLoaded = true;
				tryAttachDivinityEffects();
			});

			// register event handler
			dragObject.OnPressed += Press;
			dragObject.OnDragged += Drag;
			
			character.OnDivinityChanged += handleOnDivinityChanged;
			character.OnPetDivinityChanged += handleOnPetDivinityChanged;
		}

		public override void Refresh()
		{
			// Marks the arc list dirty so its items are redrawn along with the panel.
			scrollableArcList.SetDirty();
			redraw();
		}

		public override void Dispose()
		{
			// The resource cleanup below is skipped when there is no current character.
			base.Dispose();
			
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null) return;
			
			// Models are released first, then the clones are destroyed, then the effect templates
			// are released and their handles nulled.
			foreach (CharacterResource res in modelResources.Values)
				res.Release();
			modelResources.Clear();
			releaseClonedEffects(namesToNodes);
			releaseClonedEffects(namesToBaseNodes);
			releaseClonedEffects(namesToExplosionNodes);
			releaseClonedEffects(namesToConnectors);
			releaseClonedEffects(namesToBaseConnectors);
			namesToModelEffectLv.Clear();

			if (nodeEffectResource != null)
			{
				nodeEffectResource.Release();
				nodeEffectResource = null;
			}
			if (baseNodeEffectResource != null)
			{
				baseNodeEffectResource.Release();
				baseNodeEffectResource = null;
			}
			if (explosionNodeEffectResource != null)
			{
				explosionNodeEffectResource.Release();
				explosionNodeEffectResource = null;
			}
			if (connectorEffectResource != null)
			{
				connectorEffectResource.Release();
				connectorEffectResource = null;
			}
			if (baseConnectorEffectResource != null)
			{
				baseConnectorEffectResource.Release();
				baseConnectorEffectResource = null;
			}

			// deregister event handler
			dragObject.OnPressed -= Press;
			dragObject.OnDragged -= Drag;

			character.OnDivinityChanged -= handleOnDivinityChanged;
			character.OnPetDivinityChanged -= handleOnPetDivinityChanged;
		}

		/// <summary>
		/// A press arms spinning only when it starts on the rotate region; any release disarms it.
		/// </summary>
		public void Press(bool isPressed, GameObject go)
		{
			if (isPressed)
			{
				// only spin on button down
				if (go != goRotateCharacterRegion)
					return;
				shouldSpin = true;
			}
			else
			{
				// always stop drag when button up
				shouldSpin = false;
			}
		}

		/// <summary>
		/// Turns the model about its parent's position around world up by the negative horizontal
		/// delta, in degrees; for example a drag of 15 units to the right rotates it by -15
		/// degrees.
		/// </summary>
		public void Drag(UnityEngine.Vector2 delta, GameObject go)
		{
			if (!shouldSpin) return;

			if (currentGO != null)
			{
				Transform parent = currentGO.transform.parent;
				// A model reaching here has been parented under goModels by setTransform.
				OlympusDebug.Assert(parent != null);
				currentGO.transform.RotateAround(parent.position, Vector3.up, -delta.x);
			}
		}

		#endregion

		#region UI Event Handler

		void OnClickCloseButton()
		{
			GUIManager.Instance.CloseGUI(GUIPanel.Divinity, true, false);
		}

		/// <summary>
		/// Checks run in order: level cap, then cost against the character's strength of faith,
		/// then whether the next level's rank would exceed the star level. The first failure shows
		/// a notice or the resource acquire view. The server reply arrives through
		/// handleOnDivinityChanged or handleOnPetDivinityChanged.
		/// </summary>
		void OnClickPromoteButton()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			int divinity = currentPet != null ? currentPet.Divinity : character.Divinity;
			int starLevel = currentPet != null ? currentPet.StarLevel : character.StarLevel;

			// Cannot upgrade divinity when reaching max level.
			if (divinity >= DivinityCore.Instance.MaxDivinityLevel)
			{
				NotifyCore.DisplayTextNotify("■ 星座等级已达到上限啦 ■");
				return;
			}

			// The cost is always paid from the character's strength of faith, even when a pet is
			// being upgraded.
			if (character.StrengthOfFaith < Formulas.CalcDivinityUpgradeCost(divinity))
			{
				GUIHelper.ResourceAcquireAppear(Resource.StrengthOfFaith);
				return;
			}

			// Check whether the divinity reach the max rank.
			int nextRank = Formulas.CalcDivinityRank(divinity + 1);
			if (nextRank > starLevel)
			{
				NotifyCore.DisplayTextNotify("■ 星座阶数不能超过角色星级 ■");
				return;
			}

			if (currentPet != null)
			{
				OperationCore.Instance.DoOnlineOperation(OperationType.UpgradePetDivinity, UpgradePetDivinity.Build(currentPet.UID), false);
			}
			else
			{
				OperationCore.Instance.DoOnlineOperation(OperationType.UpgradeDivinity, UpgradeDivinity.Build(), false);
			}
		}

		/// <summary>
		/// The rank here is divinity / 10, so divinity 23 gives current rank 2 and next rank 3.
		/// When no bonus config exists for that rank, no tooltip is shown.
		/// </summary>
		void OnPressRankBonusButton(GameObject sender)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			int divinity = currentPet == null ? character.Divinity : currentPet.Divinity;
			int currentRank = divinity / 10;
			int nextRank = currentRank + 1;
			int rank;
			if (sender.transform.IsChildOf(bonusItemFrom.transform))
			{
				rank = currentRank;
			}
			else
			{
				rank = nextRank;
			}
			DivinityRankBonus rankBonusConfig = DivinityCore.Instance.GetRankBonusConfig(rank);
			if (rankBonusConfig == null) return;

			string tooltipText = string.Format("{0}\n\n{1}", rankBonusConfig.Name, rankBonusConfig.Desc);
			UITooltipEx.ShowText(tooltipText, null, null);
			
		}

		/// <summary>
		/// Sends empty tooltip text when the rank bonus press ends.
		/// </summary>
		void OnReleaseRankBonusButton(GameObject sender)
		{
			UITooltipEx.ShowText(string.Empty, null, null);
		}

		#endregion

		#region Redraw

		/// <summary>
		/// The text widgets are filled synchronously. redrawSelectedModel runs last because it only
		/// starts a load that may finish later.
		/// </summary>
		private void redraw()
		{
			redrawArcList();
			redrawBaseDivinityInfo();
			redrawRankBonus();
			redrawSelectedModel();
		}

		private void redrawArcList()
		{
			scrollableArcList.Redraw(redrawArcListItem);
		}

		/// <summary>
		/// Fills the name, the attribute rows, the rank and level label, the cost row and the
		/// upgrade button state for the character or the selected pet.
		/// </summary>
		private void redrawBaseDivinityInfo()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			int divinity;
			int divinityTemplate;
			if (currentPet == null)
			{
				labelPetName.text = character.Name;
				GUIHelper.SetAttrColor(character.HallowPowerLv, labelPetName);
				divinity = character.Divinity;
				divinityTemplate = character.DivinityTemplate;
			}
			else
			{
				labelPetName.text = currentPet.Name;
				GUIHelper.SetAttrColor(currentPet.HallowPowerLv, labelPetName);
				divinity = currentPet.Divinity;
				divinityTemplate = currentPet.DivinityTemplate;
			}

			// Calc the begin level to show in attribute items.
			int divinityBegin;
			// At the cap, the rows show the last N levels; for example, with 10 rows and a cap of
			// 100 they show 91 to 100, so no row points past the cap.
			if (divinity == DivinityCore.Instance.MaxDivinityLevel)
			{
				divinityBegin = DivinityCore.Instance.MaxDivinityLevel - attributeItems.Count + 1;
			}
			else
			{
				// Otherwise rows start at the next multiple of the row count plus 1; with 10 rows,
				// divinity 23 gives 21 to 30, and divinity 20 also gives 21 to 30, which keeps the
				// next level to unlock in view.
				divinityBegin = (divinity / attributeItems.Count) * attributeItems.Count + 1;
			}

			// Redraw divinity attribute items.
			for (int i = 0; i < attributeItems.Count; i++)
			{
				GameObject item = attributeItems[i];
				int itemLevel = divinityBegin + i;
				redrawAttributeItem(item, divinityTemplate, itemLevel, divinity);
			}

			// Redraw current divinity rank and level.
			int rank = Formulas.CalcDivinityRank(divinity);
			int lv = Formulas.CalcDivinityLevel(divinity);
			labelRankLevel.text = string.Format("{0}阶{1}级", rank, lv);

			labelStrengthOfFaithRemain.text = "(现有" + character.StrengthOfFaith + ")";
			labelStrengthOfFaith.text = Formulas.CalcDivinityUpgradeCost(divinity).ToString();
			
			// recalc positions.
			Vector3 posBase = labelStrengthOfFaithRemain.transform.localPosition;
			labelStrengthOfFaith.transform.localPosition = new Vector3(posBase.x - labelStrengthOfFaithRemain.width - 6, posBase.y, posBase.z);
			resCost.transform.localPosition = new Vector3(labelStrengthOfFaith.transform.localPosition.x - labelStrengthOfFaith.width - 6, posBase.y, posBase.z);
			labelCost.transform.localPosition = new Vector3(resCost.transform.localPosition.x - resCost.width - 6, posBase.y, posBase.z);

			// Refresh upgrade buttons.
			GameObjectRef goRef = buttonUpgrade.GetComponent<GameObjectRef>();
			GameObject godPromote = goRef["Promote"];
			GameObject godUpgrade = goRef["Upgrade"];

			// Which button child is shown depends on whether the next level falls into a different
			// rank from the current one.
			int nextRank = Formulas.CalcDivinityRank(divinity + 1);
			if (nextRank != rank)
			{
				godUpgrade.SetActive(true);
				godPromote.SetActive(false);
			}
			else
			{
				godPromote.SetActive(true);
				godUpgrade.SetActive(false);
			}
		}

		/// <summary>
		/// The current rank's icon is shown as active and the next rank's icon as grey. The arrow
		/// appears only when both ranks have a bonus config, so it disappears once no next-rank
		/// config exists.
		/// </summary>
		private void redrawRankBonus()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			int divinity = currentPet == null ? character.Divinity : currentPet.Divinity;
			int currentRank = divinity / 10;
			int nextRank = currentRank + 1;

			redrawRankBonusItem(bonusItemFrom, currentRank, true);
			redrawRankBonusItem(bonusItemTo, nextRank, false);

			bool isUpgradeable = bonusItemFrom.activeSelf && bonusItemTo.activeSelf;
			upgradeArrow.SetActive(isUpgradeable);
		}

		private void redrawSelectedModel()
		{
			// Clearing the flag makes effect attachment wait for the newly selected model; if that
			// model is already cached, the callback runs at once.
			selectedModelLoaded = false;
			loadSelectedModelResource(delegate {
				selectedModelLoaded = true;
				tryAttachDivinityEffects();
			});
		}

		/// <summary>
		/// A portrait component is added the first time an item is drawn. The enable state repeats
		/// the three promote checks for the character at index 0 or for pets[itemIndex - 1].
		/// </summary>
		private void redrawArcListItem(int itemIndex)
		{
			GameObject goListItem = scrollableArcList.GetListItem(itemIndex);
			GUIPortraitItem guiPortraitItem = goListItem.GetComponent<GUIPortraitItem>();
			if (guiPortraitItem == null)
			{
				guiPortraitItem = goListItem.AddComponent<GUIPortraitItem>();
			}

			if (itemIndex == 0)
			{
				bool isItemEnable = true;
				// Check whether the player's character can upgrade it's divinity.
				Character character = GameWorld.Instance.CurrentCharacter;
				if (character.Divinity >= DivinityCore.Instance.MaxDivinityLevel)
				{
					isItemEnable = false;
				}
				int nextRank = Formulas.CalcDivinityRank(character.Divinity + 1);
				if (nextRank > character.StarLevel)
				{
					isItemEnable = false;
				}
				if (character.StrengthOfFaith < Formulas.CalcDivinityUpgradeCost(character.Divinity))
				{
					isItemEnable = false;
				}

				guiPortraitItem.RedrawCharacterPortraitItem(isSelectedItem(itemIndex), isItemEnable, false, -1, -1);
			}
			else
			{
				bool isItemEnable = true;

				Pet pet = pets[itemIndex - 1];
				// Check whether the player's pet can upgrade it's divinity.
				Character character = GameWorld.Instance.CurrentCharacter;
				if (pet.Divinity >= DivinityCore.Instance.MaxDivinityLevel)
				{
					isItemEnable = false;
				}
				int nextRank = Formulas.CalcDivinityRank(pet.Divinity + 1);
				if (nextRank > pet.StarLevel)
				{
					isItemEnable = false;
				}
				if (character.StrengthOfFaith < Formulas.CalcDivinityUpgradeCost(pet.Divinity))
				{
					isItemEnable = false;
				}

				guiPortraitItem.RedrawPetPortraitItem(pet, isSelectedItem(itemIndex), isItemEnable, false, -1, -1);
			}
		}

		/// <summary>
		/// Shows the level number, a text made from the positive fields of that level's attributes,
		/// and colors that mark whether the level is reached.
		/// </summary>
		private void redrawAttributeItem(GameObject item, int divinityTemplete, int itemLevel, int currentLevel)
		{
			UILabel labelLevel = item.transform.Find("Label_Level").GetComponent<UILabel>();
			int divinityLevel = Formulas.CalcDivinityLevel(itemLevel);
			labelLevel.text = string.Format("{0}{1}", "Lv.", divinityLevel);

			UILabel labelAttribute = item.transform.Find("Label_Attribute").GetComponent<UILabel>();
			DivinityAttributes divinityAttributes = DivinityCore.Instance.GetDivinityAttributes(divinityTemplete, itemLevel);
			string attriString = string.Empty;
			// Reads every public field by reflection and appends each positive one with no
			// separator; generateAttributeDesc must supply any spacing.
			foreach (FieldInfo fieldInfo in divinityAttributes.GetType().GetFields())
			{
				int attriValue = Convert.ToInt32(fieldInfo.GetValue(divinityAttributes));
				if (attriValue <= 0) continue;

				string desc = generateAttributeDesc(fieldInfo.Name, Convert.ToInt32(fieldInfo.GetValue(divinityAttributes)));
				attriString += desc;
			}
			labelAttribute.text = attriString;

			// Refresh show effect.
			bool activeNow = (currentLevel >= itemLevel);
			labelAttribute.color = activeNow ? new Color32(0x00, 0xFF, 0x00, 0xFF) : new Color32(0x99, 0x99, 0x99, 0xFF);
			labelAttribute.effectColor = activeNow ? new Color32(0x00, 0x50, 0x00, 0xFF) : new Color32(0x1E, 0x1E, 0x1E, 0xFF);
			labelAttribute.GetComponent<TweenColor>().enabled = (itemLevel == currentLevel + 1);
		}

		/// <summary>
		/// With no bonus config for the rank the widget is hidden, and redrawRankBonus relies on
		/// that hidden state to decide the arrow.
		/// </summary>
		private void redrawRankBonusItem(GameObject item, int rank, bool active)
		{
			DivinityRankBonus rankBonus = DivinityCore.Instance.GetRankBonusConfig(rank);
			if (rankBonus == null)
			{
				item.SetActive(false);
				return;
			}

			item.SetActive(true);
			GameObjectRef goRef = item.GetComponent<GameObjectRef>();
			UISprite iconActive = goRef["IconActive"].GetComponent<UISprite>();
			UISprite iconGrey = goRef["IconGrey"].GetComponent<UISprite>();

			iconActive.spriteName = rankBonus.Icon;
			iconGrey.spriteName = rankBonus.Icon;

			iconActive.gameObject.SetActive(active);
			iconGrey.gameObject.SetActive(!active);
		}
		
		/// <summary>
		/// Places the model from its config, with no Z rotation, and scales it by the screen aspect
		/// relative to 16:9. On a 4:3 screen the factor is 1.333 / 1.778 = 0.75, so the model is
		/// drawn at 75% of the config scale.
		/// </summary>
		private void setTransform(GameObject go, DivinityEffectModel config)
		{
			go.transform.parent = goModels.transform;
			go.transform.localPosition = new Vector3(config.PositionX, config.PositionY, config.PositionZ);
			go.transform.localRotation = Quaternion.Euler(config.RotationX, config.RotationY, 0);
			
			float scale = ((float) Screen.width / Screen.height) / 1.7777778f;
			float finalScale = scale * config.Scale;
			go.transform.localScale = new Vector3(finalScale, finalScale, finalScale);
		}
		
		/// <summary>
		/// Plays the first non-null animation state, then sets its speed to 0 and its time to
		/// frameTime and samples it. This holds the model in one fixed pose instead of animating.
		/// </summary>
		private void setAnimation(GameObject go, float frameTime)
		{
			OlympusDebug.Assert(go.animation != null);

			// Find first animation clip and frozen it.
			string animClipName = string.Empty;
			foreach (AnimationState animState in go.animation)
			{
				if (animState != null)
				{
					animClipName = animState.clip.name;
					break;
				}
			}
			// If no state was found, animClipName stays empty.
			if (!go.animation.IsPlaying(animClipName))
			{
				go.animation.Play(animClipName);
			}
			// Freeze the animation. Never moves.
			AnimationState state = go.animation[animClipName];
			state.speed = 0;
			state.time = frameTime;
			go.animation.Sample();
		}
		
		/// <summary>
		/// Swaps the materials for copies of this panel's atlas material that keep each renderer's
		/// own main texture. Only the first skinned mesh in the model is handled. Without a UIAtlas
		/// on this object the model keeps its own materials.
		/// </summary>
		private void setMaterial(GameObject go)
		{
			UIAtlas atlas = GetComponent<UIAtlas>();
			if (atlas == null) return;

			Material atlasCommonMat = atlas.spriteMaterial;
			
			Material mat = new Material(atlasCommonMat);
			SkinnedMeshRenderer smr = go.GetComponentInChildren<SkinnedMeshRenderer>();
			var matMainTex = smr.material.mainTexture;
			mat.mainTexture = matMainTex;
			smr.material = mat;
			
			MeshRenderer[] children = go.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer effectMeshRender in children)
			{
				// Ignore objects whose name start with "Effect"
				if (effectMeshRender.gameObject.name.StartsWith("Effect"))
					continue;

				mat = new Material(atlasCommonMat);
				matMainTex = effectMeshRender.material.mainTexture;
				mat.mainTexture = matMainTex;
				effectMeshRender.material = mat;
			}
		}

		#endregion

		#region Divinity Effects
		/// <summary>
		/// Both load callbacks call this method, and only the later of the two gets past the guard.
		/// </summary>
		private void tryAttachDivinityEffects()
		{
			if (!divinityEffectsLoaded || !selectedModelLoaded)
				return;

			attachDivinityEffectsToSelectedModel();
		}

		/// <summary>
		/// Resolves the model name and level the same way as loadSelectedModelResource, attaches
		/// effects if needed, then refreshes the visible model.
		/// </summary>
		private void attachDivinityEffectsToSelectedModel()
		{
			int divinityLevel;
			string modelName;
			if (currentPet == null)
			{
				Character character = GameWorld.Instance.CurrentCharacter;
				uint modelID = character.Surface;
				modelName = CharacterResource.GetCharacterModelName(modelID);
				divinityLevel = Formulas.CalcDivinityLevel(character.Divinity);
			}
			else
			{
				modelName = MonsterCore.Instance.GetMonsterModelByID(currentPet.ID);
				divinityLevel = Formulas.CalcDivinityLevel(currentPet.Divinity);
			}
			attachDivinityEffectsToModel(modelName, divinityLevel);
			updateSelectedModel();
		}

		private void attachDivinityEffectsToModel(string modelName, int divinityLevel)
		{
			// The clone caches are keyed by goModel.name, so this skip check works only when the
			// model object carries the model name. A model that has not finished loading has a
			// null Resource and is skipped until its own callback.
			if (namesToNodes.ContainsKey(modelName) || !modelResources.ContainsKey(modelName) || modelResources[modelName].Resource == null)
				return;

			GameObject goModel = modelResources[modelName].Resource;
			DivinityEffectModel divinityEffectModel = DivinityEffectCore.Instance.GetDivinityEffectModelByModelName(modelName);
			attachDivinityEffects(divinityLevel, nodeEffect, connectorEffect, goModel, divinityEffectModel);
		}

		private void loadDivinityEffects(System.Action todo)
		{
			// Check whether divinity effects have been loaded.
			if (baseNodeEffect != null && nodeEffect != null && connectorEffect != null
				&& baseConnectorEffect != null && explosionNodeEffect != null)
			{
				if (todo != null)
					todo();
				return;
			}

			string nodeEffectBright = "Effect_UI_003_01";
			string nodeEffectDim = "Effect_UI_003_04";
			string nodeEffectExplosion = "Effect_UI_011_01";
			string connectorEffectBright = "Effect_UI_003_02";
			string connectorEffectDim = "Effect_UI_003_05";

			baseNodeEffectResource = new EffectResource(nodeEffectDim);
			baseNodeEffectResource.OnComplete += delegate {
				
				baseNodeEffect = baseNodeEffectResource.Resource;
				baseNodeEffect.transform.parent = this.transform;
				
				baseConnectorEffectResource = new EffectResource(connectorEffectDim);
				baseConnectorEffectResource.OnComplete += delegate {

					baseConnectorEffect = baseConnectorEffectResource.Resource;
					baseConnectorEffect.transform.parent = this.transform;
					
					nodeEffectResource = new EffectResource(nodeEffectBright);
					nodeEffectResource.OnComplete += delegate {
						
						nodeEffect = nodeEffectResource.Resource;
						nodeEffect.transform.parent = this.transform;
						
						connectorEffectResource = new EffectResource(connectorEffectBright);
						connectorEffectResource.OnComplete += delegate {

							connectorEffect = connectorEffectResource.Resource;
							connectorEffect.transform.parent = this.transform;
							
							explosionNodeEffectResource = new EffectResource(nodeEffectExplosion);
							explosionNodeEffectResource.OnComplete += delegate {

								explosionNodeEffect = explosionNodeEffectResource.Resource;
								explosionNodeEffect.transform.parent = this.transform;
								
								if (todo != null)
									todo();
							};
						};
					};
				};
			};
		}

		/// <summary>
		/// Builds ten nodes for the model, each with a bright, a dim and an explosion clone on the
		/// bone named by config properties Node0 to Node9. Nine connector pairs are added, each
		/// joining node i - 1 to node i.
		/// </summary>
		private void attachDivinityEffects(int lv, GameObject nodeEffect, GameObject connectorEffect, GameObject goModel, DivinityEffectModel config)
		{
			string goModelName = goModel.name;
			for (int i = 0; i < 10; i++)
			{
				GameObject eff1, eff2, eff3;
				// first node of conllection.
				eff1 = GameObject.Instantiate(nodeEffect) as GameObject;
				eff2 = GameObject.Instantiate(baseNodeEffect) as GameObject;
				eff3 = GameObject.Instantiate(explosionNodeEffect) as GameObject;
				CommonUtils.SetLayer(eff1, "CustomUI");
				CommonUtils.SetLayer(eff2, "CustomUI");
				CommonUtils.SetLayer(eff3, "CustomUI");

				// Each node clone gets a FaceToCamera component if it lacks one.
				FaceToCamera faceToCamera = eff1.GetComponent<FaceToCamera>();
				if (faceToCamera == null)
				{
					eff1.AddComponent<FaceToCamera>();
				}
				FaceToCamera faceToCamera2 = eff2.GetComponent<FaceToCamera>();
				if (faceToCamera2 == null)
				{
					eff2.AddComponent<FaceToCamera>();
				}
				FaceToCamera faceToCamera3 = eff3.GetComponent<FaceToCamera>();
				if (faceToCamera3 == null)
				{
					eff3.AddComponent<FaceToCamera>();
				}

				if (!namesToNodes.ContainsKey(goModelName))
				{
					namesToNodes.Add(goModelName, new GameObject[10]);
				}
				namesToNodes[goModelName][i] = eff1;

				if (!namesToBaseNodes.ContainsKey(goModelName))
				{
					namesToBaseNodes.Add(goModelName, new GameObject[10]);
				}
				namesToBaseNodes[goModelName][i] = eff2;

				if (!namesToExplosionNodes.ContainsKey(goModelName))
				{
					namesToExplosionNodes.Add(goModelName, new GameObject[10]);
				}
				namesToExplosionNodes[goModelName][i] = eff3;

				if (!namesToModelEffectLv.ContainsKey(goModelName))
				{
					namesToModelEffectLv.Add(goModelName, 0);
				}

				// Set position / rotation / scale for fireworld collection.
				string nodeName = "Node" + i;
				// The node config is read by property name, so DivinityEffectModel must expose
				// Node0 through Node9.
				var property = typeof(DivinityEffectModel).GetProperty(nodeName);
				DivinityEffectNode nodeConfig = (DivinityEffectNode)property.GetValue(config, null);

				Transform node = CommonUtils.FindTransform(goModel.transform, nodeConfig.Bone);
				OlympusDebug.Assert(node != null);

				Transform eff1tf = eff1.transform;
				eff1tf.parent = node;
				eff1tf.localPosition = new Vector3(nodeConfig.OffsetX, nodeConfig.OffsetY, nodeConfig.OffsetZ);
				eff1tf.localRotation = Quaternion.identity;

				Vector3 scal = goModel.transform.localScale;
				// Divides by the model's scale so the effects keep a steady size; for example, a
				// model x scale of 160 gives effScal 2.
				float effScal = 320.0f / scal.x;
				Vector3 vec3 = new Vector3(effScal, effScal, effScal);
				eff1tf.localScale = vec3;

				// for base node.
				Transform eff2tf = eff2.transform;
				eff2tf.parent = node;
				eff2tf.localPosition = new Vector3(nodeConfig.OffsetX, nodeConfig.OffsetY, nodeConfig.OffsetZ);
				eff2tf.localRotation = Quaternion.identity;
				eff2tf.localScale = vec3;

				// for explosion node.
				Transform eff3tf = eff3.transform;
				eff3tf.parent = node;
				eff3tf.localPosition = eff2tf.localPosition;
				eff3tf.rotation = Quaternion.identity;
				// The explosion clone uses one fifteenth of the node scale; its world rotation is
				// reset rather than its local rotation.
				eff3tf.localScale = vec3 / 15;

				// Create connector.
				if (i > 0)
				{
					GameObject eff = GameObject.Instantiate(connectorEffect) as GameObject;
					GameObject effBase = GameObject.Instantiate(baseConnectorEffect) as GameObject;
					OlympusDebug.Assert(eff.animation != null);
					OlympusDebug.Assert(effBase.animation != null);

					// Register animation completion event at the last frame.
					AnimationListener listener = eff.GetComponent<AnimationListener>();
					if (listener == null)
					{
						listener = eff.AddComponent<AnimationListener>();
					}
					listener.RegisterAnimationTriggerDelegate(handleEffectConnectorAnimEnded, false);
					CommonUtils.SetLayer(eff, "CustomUI");
					CommonUtils.SetLayer(effBase, "CustomUI");

					if (!namesToConnectors.ContainsKey(goModelName))
					{
						namesToConnectors.Add(goModelName, new GameObject[9]);
					}
					namesToConnectors[goModelName][i - 1] = eff;

					if (!namesToBaseConnectors.ContainsKey(goModelName))
					{
						namesToBaseConnectors.Add(goModelName, new GameObject[9]);
					}
					namesToBaseConnectors[goModelName][i - 1] = effBase;

					// Set position / rotation / scale for fireworld connectors.
					Transform connectorTf = eff.transform;
					// The connector sits at node i - 1 and looks toward node i, then turns 90
					// degrees about world up; its x scale then carries the span. For example, a
					// distance of 0.5 with effScal 2 gives an x scale of 0.37 * 2 * 0.5 = 0.37.
					connectorTf.parent = namesToNodes[goModelName][i - 1].transform.parent;
					connectorTf.position = namesToNodes[goModelName][i - 1].transform.position;
					Vector3 forward = namesToNodes[goModelName][i].transform.position - namesToNodes[goModelName][i - 1].transform.position;
					connectorTf.rotation = Quaternion.LookRotation(forward);
					connectorTf.Rotate(new Vector3(0, 90, 0), Space.World);
					float distance = Vector3.Distance(namesToNodes[goModelName][i].transform.position, namesToNodes[goModelName][i - 1].transform.position);
					float thickness = 0.37f;
					float widthScale = 0.2f;
					float heightScale = 0.1f;
					float scaleX = thickness * effScal * distance;
					// A prefab mirrored on x keeps its mirroring.
					if (connectorTf.localScale.x < 0)
					{
						scaleX = -scaleX;
					}
					connectorTf.localScale = new Vector3(scaleX, effScal * widthScale, effScal * widthScale);

					// base connector
					Transform connectorBaseTf = effBase.transform;
					connectorBaseTf.parent = namesToNodes[goModelName][i - 1].transform.parent;
					connectorBaseTf.position = connectorTf.position;
					connectorBaseTf.rotation = connectorTf.rotation;
					connectorBaseTf.localScale = new Vector3(scaleX, effScal * heightScale, effScal * heightScale);
				}
			}
		}

		/// <summary>
		/// lv is the level within the rank. Dim nodes and connectors are always shown, explosions
		/// are hidden, and bright nodes with index below lv are lit.
		/// </summary>
		private void displayDivinityEffects(string modelName, int lv, bool isPromoting)
		{
			GameObject[] nodes = namesToNodes[modelName];
			GameObject[] baseNodes = namesToBaseNodes[modelName];
			GameObject[] explosionNodes = namesToExplosionNodes[modelName];
			GameObject[] connectors = namesToConnectors[modelName];
			GameObject[] baseConnectors = namesToBaseConnectors[modelName];

			string connectorAnimationPromote = "Effect_UI_003_04";
			string connectorAnimationNormal = "Effect_UI_003_02";

			// The stored level starts at 0, so the first display after attachment runs unless lv
			// is 0.
			if (lv == namesToModelEffectLv[modelName])
				return;

			namesToModelEffectLv[modelName] = lv;

			for (int i = 0; i < nodes.Length; i++)
			{
				// Base nodes(Gray nodes) is always displayed.
				if (baseNodes[i] != null)
					baseNodes[i].SetActive(true);

				// Explosion node is always closed.
				if (explosionNodes[i] != null)
					explosionNodes[i].SetActive(false);

				// Bright Nodes.
				if (nodes[i] != null)
				{
					nodes[i].SetActive(i < lv);
					if (lv != 1)
					{
						// When promoting past level 1, the newest node stays dark. For example,
						// with lv 4 nodes 0 to 2 are lit, and connector 2 plays the promote clip;
						// when that clip ends, handleEffectConnectorAnimEnded lights node 3.
						if (i == lv - 1 && isPromoting)
						{
							nodes[i].SetActive(false);
						}
					}
				}

				if (i > 0)
				{
					int connectorIndex = i - 1;
					// Base connectors(Gray connectors) are always displayed.
					if (baseConnectors[connectorIndex] != null)
						baseConnectors[connectorIndex].SetActive(true);
					if (connectors[connectorIndex] != null)
					{
						// Bright Connectors.
						connectors[connectorIndex].SetActive(connectorIndex < lv - 1);
						if (connectorIndex == lv - 2 && isPromoting)
						{
							connectors[connectorIndex].animation.Play(connectorAnimationPromote);
						}
						else if (connectors[connectorIndex].activeSelf)
						{
							connectors[connectorIndex].GetComponent<Animation>().Play(connectorAnimationNormal);
						}
						else
						{
							connectors[connectorIndex].GetComponent<Animation>().Stop();
						}
					}
				}
			}
		}

		/// <summary>
		/// Destroys every clone in every array and then empties the map, so later attachments start
		/// fresh.
		/// </summary>
		private void releaseClonedEffects(Dictionary<string, GameObject[]> namesToEffects)
		{
			if (namesToEffects == null) return;

			foreach (GameObject[] effects in namesToEffects.Values)
			{
				if (effects != null && effects.Length > 0)
				{
					foreach(GameObject effect in effects)
					{
						if (effect != null)
						{
							GameObject.Destroy(effect);
						}
					}
				}
			}
			namesToEffects.Clear();
		}

		#endregion
		
		#region Event Callback

		private void resetPanel()
		{
			Character character = GameWorld.Instance.CurrentCharacter;

			// Clone makes a shallow copy of the array, so sorting it leaves the character's own
			// pet array in its original order.
			pets = character.Pets.Clone() as Pet[];
			Utils.SortPets(pets);
			currentPet = null;
			// The extra item is the player character at index 0.
			scrollableArcList.ItemsCount = pets.Length + 1;	// Add one for player character
			scrollableArcList.ResetArcList();
		}

		void onCurrentPetSet(int num)
		{
			// Index 0 or lower selects the character. After redraw starts the load,
			// updateSelectedModel switches the view at once when the model is already cached.
			currentPet = (num <= 0) ? null : pets[num - 1];
			redraw();
			updateSelectedModel();
		}

		private bool isSelectedItem(int itemIndex)
		{
			// Character item index is 0
			if (currentPet == null)
				return itemIndex == 0;

			// The pet is matched by reference against the sorted copy.
			int petIndex = Array.IndexOf(pets, currentPet);
			return (itemIndex == petIndex + 1);
		}

		/// <summary>
		/// A weapon is set only for the character; pets load without one.
		/// </summary>
		void loadSelectedModelResource(System.Action todo)
		{
			int divinityLevel;
			string modelName;
			string weaponName;
			if (currentPet == null)
			{
				// Redraw panel with player's character.
				Character character = GameWorld.Instance.CurrentCharacter;
				uint id = character.Surface;
				modelName = CharacterResource.GetCharacterModelName(id);
				weaponName = CharacterResource.GetWeaponName(id);
				divinityLevel = Formulas.CalcDivinityLevel(character.Divinity);
			}
			else
			{
				modelName = MonsterCore.Instance.GetMonsterModelByID(currentPet.ID);
				weaponName = null;
				divinityLevel = Formulas.CalcDivinityLevel(currentPet.Divinity);
			}

			loadModelResource(modelName, weaponName, divinityLevel, delegate {
				if (todo != null)
					todo();
			});
		}

		void loadModelResource(string modelName, string weaponName, int divinityLevel, System.Action todo)
		{
			if (modelResources.ContainsKey(modelName))
			{
				if (todo != null)
					todo();
				return;
			}

			CharacterResource res = new CharacterResource(modelName, null, false);
			DivinityEffectModel conf = DivinityEffectCore.Instance.GetDivinityEffectModelByModelName(modelName);
			if (conf == null)
			{
				OlympusDebug.LogError("Divinity", string.Format("Divinity effect config for model {0} missed!", modelName));
				return;
			}
			res.AddAnimationClip(conf.AnimName, true);
			if (weaponName != null)
				res.SetWeapon(weaponName, false);

			// When the model is ready it is placed, moved to the UI layer, frozen in its pose and
			// given atlas materials before updateSelectedModel runs.
			res.OnComplete += delegate {

				GameObject go = res.Resource;
				go.SetActive(true);
				setTransform(go, conf);

				CommonUtils.SetLayer(go, "CustomUI");
				setAnimation(go, conf.Frame);
				setMaterial(go);

				// Show the selected model.
				updateSelectedModel();
				selectedModelLoaded = true;

				// Store current GameObject.
				if (res.Name != currentModelName)
				{
					go.SetActive(false);
					return;
				}
				currentGO = go;

				if (todo != null)
					todo();
			};

			modelResources.Add(modelName, res);
		}

		/// <summary>
		/// Sets currentModelName, hides every other loaded model, and shows the current one. It
		/// returns early while that model is not yet under goModels.
		/// </summary>
		void updateSelectedModel()
		{
			// determine the current model name
			Character character = GameWorld.Instance.CurrentCharacter;
			uint id = character.Surface;

			int divinityLevel;
			if (currentPet == null)
			{
				currentModelName = CharacterResource.GetCharacterModelName(id);
				divinityLevel = Formulas.CalcDivinityLevel(character.Divinity);
			}
			else
			{
				currentModelName = MonsterCore.Instance.GetMonsterModelByID(currentPet.ID);
				divinityLevel = Formulas.CalcDivinityLevel(currentPet.Divinity);
			}
			
			Transform transformModel = goModels.transform.Find(currentModelName);
			if (transformModel == null) return;
			
			foreach (String modelName in modelResources.Keys)
			{
				CharacterResource res = modelResources[modelName];
				if (res.Resource == null)
					continue;
				
				if (modelName.Equals(currentModelName))
				{
					// If the model is already visible, this is an in-place level change such as an
					// upgrade, so the newest node plays the promote sequence.
					if (transformModel.gameObject.activeSelf)
					{
						if (namesToNodes.ContainsKey(currentModelName))
						{
							displayDivinityEffects(currentModelName, divinityLevel, true);
						}
					}
					else
					{
						// If the model has just become visible, it is placed again and its nodes
						// are drawn without animation.
						res.Resource.SetActive(true);
						currentGO = transformModel.gameObject;
						DivinityEffectModel divinityEffectModel = DivinityEffectCore.Instance.GetDivinityEffectModelByModelName(currentModelName);
						setTransform(currentGO, divinityEffectModel);
						if (namesToNodes.ContainsKey(currentModelName))
						{
							displayDivinityEffects(currentModelName, divinityLevel, false);
						}
					}
				}
				else
				{
					res.Resource.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Maps an attribute field name to a display format. Attack chooses the physical or magic
		/// format from the fighting mode. An unknown name leaves desc empty, so that field adds no
		/// text.
		/// </summary>
		string generateAttributeDesc(string attributeName, int value)
		{
			string desc = string.Empty;
			float attriRatio = value;
			switch (attributeName)
			{
				case "Attack":
					Character character = GameWorld.Instance.CurrentCharacter;
					FightingMode fightingMode = (currentPet != null) ? currentPet.FightingMode : character.FightingMode;
					AttackType petAtkType = Formulas.CalcAttackTypeByFightingMode(fightingMode);
					if (petAtkType == AttackType.PhysicalAttack)
					{
						desc = "物攻 +{0}";
					}
					else if (petAtkType == AttackType.MagicAttack)
					{
						desc = "魔攻 +{0}";
					}
					break;
				case "Defense":
					desc = "物防 +{0}";
					break;
				case "Hp":
					desc = "生命 +{0}";
					break;
				case "Speed":
					desc = "先攻 +{0}";
					break;
				case "CriticalHit":
					desc = "暴击 +{0}";
					break;
				case "Dodge":
					desc = "闪避 +{0}";
					break;
				case "Block":
					desc = "格挡 +{0}";
					break;
				case "HitBack":
					desc = "反击 +{0}";
					break;
				case "MagicDef":
					desc = "魔防 +{0}";
					break;
				default: break;
			}
			return string.Format(desc, attriRatio);
		}
		
		/// <summary>
		/// Acts only on the last-frame event of a bright connector. It switches the connector to
		/// its normal clip, then fires the explosion and lights the node after it; for example,
		/// connector 2 lights node 3.
		/// </summary>
		void handleEffectConnectorAnimEnded(AnimationEventBase e)
		{
			if (!AnimationEventHelper.TriggerLastFrameEvent(e))
				return;

			// Play next animation after current animation is ended.
			string connectorAnimationStrong = "Effect_UI_003_02";
			GameObject go = e.gameObject;
			OlympusDebug.Assert(e.gameObject.animation != null && e.gameObject.animation[connectorAnimationStrong] != null);
			go.animation.Play(connectorAnimationStrong);

			// Play explosion on node which are right behind the notified connector.
			int index = Array.IndexOf(namesToConnectors[currentGO.name], go);
			namesToExplosionNodes[currentGO.name][index + 1].SetActive(true);
			namesToExplosionNodes[currentGO.name][index + 1].GetComponent<Animation>().Play();

			namesToNodes[currentGO.name][index + 1].SetActive(true);
		}

		/// <summary>
		/// Completes the pending upgrade operation every time. The panel is redrawn only while the
		/// character, not a pet, is selected.
		/// </summary>
		void handleOnDivinityChanged()
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradeDivinity);

			if (currentPet == null)
			{
				redraw();
				updateSelectedModel();
			}
		}

		private void handleOnPetDivinityChanged(string petUID)
		{
			OperationCore.Instance.CompleteOnlineOperation(OperationType.UpgradePetDivinity);

			// Only a change to the selected pet, matched by UID, redraws the panel.
			if (currentPet != null && currentPet.UID.Equals(petUID))
			{
				redraw();
				updateSelectedModel();
			}
		}

		#endregion
	}
}
