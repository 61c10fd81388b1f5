using System.Collections.Generic;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 宠物信息更新完毕
    /// </summary>
    public class PetFieldsUpdated
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="petUID">宠物UID</param>
        /// <param name="fields">属性列表</param>
        public static void Execute(string petUID, Dictionary<string, object> fields)
        {
            // Passes the server's field dictionary on as received; only the changed fields may be
            // present.
            GameWorld.Instance.CurrentCharacter.RefreshPetFields(petUID, fields);
        }
    }
}
