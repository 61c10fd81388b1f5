using System.Collections.Generic;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 巨神对手信息
	/// </summary>
	public class TitanOpponentInfo
	{
		/// <summary>
		/// 构造
		/// </summary>
		public TitanOpponentInfo ()
		{
		}
		/// <summary>
		/// 执行
		/// </summary>
		/// <param name="fields">属性字典</param>
		public static void Execute (Dictionary<string, object> fields)
		{
			// Passes the fields to the current character, which must exist by the time this
			// message is handled.
			GameWorld.Instance.CurrentCharacter.RefreshTitanOpponent (fields);
		}
	}
}
