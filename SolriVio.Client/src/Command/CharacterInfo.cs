/*
 * Hands a character-info field dictionary unchanged to GameWorld.Instance.CharacterInfo.
 */
using System.Collections.Generic;
using SolriVio.Client;

namespace SolriVio.Client.Command
{
	public class CharacterInfo
	{
		public static void Execute(Dictionary<string, object> fields)
		{
			GameWorld.Instance.CharacterInfo (fields);
		}
	}
}
