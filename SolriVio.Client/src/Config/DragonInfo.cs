/*
 * Per-dragon config row declared as a DragonInfo array. Each row carries a type number, a star
 * level factor, a gem value, map and display names, and boss attack and HP adjustment factors.
 * Every setter is private, so code outside the class can read these values but cannot change them.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass("DragonInfos", typeof(DragonInfo[]))]
	public class DragonInfo
	{
		public int Type
		{
			get { return type; }
			private set { type = value; }
		}

		public float StarLevelFactor
		{
			get { return starLevelFactor; }
			private set { starLevelFactor = value; }
		}

		public int Gem
		{
			get { return gem; }
			private set { gem = value; }
		}
		
		public string MapName
		{
			get { return mapName; }
			private set { mapName = value; }
		}
		
		public string Name
		{
			get { return name; }
			private set { name = value; }
		}
		
		public float BossAttackAdjustFactor
		{
			get { return bossAttackAdjustFactor; }
			private set { bossAttackAdjustFactor = value; }
		}

		public float BossHpAdjustFactor
		{
			get { return bossHpAdjustFactor; }
			private set { bossHpAdjustFactor = value; }
		}
		private int type;
		private float starLevelFactor;
		private int gem;
		private string mapName;
		private string name;
		private float bossAttackAdjustFactor;
		private float bossHpAdjustFactor;
	}
}
