/*
 * Config row of starting stats for one monster, matched by ID: HP, attack, defense, speed and
 * magic defense. It mirrors CharacterInitAttr with ID in place of Role, is read as a
 * MonsterInitAttr array under MonsterInitAttrs, and exposes read-only values.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	/// <summary>
	/// 怪物初始属性
	/// </summary>
	[ConfigClass("MonsterInitAttrs", typeof(MonsterInitAttr[]))]
	public class MonsterInitAttr
	{
		int id;
		int hp;
		int attack;
		int defense;
		int speed;
		int magicDef;

		public int ID
		{
			get
			{
				return id;
			}
			private set
			{
				id = value;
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
