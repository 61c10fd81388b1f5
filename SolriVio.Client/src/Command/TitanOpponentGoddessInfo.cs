using System.Collections.Generic;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 巨神对手女神信息 S2C
	/// </summary>
	public class TitanOpponentGoddessInfo
	{
		/// <summary>
		/// 构造
		/// </summary>
		public TitanOpponentGoddessInfo ()
		{
		}

		/// <summary>
		/// 执行
		/// </summary>
		/// <param name="fields">属性字典</param>
		public static void Execute (Dictionary<string, object> fields)
		{
			// Opponent goddess fields are handed to the current character.
			GameWorld.Instance.CurrentCharacter.RefreshTitanOpponentGoddess (fields);
		}
	}
}
