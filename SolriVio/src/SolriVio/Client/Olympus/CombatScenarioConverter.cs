/*
 * An abstract singleton that turns combat data into a list of BaseAction for playback. A subclass
 * assigns the static instance, and the player passed to RegisterCombatScenarioPlayer is stored for
 * subclasses to use.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    public abstract class CombatScenarioConverter
    {
        protected static CombatScenarioConverter instance = null;
        public static CombatScenarioConverter Instance { get { return instance; } }

        public virtual void Init() { }

        //---------------------------------------------------------------------------------
        // 前study战斗接口, 用以前端播放
        //---------------------------------------------------------------------------------
        protected CombatScenarioPlayer player;

        public void RegisterCombatScenarioPlayer(CombatScenarioPlayer player)
        {
            this.player = player;
        }

        // 须提前调用, 得到资源加载进度后, 加载完资源再调用PeekConvertedCombatScenario
        public abstract List<BaseAction> PeekConvertedCombatScenario ();
    }
}
