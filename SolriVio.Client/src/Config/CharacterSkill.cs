/*
 * Config row listing the skill numbers a role uses: one basic skill, arrays of normal, unique and
 * passive skills, and single hit-back and rush skills. Rows are read as a CharacterSkill array
 * under the CharacterSkills config name. Setters are private, but the getters return the stored
 * arrays themselves, so a caller that edits an element changes the row.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass("CharacterSkills", typeof(CharacterSkill[]))]
	public class CharacterSkill
	{
		int role;
		int basicSkill;
		int[] normalSkills;
		int[] uniqueSkills;
		int[] passiveSkills;
		int hitBackSkill;
		int rushSkill;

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

		public int BasicSkill
		{
			get
			{
				return basicSkill;
			}
			private set
			{
				basicSkill = value;
			}
		}

		public int[] NormalSkills
		{
			get
			{
				return normalSkills;
			}
			private set
			{
				normalSkills = value;
			}
		}

		public int[] UniqueSkills
		{
			get
			{
				return uniqueSkills;
			}
			private set
			{
				uniqueSkills = value;
			}
		}

		public int[] PassiveSkills
		{
			get
			{
				return passiveSkills;
			}
			private set
			{
				passiveSkills = value;
			}
		}

		public int HitBackSkill
		{
			get
			{
				return hitBackSkill;
			}
			private set
			{
				hitBackSkill = value;
			}
		}

		public int RushSkill
		{
			get
			{
				return rushSkill;
			}
			private set
			{
				rushSkill = value;
			}
		}
	}
}
