/*
 * Singleton that relays GM text to OnRefreshContent subscribers and can end the current manual
 * combat with a given result. Recieve drops empty text. TerminateCombat reports through the same
 * event both when no combat is running and after ending one.
 */
using SolriVio.RoundCombat;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Combat;
using SolriVio.Base.Config;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class GMCore
    {
        public delegate void RefreshContent(string result);
        public event RefreshContent OnRefreshContent;

        public GMCore()
        {
        }

        private static readonly GMCore instance = new GMCore();
        public static GMCore Instance { get { return instance; } }

        public void Recieve(string content)
        {
            // Only the empty string is dropped; null is not equal to string.Empty, so it still
            // reaches subscribers.
            if(content == string.Empty)
            {
                return;
            }
            if(OnRefreshContent != null)
            {
                OnRefreshContent.Invoke(content);
            }
        }

        public void TerminateCombat(int result)
        {
            ManualRoundCombat manualRoundCombat = CombatCore.Instance.CurrentCombatOb;
            if (manualRoundCombat == null)
            {
                OnRefreshContent.Invoke("当前不在战斗中");
                return;
            }

            // The int is cast straight to CombatResult, so the caller's number must be a valid
            // result value.
            manualRoundCombat.GMTerminateCombat((CombatResult)result);

            // The result also indexes this three-label array (defeat, victory, draw), so only 0, 1
            // and 2 produce a message; any other value throws IndexOutOfRangeException after
            // combat has already been terminated.
            string[] resultArray = new string[3] { "失败", "胜利", "平局" };
            OnRefreshContent.Invoke(string.Format("战斗{0}", resultArray[result]));
        }
    }
}
