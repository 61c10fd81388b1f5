using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 巨神最易防守队型
    /// </summary>
    public class FormationForTitan
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FormationForTitan ()
        {
        }

		/// <summary>
		/// 执行
		/// </summary>
		/// <param name="titanFormation">巨神队型</param>
		public static void Execute (Dictionary<string, int> titanFormation)
		{
			// The formation dictionary is handed on as is to the current character.
			GameWorld.Instance.CurrentCharacter.RefreshFormationForTitan(titanFormation);
		}
    }
}
