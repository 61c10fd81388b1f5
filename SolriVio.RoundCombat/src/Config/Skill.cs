/*
 * Configuration record for one skill: identity, type and targeting settings, rage cost and gains,
 * quality requirement, range and display text. Every property wraps a plain field with a public
 * getter and setter and no checks, so values are stored exactly as given.
 */
using System;
using SolriVio.Base;

namespace SolriVio.RoundCombat.Config
{
	/// <summary>
	/// The attribute pairs the config name "Skills" with the array type Skill[].
	/// </summary>
	[ConfigClass("Skills", typeof(Skill[]))]
	public class Skill
	{
		private int    id; 
		public int ID
		{ 
			get { return id;  }
 			set { id = value; }
		}
		private string    name;
		public string Name
		{ 
			get { return name;  }
 			set { name = value; }
		}
		private string    className;
		public string ClassName
		{ 
			get { return className;  }
 			set { className = value; }
		}
		/// <summary>
		/// Type, ApplyType and Strategy hold SkillType, SkillApplyType and SkillStrategy values.
		/// </summary>
		private SkillType    type;
		public SkillType Type
		{ 
			get { return type;  }
 			set { type = value; }
		}
		private int    roleRequire;
		public int RoleRequire
		{ 
			get { return roleRequire;  }
 			set { roleRequire = value; }
		}
		private string    comboAnimation;     
		public string ComboAnimation
		{ 
			get { return comboAnimation;  }
 			set { comboAnimation = value; }
		}
		private SkillApplyType    applyType;
		public SkillApplyType ApplyType
		{ 
			get { return applyType;  }
 			set { applyType = value; }
		}
		private SkillStrategy    strategy;
		public SkillStrategy Strategy
		{ 
			get { return strategy;  }
 			set { strategy = value; }
		}
		private int    requiredQualityLevel;
		public int RequiredQualityLevel
		{ 
			get { return requiredQualityLevel;  }
 			set { requiredQualityLevel = value; }
		}
		private int    range;
		public int Range
		{ 
			get { return range;  }
 			set { range = value; }
		}
		private int    costRage;
		public int CostRage   
		{ 
			get { return costRage;  }
 			set { costRage = value; }
		}
		private int    addRage;
		public int AddRage
		{ 
			get { return addRage;  }
 			set { addRage = value; }
		}
		private int    addTargetRage;
		public int AddTargetRage
		{ 
			get { return addTargetRage;  }
 			set { addTargetRage = value; }
		}

		private string    icon;
		public string Icon
		{ 
			get { return icon;  }
 			set { icon = value; }
		}
		private string    description;
		public string Description
		{ 
			get { return description;  }
 			set { description = value; }
		}
		private string    valueDescription;
		public string ValueDescription
		{ 
			get { return valueDescription;  }
 			set { valueDescription = value; }
		}
		/// <summary>
		/// The empty public constructor lets instances be created without arguments and filled
		/// through the setters; every field starts at its default.
		/// </summary>
		public Skill()
		{ 
		}
	}
}
