/*
 * Four config row types for pet and equipment numbers, each read as an array under its own
 * ConfigClass name. PetStarLevel and EquipmentStarLevel map an integer key to a float factor and
 * have public setters. EquipmentGrowthFactor and EquipmentInitAttr carry role, template and type
 * columns plus integer stats, and are read-only outside the class. PetCore loads the PetStarLevel
 * rows into a lookup by star level.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	/// <summary>
	/// Maps one pet star level to its float factor; PetCore.Init adds each row to a dictionary, so
	/// two rows with the same StarLevel make that Add throw.
	/// </summary>
	[ConfigClass("PetStarLevels", typeof(PetStarLevel[]))]
	public class PetStarLevel 
	{
		int starLevel;
		float starLevelFactor;

		public int StarLevel
		{
			get
			{
				return starLevel;
			}
			set
			{
				starLevel = value;
			}
		}

		public float StarLevelFactor
		{
			get
			{
				return starLevelFactor;
			}
			set
			{
				starLevelFactor = value;
			}
		}
	}

	/// <summary>
	/// Pairs a quality level with a float factor; although the field is named starLevelFactor, the
	/// key here is QualityLv, not a star level.
	/// </summary>
	[ConfigClass("EquipmentStarLevels", typeof(EquipmentStarLevel[]))]
	public class EquipmentStarLevel
	{
		int qualityLv;
		float starLevelFactor;

		public int QualityLv
		{
			get
			{
				return qualityLv;
			}
			set
			{
				qualityLv = value;
			}
		}

		public float StarLevelFactor
		{
			get
			{
				return starLevelFactor;
			}
			set
			{
				starLevelFactor = value;
			}
		}
	}

	/// <summary>
	/// Integer growth factors per stat for one combination of role, template ID, equipment type and
	/// level.
	/// </summary>
	[ConfigClass("EquipmentGrowthFactors", typeof(EquipmentGrowthFactor[]))]
	public class EquipmentGrowthFactor
	{
		int role;
		int templateID;
		int type;
		int level;
		int hpFactor;
		int attackFactor;
		int defenseFactor;
		int speedFactor;
		int magicDefFactor;

		public int Role
		{
			get
			{
				return role;
			}
			private set
			{
				role = value;
			}
		}

		public int TemplateID
		{
			get
			{
				return templateID;
			}
			private set
			{
				templateID = value;
			}
		}

		public int Type
		{
			get
			{
				return type;
			}
			private set
			{
				type = value;
			}
		}

		public int Level
		{
			get
			{
				return level;
			}
			private set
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
			private set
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
			private set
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
			private set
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
			private set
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
			private set
			{
				magicDefFactor = value;
			}
		}
	}

	/// <summary>
	/// Base stats of an equipment piece for one role, template ID and type; unlike
	/// EquipmentGrowthFactor it has no Level column.
	/// </summary>
	[ConfigClass("EquipmentInitAttrs", typeof(EquipmentInitAttr[]))]
	public class EquipmentInitAttr
	{
		int role;
		int templateID;
		int type;
		int hp;
		int attack;
		int defense;
		int speed;
		int magicDef;

		public int Role
		{
			get
			{
				return role;
			}
			private set
			{
				role = value;
			}
		}

		public int TemplateID 
		{
			get {
				return templateID;
			}
			private set {
				templateID = value;
			}
		}

		public int Type
		{
			get
			{
				return type;
			}
			private set
			{
				type = value;
			}
		}

		public int HP
		{
			get
			{
				return hp;
			}
			private set
			{
				hp = value;
			}
		}

		public int Attack
		{
			get
			{
				return attack;
			}
			private set
			{
				attack = value;
			}
		}

		public int Defense
		{
			get
			{
				return defense;
			}
			private set
			{
				defense = value;
			}
		}

		public int Speed
		{
			get
			{
				return speed;
			}
			private set
			{
				speed = value;
			}
		}

		public int MagicDef
		{
			get
			{
				return magicDef;
			}
			private set
			{
				magicDef = value;
			}
		}
	}
}
