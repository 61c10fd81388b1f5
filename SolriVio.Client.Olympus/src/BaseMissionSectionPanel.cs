/*
 * Draws one section of a stage map. stageListBySection gives the stage indices for each section,
 * where sections and positions inside a section are both 1-based. It decides which mission cells
 * are drawn, how they are linked by connector lines and which map-type effect each cell gets. The
 * list is not filled here and must be set before any redraw; the virtual getters return neutral
 * defaults for a subclass to override. Drawing copies the layout of the real section object onto
 * one shared template and then styles the template's cells. Cell clicks map back to a position and
 * raise OnOpenMissionInfoPanel with the stage index. Arrow clicks step the section and raise
 * OnCurrentMissionSectionChanged.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
	public class BaseMissionSectionPanel : MonoBehaviour
	{
		public int CurrentMissionSection;
		public int SelectedMissionStage = -1;
		public int JumpSelectedMissionStage = -1;

		public event Action<int> OnOpenMissionInfoPanel;
		public event Action<int> OnCurrentMissionSectionChanged;
		
		protected GameObject goArrowLeft;		
		protected GameObject goArrowRight;		
		
		private GameObject goGridSections;
        private GameObject goMissionEffectsRoot;

		protected UILabel labelCaption;

		private GameObject goSectionTemplate;
		private GameObject goMissionElementTemplate;
		
		/// <summary>
		/// The outer index is section - 1 and the inner index is position - 1; each value is a
		/// stage index passed to the getters. For example, section 2, position 3 reads
		/// stageListBySection[1][2].
		/// </summary>
		protected List<List<int>> stageListBySection;

		/// <summary>
		/// Two-way map between drawn cell objects and their 1-based positions, rebuilt on every
		/// redrawMissionSection. Clicks read cell2MissionIndex; selection and the guide lookups
		/// read missionIndex2Cell.
		/// </summary>
		protected Dictionary<GameObject, int> cell2MissionIndex;
		protected Dictionary<int, GameObject> missionIndex2Cell;
		
		/// <summary>
		/// Maps a map-type name to an effect prototype, built from the children of the effects root
		/// and cloned per cell by redrawCellMapType.
		/// </summary>
		protected Dictionary<string, GameObject> mapType2Effects;
		/// <summary>
		/// Caches effect clones by position and map type across redraws, so each position clones a
		/// given map type at most once.
		/// </summary>
		protected Dictionary<int, Dictionary<string, GameObject>> missionIndex2CellOpenOrSelectedEffect;
		
		#region Methods about Panel Event
		protected virtual void Awake() 
		{
			GameObjectRef goRef = GetComponent<GameObjectRef>();
			goGridSections = goRef["Grid_Sections"];
            goArrowLeft = goRef["Arrow_Left"];
            goArrowRight = goRef["Arrow_Right"];
            goMissionEffectsRoot = goRef["MissionEffectsRoot"];
            
			goSectionTemplate = goRef["SectionTemplate"];
			goMissionElementTemplate = goRef["MissionElementTemplate"];
			labelCaption = goRef["Label_Caption"].GetComponent<UILabel>();
			
			cell2MissionIndex = new Dictionary<GameObject, int>();
			missionIndex2Cell = new Dictionary<int, GameObject>();
			missionIndex2CellOpenOrSelectedEffect = new Dictionary<int, Dictionary<string, GameObject>>();
			
			// The template stays visible. Each section child with a suffix number is hidden and
			// serves only as a source of positions and element info.
			goSectionTemplate.SetActive(true);
			goMissionElementTemplate.SetActive(false);
			foreach (Transform child in goGridSections.transform) 
			{
				int id = Base.Utils.GetSuffixNumbers(child.name);
				if (id < 0)
					continue;
				child.gameObject.SetActive(false);
			}
			
			initMapTypeEffect();
		} 
		
		public virtual void Init()
		{
			redraw();
		}
		
		public void Refresh()
		{
			redraw();
		}
		
		public virtual void Close()
		{
			gameObject.SetActive(false);
		}
		#endregion
		
		public bool CanShowStartMissionGuide()
		{
			// True only when position 2 was registered as a cell by the last redraw.
			return missionIndex2Cell.ContainsKey(2);
		}
		
		public GameObject GetSecondMissionCell()
		{
			// Throws KeyNotFoundException if position 2 was not drawn, so check
			// CanShowStartMissionGuide first.
			return missionIndex2Cell[2];
		}
		
		public string GetMissionSectionBackgroundName(int section)
		{
			// Section children are named with two digits, so section 3 looks up Section03. A
			// missing child makes .gameObject throw.
			GameObject goSection = goGridSections.transform.FindChild(string.Format("Section{0:00}", section)).gameObject;
			MissionSectionBackground sectionBg = goSection.GetComponent<MissionSectionBackground>();
			return sectionBg.BackgroundName;
		}
		
		#region draw
		protected virtual bool isStageLocked(int stage)
		{
            // The base class locks nothing, so selectMissionStageImp refuses a stage only if a
            // subclass overrides this.
            return false;
		}
		
		protected virtual void redrawMissionSectionName()
		{
		}
		
		protected virtual void redrawMissionArrow()
		{
		}
		
		protected virtual void redrawMissionSection()
		{
			OlympusDebug.Assert(stageListBySection != null);
			// Both maps are rebuilt on every redraw; redrawCellMapType uses Add, so clearing first
			// avoids duplicate-key exceptions. They are cleared before the range guard, so the
			// subclasses' cell loops see no cells of a section outside the range.
			cell2MissionIndex.Clear();
			missionIndex2Cell.Clear();
			
			// Guards the 1-based range; sections outside 1..Count return here before the list
			// lookup below.
			if (CurrentMissionSection < 1 || CurrentMissionSection > stageListBySection.Count)
				return;
			
			redrawMissionElementInfo();
			
			//Redraw Section
			GameObjectRef goRef = goSectionTemplate.GetComponent<GameObjectRef>();
			GameObject goMissions = goRef["Missions"];
			
			// Iterates the template's mission cells and skips names without a suffix number. The
			// loop stops at the first position beyond the section's stage count; with 5 stages,
			// Mission6 ends it.
			foreach (Transform missionCell in goMissions.transform) 
			{
				int missionIndex = Base.Utils.GetSuffixNumbers(missionCell.name);
				if (missionIndex < 0)
					continue;
				
				if (missionIndex > stageListBySection[CurrentMissionSection - 1].Count)
					break;
				
				MissionElementDisplayer eleDis = missionCell.GetComponent<MissionElementDisplayer>();
				GameObject goMissionElement = eleDis.GetGoMissionElement();
				GameObjectRef goEleRef = goMissionElement.GetComponent<GameObjectRef>();
				
				GameObject goConnector = goEleRef["Connector"];
				GameObject goCell = goEleRef["MissionCell"];
				redrawCellConnector(goConnector, CurrentMissionSection, missionIndex);
				redrawCellMapType(goCell, CurrentMissionSection, missionIndex);
			}
		}
		
		protected virtual int getMissionSection(int stage)
		{
			return -1;
		}
		
		protected virtual int getBossMonsterID(int stage)
		{
			return -1;
		}
		
		protected virtual string getMissionName(int stage)
		{
			return string.Empty;
		}
		
		protected virtual string getMissionMapType(int stage)
		{
			return string.Empty;
		}
		
		protected virtual int getMissionMaxStage()
		{
			// With this default max stage of -1, redrawCellMissionInfo treats every stage index
			// above -1 as locked.
			return -1;
		}

		protected virtual int getMissionCurrentStage()
		{
			return -1;
		}
		
		protected void selectMissionStageImp(int missionIndex)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			
			// Translates the clicked position into a stage index of the current section.
			int stageIndex = stageListBySection[CurrentMissionSection - 1][missionIndex - 1];
			if (isStageLocked(stageIndex))
                return;
			
			// The info panel is requested even for the stage that is already selected; a repeat
			// click skips only the select effect and the redraw.
			if (OnOpenMissionInfoPanel != null)
				OnOpenMissionInfoPanel(stageIndex);
			
			if (stageIndex == SelectedMissionStage)
				return;
			
			SelectedMissionStage = stageIndex;

			GameObject goCell = missionIndex2Cell[missionIndex];
			// The newly selected cell starts its select animation here, and the section is then
			// redrawn with the new SelectedMissionStage.
			playSelectEffect(goCell, true);
			
			redraw();
		}
		
		protected void playSelectEffect(GameObject cell, bool selected, bool animate = true)
		{
			GameObjectRef go = cell.GetComponent<GameObjectRef>();
			GameObject goMissionEffect = go["EffectOpenedOrSelected"];
			if (!goMissionEffect.activeSelf)
				return;
			
			if (selected && !goMissionEffect.animation.IsPlaying("Effect_UI_010_06_01"))
			{
				goMissionEffect.animation.Play("Effect_UI_010_06_01");
				if (goMissionEffect.GetComponent<AnimationListener>() == null)
					goMissionEffect.AddComponent<AnimationListener>();
				if (!animate)
				{
					AnimationState state = goMissionEffect.animation["Effect_UI_010_06_01"];
					
					AnimationClip clip = goMissionEffect.animation.GetClip("Effect_UI_010_06_01");
					state.time = clip.length;
				}
			}
			if (!selected && !goMissionEffect.animation.IsPlaying("Effect_UI_010_06_02"))
			{
				goMissionEffect.animation.Play("Effect_UI_010_06_02");
				if (goMissionEffect.GetComponent<AnimationListener>() == null)
					goMissionEffect.AddComponent<AnimationListener>();
				if (!animate)
				{
					AnimationState state = goMissionEffect.animation["Effect_UI_010_06_02"];
					
					AnimationClip clip = goMissionEffect.animation.GetClip("Effect_UI_010_06_02");
					state.time = clip.length;
				}
			}	
		}
		#endregion
		
		protected void redraw()
		{
			redrawMissionSection();
			redrawMissionSectionName();
			redrawMissionArrow();
		}
		
		#region redraw cell
		protected void redrawCell(GameObject goCell, int missionIndex)
		{
			// Draws the open or closed state first, then effects and labels; nothing in this class
			// calls this method.
			redrawCellMissionElementInfo(goCell, missionIndex);
			redrawCellMissionInfo(goCell, missionIndex);
		}
		
		private void redrawCellMissionElementInfo(GameObject goCell, int missionIndex)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			
			GameObjectRef go = goCell.GetComponent<GameObjectRef>();
			GameObject goConnector = go["Connector"];
			GameObject goMission = go["Mission"];
			
			int stageIndex = stageListBySection[CurrentMissionSection - 1][missionIndex - 1];
			int maxStage = getMissionMaxStage();
			
			// A connector leads to the next stage, so it needs a strictly smaller index than the
			// max stage. With maxStage 4, stage 3 shows both, stage 4 shows the mission but not
			// the connector, and stage 5 shows neither.
			bool connectorOpen = stageIndex < maxStage;
			bool missionOpen = stageIndex <= maxStage;
			
			goConnector.SetActive(connectorOpen);
			goMission.SetActive(missionOpen);
		}
		
		protected virtual void redrawCellMissionInfo(GameObject goCell, int missionIndex)
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			
			GameObjectRef go = goCell.GetComponent<GameObjectRef>();
			GameObject goMissionEffect = go["EffectOpenedOrSelected"];
			GameObject goMissionCurrentEffect = go["EffectCurrent"];
			GameObject goMissionLockedEffect = go["EffectLocked"];
			GameObject goEffectMissionCombat = go["Effect_Mission_Combat"];
			GameObject goEffectMissionSelect = go["Effect_Mission_Select"];
			
			int stageIndex = stageListBySection[CurrentMissionSection - 1][missionIndex - 1];
			int maxStage = getMissionMaxStage();
			int currentStage = getMissionCurrentStage();
			
			// Example with maxStage 4 and selected stage 2: stage 5 is locked and shows the locked
			// effect, and stage 4 gets the combat effect. A selected stage never shows the locked
			// effect, even when it is locked.
			bool locked = stageIndex > maxStage;
			bool selected = stageIndex == SelectedMissionStage;
			bool showLocked = !selected && locked;
			bool showCurrent = stageIndex == currentStage;
			bool showMax = stageIndex == maxStage;
			bool showJumpSelected = (stageIndex == JumpSelectedMissionStage);
			
			goMissionEffect.SetActive(!locked);
			goMissionLockedEffect.SetActive(showLocked);
			goMissionCurrentEffect.SetActive(showCurrent);
			goEffectMissionCombat.SetActive(showMax);
			goEffectMissionSelect.SetActive(showJumpSelected);
			
			// Locked cells stop here, so their sprites, name label and select animation are left
			// as they were.
			if (locked)
				return;

			GameObjectRef goMissionEffectGameObjectRef = goMissionEffect.GetComponent<GameObjectRef>();
			GameObject goEffecrPos = goMissionEffectGameObjectRef["Effect_Pos"];
			
			UISprite spriteBoss = goMissionEffectGameObjectRef["Sprite_BOSS"].GetComponent<UISprite>();
			UISprite spriteBossBg = goMissionEffectGameObjectRef["Sprite_BOSS_Background"].GetComponent<UISprite>();
			UILabel labelMissionName = goMissionEffectGameObjectRef["Label_Name"].GetComponent<UILabel>();
			
			foreach (Transform effect in goEffecrPos.transform)
				effect.gameObject.SetActive(effect.name == getMissionMapType(stageIndex));
			
			string spriteName = Utils.GetMonsterPortraitName(getBossMonsterID(stageIndex));
			spriteBoss.spriteName = spriteName;
			spriteBossBg.spriteName = spriteName;
			labelMissionName.text = getMissionName(stageIndex);
			
			playSelectEffect(goCell, selected, false);
		}
		
		private void redrawMissionElementInfo()
		{
			// Copies each mission child's local position and element info from the real section
			// onto the template at the same child index, so the template takes the layout of
			// CurrentMissionSection. The section needs at least as many mission children as the
			// template, because GetChild throws otherwise.
			GameObject goSection = goGridSections.transform.Find(string.Format("Section{0:00}", CurrentMissionSection)).gameObject;
			OlympusDebug.Assert(goSection != null);
			
			GameObjectRef goRef = goSection.GetComponent<GameObjectRef>();
			GameObject goMissions = goRef["Missions"];
			
			GameObjectRef goSectionTemplateRef = goSectionTemplate.GetComponent<GameObjectRef>();
			GameObject goTemplateMissions = goSectionTemplateRef["Missions"];
			for (int i = 0; i < goTemplateMissions.transform.childCount; i++)
			{
				Transform mission = goMissions.transform.GetChild(i);
				Transform templateMission = goTemplateMissions.transform.GetChild(i);
				templateMission.localPosition = mission.localPosition;
				
				MissionElementDisplayer missionCellMED = mission.GetComponent<MissionElementDisplayer>();
				MissionElementInfo eleInfo = missionCellMED.GetMissionElementInfo();
				
				MissionElementDisplayer templateMissionCellMED = templateMission.GetComponent<MissionElementDisplayer>();
				templateMissionCellMED.SetMissionElementInfo(eleInfo);
			}
		}
		
		private void redrawCellMapType(GameObject cell, int sectionIndex, int missionIndex)
		{
			// Renames the cell by section and position; section 2, position 3 gives
			// MissionCell(2-3).
			cell.name = string.Format("MissionCell({0}-{1})", sectionIndex, missionIndex);
			
			int stageIndex = stageListBySection[sectionIndex - 1][missionIndex - 1];
			cell2MissionIndex.Add(cell, missionIndex);
			missionIndex2Cell.Add(missionIndex, cell);
			
			string mapType = getMissionMapType(stageIndex);
			OlympusDebug.Assert(mapType2Effects.ContainsKey(mapType));
			GameObject goEffectOpenedOrSelectedClone = null;
			
			// A clone is reused when this position already has one for the map type. Otherwise a
			// new clone is made from the prototype, parented under Effect_Pos and added to the
			// cache.
			if (missionIndex2CellOpenOrSelectedEffect.ContainsKey(missionIndex))
			{
				Dictionary<string, GameObject> dic = missionIndex2CellOpenOrSelectedEffect[missionIndex];
				if (dic.ContainsKey(mapType))
					goEffectOpenedOrSelectedClone = dic[mapType];
			}
			
			else
			{
				Dictionary<string, GameObject> dic = new Dictionary<string, GameObject>();
				missionIndex2CellOpenOrSelectedEffect.Add(missionIndex, dic);
			}
			
			if (goEffectOpenedOrSelectedClone == null)
			{
				GameObjectRef goMissionElementRef = cell.GetComponent<GameObjectRef>();
				GameObject missionEffect = goMissionElementRef["EffectOpenedOrSelected"];
				
				GameObjectRef goMissionEffectRef = missionEffect.GetComponent<GameObjectRef>();
				GameObject goPos = goMissionEffectRef["Effect_Pos"];
				
				goEffectOpenedOrSelectedClone = Instantiate(mapType2Effects[mapType]) as GameObject;
				goEffectOpenedOrSelectedClone.name = mapType2Effects[mapType].name;
				goEffectOpenedOrSelectedClone.SetActive(true);
				CommonUtils.SetParent(goEffectOpenedOrSelectedClone, goPos.transform);
				
				Dictionary<string, GameObject> dic = missionIndex2CellOpenOrSelectedEffect[missionIndex];
				dic.Add(mapType, goEffectOpenedOrSelectedClone);
			}
		}
		
		private void redrawCellConnector(GameObject goConnector, int sectionIndex, int missionIndex)
		{
			GameObjectRef goSectionTemplateRef = goSectionTemplate.GetComponent<GameObjectRef>();
			GameObject goTemplateMissions = goSectionTemplateRef["Missions"];
			
			// The last position has no following stage, so its connector is hidden. With 5 stages,
			// positions 1 to 4 link to the next position and position 5 links to nothing.
			if (missionIndex >= stageListBySection[sectionIndex - 1].Count)
			{
				goConnector.SetActive(false);
				return;
			}
			
			goConnector.SetActive(true);
			Transform originMission = goTemplateMissions.transform.Find(string.Format("Mission{0}", missionIndex));
			Transform targetMission = goTemplateMissions.transform.Find(string.Format("Mission{0}", missionIndex + 1));
	
			Transform line = goConnector.transform.GetChild(0);
			line.position = originMission.position;
			Vector3 dir = targetMission.position - originMission.position;
            // The line starts at the origin cell and faces the next cell. The extra 90 degrees
            // about its own Y axis lays the line's X axis along that direction.
            line.rotation = Quaternion.LookRotation(dir, Vector3.up);
            line.Rotate(new Vector3(0, 90, 0), Space.Self);
            
			float distance = Vector3.Distance(originMission.position, targetMission.position);
            float baseScale = 320.0f;
			float scaleX = baseScale;
			float scaleY = 0.37f;
			// Length runs along X as distance × 0.37 × 320, so a distance of 1 gives an X scale of
			// 118.4. Y and Z stay fixed at 100.
			line.localScale = new Vector3(distance * scaleY * scaleX, 100, 100);
		}
		
		private void initMapTypeEffect()
		{
			// The prototype root is hidden so that the prototypes never show. Two children with
			// the same name would make Add throw.
			goMissionEffectsRoot.SetActive(false);
			
			mapType2Effects = new Dictionary<string, GameObject>();
			foreach (Transform child in goMissionEffectsRoot.transform)
				mapType2Effects.Add(child.name, child.gameObject);
		}
		#endregion

		#region Handlers
		private void onClickMissionStage(GameObject button) 
		{
			// Throws if the button was not registered as a cell by the last redraw.
			int missionIndex = cell2MissionIndex[button];
			selectMissionStageImp(missionIndex);
		}
		#endregion
		
		
		#region arrow events
		private void onClickPreSection()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			// Changes the section with no bounds check and no redraw here; listeners receive the
			// new value. A later redrawMissionSection clears the cell maps and returns early for a
			// section outside 1..Count.
			CurrentMissionSection--;
			if (OnCurrentMissionSectionChanged != null)
				OnCurrentMissionSectionChanged(CurrentMissionSection);
		}
		
		private void onClickNextSection()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
				return;
			// Same as the previous-section step, in the other direction; nothing here caps the
			// value at stageListBySection.Count.
			CurrentMissionSection++;
			if (OnCurrentMissionSectionChanged != null)
				OnCurrentMissionSectionChanged(CurrentMissionSection);
		}
		#endregion
	}
}
