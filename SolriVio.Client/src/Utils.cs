/*
 * Maps an expedition name to its battlefield name through a fixed switch; any other name,
 * including null, yields an empty string.
 */
using SolriVio.Base;

namespace SolriVio.Client
{
    public static class Utils
    {
        /// <summary>
        /// 根据远征名称获取副本战场名称
        /// </summary>
        /// <param name="expeditionName">远征名称</param>
        /// <returns></returns>
        public static string GetBattlefieldNameForExpedition(string expeditionName)
        {
            string battlefieldName = string.Empty;
            switch (expeditionName)
            {
                case "Expedition01":
                    battlefieldName = "DesertRemains";
                    break;
                case "Expedition02":
                    battlefieldName = "Forest";
                    break;
                case "Expedition03":
                    battlefieldName = "MineCave";
                    break;
                case "Expedition04":
                    battlefieldName = "Snowland";
                    break;
                case "Expedition05":
                    battlefieldName = "EvilDepths";
                    break;
                // Unknown names end here and keep the initial empty value.
                default:
                    break;
            }
            return battlefieldName;
        }
    }
}
