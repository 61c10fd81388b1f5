/*
 * Supplies the generic mission section list with this game's data: stage lists per section, names,
 * map types and bosses from MissionCore and MonsterCore, and progress from the current character.
 * The base class calls these overrides while drawing. stageListBySection is filled once in Awake
 * and indexed by one-based section and mission index, each reduced by one. Locking depends only on
 * the character's highest challengeable mission.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class MissionSectionPanel : BaseMissionSectionPanel
	{
		protected override void Awake()
		{	
			base.Awake();
			stageListBySection = MissionCore.Instance.GetStageListOfAllSections();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void Close()
		{
			base.Close();
		}
		
		protected override bool isStageLocked(int stage)
		{
			Character cht = GameWorld.Instance.CurrentCharacter;
			// A stage is locked once it passes the character's highest challengeable mission. With
			// that value at 12, stage 12 is open and stage 13 is locked.
			return stage > cht.MaxChallengeMission;
		}

		protected override int getMissionSection(int stage)
		{
			return MissionCore.Instance.GetMissionSection(stage);
		}

		protected override int getBossMonsterID(int stage)
		{
			int bossGroup = MissionCore.Instance.GetBossGroup(stage);
			// Bosses are found in two steps: the stage yields a boss group, and MonsterCore maps
			// that group to a monster id.
			int bossMonsterID = MonsterCore.Instance.GetBossMonsterIDForGroup(bossGroup);
			return bossMonsterID;
		}
		
		protected override string getMissionName(int stage)
		{
			return MissionCore.Instance.GetMissionNameByStage(stage);
		}
		
		protected override string getMissionMapType(int stage)
		{
			return Utils.GetMapType(MissionCore.Instance.GetMissionMapName(stage));
		}
		
		protected override int getMissionMaxStage()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
			{
				// Returns -1 when there is no character, matching getMissionCurrentStage.
				return -1;
			}
			
			return character.MaxChallengeMission;
		}
		
		protected override int getMissionCurrentStage()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
			{
				return -1;
			}
			
			return character.CurrentMission;
		}

		protected override void redrawMissionSection()
		{
			base.redrawMissionSection();	
			Character character = GameWorld.Instance.CurrentCharacter;

			if (character == null)
			{
				return;
			}
			
			// Only cells whose stage belongs to the section being shown are redrawn here. For
			// example, section 2 with mission index 3 reads stageListBySection[1][2], and that
			// stage is skipped if MissionCore places it in another section.
			foreach (KeyValuePair<GameObject, int> pair in cell2MissionIndex)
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
		
		protected override void redrawMissionSectionName()
		{
			string sectionName = MissionCore.Instance.GetCaptionNameBySection(CurrentMissionSection);
			// The caption shows the section name followed by its character level range, for
			// example "Name 【Lv.10-20】", with colours in NGUI bracket markup.
			labelCaption.text = string.Format("[fff5af]{0}[-] [6699ff]【Lv.{1}-{2}】[-]", 
			                                  sectionName, 
												MissionCore.Instance.GetMinCharacterLevelForSection(CurrentMissionSection),
			                                  	MissionCore.Instance.GetMaxCharacterLevelForSection(CurrentMissionSection));
		}
		
		protected override void redrawCellMissionInfo(GameObject goCell, int missionIndex)
		{
			base.redrawCellMissionInfo(goCell, missionIndex);	
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
			{
				return;
			}
			GameObjectRef refCell = goCell.GetComponent<GameObjectRef>();
			
			GameObject goEffectOpenedSelected = refCell["EffectOpenedOrSelected"];
			
			int stage = stageListBySection[CurrentMissionSection - 1][missionIndex - 1];
			int maxStage = getMissionMaxStage();
			// Locked cells skip this block, so their map effect and stars are left as the base
			// class drew them.
			bool bStageLocked = stage > maxStage;
			if (!bStageLocked)
			{
				GameObjectRef refEffectOpenedSelected = goEffectOpenedSelected.GetComponent<GameObjectRef>();

				GameObject goEffectPos = refEffectOpenedSelected["Effect_Pos"];
				foreach (Transform child in goEffectPos.transform)
				{
					// Only the effect child named after the stage's map type stays active.
					child.gameObject.SetActive(child.name == getMissionMapType(stage));
				}
				
				GameObject go1 = refEffectOpenedSelected["Sprite_Star1"];
				GameObject go2 = refEffectOpenedSelected["Sprite_Star2"];
				GameObject go3 = refEffectOpenedSelected["Sprite_Star3"];
				List<GameObject> goStars = new List<GameObject> {go1, go2, go3};
				// Star n is lit when goal n-1 of that stage is completed, so a stage with goals 0
				// and 2 done shows the first and third stars.
				for (int index = 0; index < goStars.Count; index++)
				{
					goStars[index].SetActive(character.IsMissionGoalCompleted(stage, index));
				}
			}
		}
		
		/// <summary>
		/// Redraws the mission arrow according to the current character mission information
		/// </summary>
		protected override void redrawMissionArrow()
		{
			Character character = GameWorld.Instance.CurrentCharacter;
			if (character == null)
			{
				return;
			}
			
			// The left arrow shows from section 2 upward; the right arrow shows until the highest
			// section the character may challenge.
			goArrowLeft.SetActive(CurrentMissionSection > 1);
			goArrowRight.SetActive(CurrentMissionSection < character.MaxChallengeSection);
		}
	}
}
