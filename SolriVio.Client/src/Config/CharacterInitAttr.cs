/*
 * Config row of starting stats for one role, tagged by its Role number: HP, attack, defense, speed
 * and magic defense. Rows are read as a CharacterInitAttr array under the CharacterInitAttrs
 * config name, and the private setters leave other code only able to read the values.
 */
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client.Config
{
	/// <summary>
	/// 角色初始属性
	/// </summary>
	[ConfigClass("CharacterInitAttrs", typeof(CharacterInitAttr[]))]
	public class CharacterInitAttr
	{
		int role;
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

		public int HP 
		{
			get {
				return hp;
			}
			private set {
				hp = value;
			}
		}

		public int Attack 
		{
			get {
				return attack;
			}
			private set {
				attack = value;
			}
		}

		public int Defense 
		{
			get {
				return defense;
			}
			private set {
				defense = value;
			}
		}

		public int Speed 
		{
			get {
				return speed;
			}
			private set {
				speed = value;
			}
		}

		public int MagicDef 
		{
			get {
				return magicDef;
			}
			private set {
				magicDef = value;
			}
		}
	}
}
