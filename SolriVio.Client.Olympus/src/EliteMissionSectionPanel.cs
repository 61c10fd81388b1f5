/*
 * Elite version of the stage selection panel: it feeds stage lists, names, maps and the lock rule
 * from EliteMissionCore into the base panel's hooks, and adds star and map-effect drawing per
 * cell. A stage counts as unlocked up to the bound that GetUnlockedEliteMission derives from the
 * character's regular and elite progress.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class EliteMissionSectionPanel : BaseMissionSectionPanel
	{
		public EliteMissionSectionPanel()
		{
		}
		protected override void Awake ()
		{
			base.Awake ();

			stageListBySection = EliteMissionCore.Instance.GetStageListOfAllSections ();
		}

		public override void Init()
		{
			base.Init();
		}
		
		public override void Close()
		{
			base.Close();
		}

		protected override bool isStageLocked (int stage)
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			int maxUnlockedEliteMission = EliteMissionCore.Instance.GetUnlockedEliteMission(currentChar.MaxMission, currentChar.MaxEliteMission);
			return stage > maxUnlockedEliteMission;
		}
		
		protected override int getMissionSection (int stage)
		{
			return EliteMissionCore.Instance.GetEliteMissionSection (stage);
		}

		protected override int getBossMonsterID (int stage)
		{
			return EliteMissionCore.Instance.GetBossMonsterID (stage);
		}
		
		protected override string getMissionName (int stage)
		{
			return EliteMissionCore.Instance.GetEliteMissionName (stage);
		}
		
		protected override string getMissionMapType (int stage)
		{
			return Utils.GetMapType(EliteMissionCore.Instance.GetEliteMissionMapName (stage));
		}

		/// <summary>
		/// With no character, -1 makes every stage of zero or above count as locked in
		/// redrawCellMissionInfo.
		/// </summary>
		protected override int getMissionMaxStage()
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			if (currentChar == null)
			{
				return -1;
			}

			return EliteMissionCore.Instance.GetUnlockedEliteMission(currentChar.MaxMission, currentChar.MaxEliteMission);
		}

		/// <summary>
		/// Returns -1 whatever the character's progress.
		/// </summary>
		protected override int getMissionCurrentStage()
		{
			return -1;
		}

		/// <summary>
		/// stageListBySection is indexed by section minus one, and cells carry one-based mission
		/// indexes, so cell 2 in section 3 reads stageListBySection[2][1]. Cells whose stage
		/// belongs to another section are skipped.
		/// </summary>
		protected override void redrawMissionSection() 
		{
			base.redrawMissionSection ();
			
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			if (currentChar == null)
			{
				return;
			}

			foreach(KeyValuePair<GameObject, int> pair in cell2MissionIndex)
			{
				GameObject goCell = pair.Key;
				int missionIndex = pair.Value;

				int stage = stageListBySection[CurrentMissionSection - 1][missionIndex - 1];
				int section = getMissionSection(stage);
				if (section != CurrentMissionSection)
				{
					continue;
				}
				
				redrawCell(goCell, missionIndex);
			}
		}

		protected override void redrawCellMissionInfo (GameObject goCell, int missionIndex)
		{
			base.redrawCellMissionInfo (goCell, missionIndex);
			
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			if (currentChar == null)
			{
				return;
			}
			
			GameObjectRef rootGameObjectRef = goCell.GetComponent<GameObjectRef>();
			
			GameObject goEffectOpenedOrSelected = rootGameObjectRef["EffectOpenedOrSelected"];

			int stage = stageListBySection[CurrentMissionSection - 1][missionIndex - 1];
			int maxUnlockedStage = getMissionMaxStage();
			bool locked = stage > maxUnlockedStage;
			if (!locked)
			{
				GameObjectRef gameObjectRef = goEffectOpenedOrSelected.GetComponent<GameObjectRef>();
				
				GameObject goLivetyingShow = gameObjectRef["Effect_Pos"];
				GameObject goStar1 = gameObjectRef["Sprite_Star1"];
				GameObject goStar2 = gameObjectRef["Sprite_Star2"];
				GameObject goStar3 = gameObjectRef["Sprite_Star3"];

				// Only the child named after the stage's map type stays active, so the cell shows
				// a single map effect.
				foreach(Transform trans in goLivetyingShow.transform)
				{
					trans.gameObject.SetActive(trans.name == getMissionMapType(stage));
				}

				List<GameObject> goStars = new List<GameObject> {
					goStar1,
					goStar2,
					goStar3,
				};
				// Each star follows its own goal index from 0 to 2, so a stage with only goal 2
				// done lights only the third star.
				for(int index = 0; index < goStars.Count; index++)
				{
					goStars[index].SetActive(currentChar.IsEliteMissionGoalCompleted(stage, index));
				}
			}
		}

		protected override void redrawMissionSectionName ()
		{
			string sectionName = MissionCore.Instance.GetCaptionNameBySection(CurrentMissionSection);
			// The section name is wrapped in an NGUI color tag, closed by [-], before the elite
			// suffix.
			labelCaption.text = string.Format("[fff5af]{0}[-] 【精英】", sectionName);
		}
		
		protected override void redrawMissionArrow ()
		{
			Character currentChar = GameWorld.Instance.CurrentCharacter;
			if (currentChar == null)
			{
				return;
			}
			
			// Sections are one-based, so the left arrow hides on section 1.
			goArrowLeft.SetActive(CurrentMissionSection > 1);

			// The right arrow stops at the section of MaxEliteMission, which is never below the
			// section of the unlocked bound used for stages (that bound is capped by it).
			int maxMissionSection = getMissionSection(currentChar.MaxEliteMission);
			goArrowRight.SetActive(CurrentMissionSection < maxMissionSection);
		}
	}
}
