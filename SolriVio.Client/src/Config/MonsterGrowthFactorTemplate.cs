/*
 * Config row of growth factors for a monster template at one level: an ID, a level, and integer
 * factors for HP, attack, defense, speed and magic defense. Rows are read as an array under the
 * MonsterGrowthFactorTemplates name. Unlike CharacterInitAttr and MonsterInitAttr, its setters are
 * public, so any code holding a row can overwrite its values.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass("MonsterGrowthFactorTemplates", typeof(MonsterGrowthFactorTemplate[]))]
	public class MonsterGrowthFactorTemplate
	{
		int id;
		int level;
		int hpFactor;
		int attackFactor;
		int defenseFactor;
		int speedFactor;
		int magicDefFactor;

		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public int Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		public int HPFactor
		{
			get
			{
				return hpFactor;
			}
			set
			{
				hpFactor = value;
			}
		}

		public int AttackFactor
		{
			get
			{
				return attackFactor;
			}
			set
			{
				attackFactor = value;
			}
		}

		public int DefenseFactor
		{
			get
			{
				return defenseFactor;
			}
			set
			{
				defenseFactor = value;
			}
		}

		public int SpeedFactor
		{
			get
			{
				return speedFactor;
			}
			set
			{
				speedFactor = value;
			}
		}

		public int MagicDefFactor
		{
			get
			{
				return magicDefFactor;
			}
			set
			{
				magicDefFactor = value;
			}
		}
	}
}
