using System.Collections.Generic;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 巨神对手宠物信息
	/// </summary>
	public class TitanOpponentPetInfo
	{
		/// <summary>
		/// 构造
		/// </summary>
		public TitanOpponentPetInfo ()
		{
		}

		/// <summary>
		/// 执行
		/// </summary>
		/// <param name="fields">属性字典</param>
		public static void Execute (Dictionary<string, object> fields)
		{
			// Opponent pet fields go to the current character, which picks the target pet.
			GameWorld.Instance.CurrentCharacter.RefreshTitanOpponentPet (fields);
		}
	}
}
