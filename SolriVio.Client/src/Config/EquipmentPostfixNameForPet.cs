/*
 * Config row giving a postfix name string for a monster ID and an integer type, read as an
 * EquipmentPostfixNameForPet array under the EquipmentPostfixNamesForPet name; outside code can
 * only read it.
 */
using System;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.Client.Config;

namespace SolriVio.Client.Config
{
	[ConfigClass("EquipmentPostfixNamesForPet", typeof(EquipmentPostfixNameForPet[]))]
	public class EquipmentPostfixNameForPet
	{
		int monsterID;
		int type;
		string postfixName;

		public int MonsterID 
		{
			get {
				return monsterID;
			}
			private set {
				monsterID = value;
			}
		}

		public int Type 
		{
			get {
				return type;
			}
			private set {
				type = value;
			}
		}

		public string PostfixName 
		{
			get {
				return postfixName;
			}
			private set {
				postfixName = value;
			}
		}
	}
}
