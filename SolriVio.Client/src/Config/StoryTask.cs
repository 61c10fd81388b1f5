/*
 * Config row for a story task and the small ItemBonusInfo record it uses for item rewards.
 * StoryTaskCore indexes rows by ID and reads DialogTriggerCondition and RelativeMainLineTask to
 * decide when the task fires.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	/// <summary>
	/// 角色支线任务配置
	/// </summary>
	[ConfigClass("StoryTasks", typeof(StoryTask[]))]
	public class StoryTask
	{
		int id;
		int relativeMainLineTask;
		/// <summary>
		/// StoryTaskCore matches this against "EnterCityTown", "CompleteTask", an empty string, or
		/// "MeetBoss:" followed by a stage number.
		/// </summary>
		string dialogTriggerCondition;
		List<Dictionary<string, string>> dialogs;
		Dictionary<string, int> bonus;
		List<ItemBonusInfo> itemBonus;

		public int ID 
		{
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public int RelativeMainLineTask 
		{
			get {
				return relativeMainLineTask;
			}
			set {
				relativeMainLineTask = value;
			}
		}

		public string DialogTriggerCondition 
		{
			get {
				return dialogTriggerCondition;
			}
			set {
				dialogTriggerCondition = value;
			}
		}

		public List<Dictionary<string, string>> Dialogs 
		{
			get {
				return dialogs;
			}
			set {
				dialogs = value;
			}
		}

		public Dictionary<string, int> Bonus 
		{
			get {
				return bonus;
			}
			set {
				bonus = value;
			}
		}

		public List<ItemBonusInfo> ItemBonus 
		{
			get {
				return itemBonus;
			}
			set {
				itemBonus = value;
			}
		}
	}

	/// <summary>
	/// Item reward entry: an item number and its amount, held in public fields.
	/// </summary>
	public class ItemBonusInfo
	{
		public int Id; 
		public int Amount;
	}
}
