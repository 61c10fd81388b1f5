/*
 * Forwards further slave and arena results to GameWorld.Instance.CurrentCharacter through static
 * Execute methods that keep no state of their own. Money results arrive keyed either by slave uid
 * (harvest, liberation) or by slot index and name (expiry, being robbed). The confirmation,
 * protection and invalid-capture notices refer to a candidate slave index. The two arena classes
 * pass their single integer straight through to differently named character methods.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 获取奴隶金币
    /// </summary>
    public class HarvestMoneyFromSlave
    {
        public static void Execute(string slaveUID, int money)
        {
            GameWorld.Instance.CurrentCharacter.HarvestMoneyFromSlave(slaveUID, money);
        }
    }

    /// <summary>
    /// 给奴隶放血白资源
    /// </summary>
    public class BleedSlaveWhite
    {
        public static void Execute(string slaveUID)
        {
            GameWorld.Instance.CurrentCharacter.BleedSlaveWhite(slaveUID);
        }
    }

    /// <summary>
    /// 奴隶到期归还
    /// </summary>
    public class SlaveExpire
    {
        /// <summary>
        /// Expiry and robbery report the slot index and display name rather than a uid, together
        /// with a harvested money amount.
        /// </summary>
        public static void Execute(int slaveIndex, string slaveName, int harvestMoney)
        {
            GameWorld.Instance.CurrentCharacter.SlaveExpire(slaveIndex, slaveName, harvestMoney);
        }
    }

    /// <summary>
    /// 被人掠夺
    /// </summary>
    public class SlaveIsRobbed
    {
        public static void Execute(int slaveIndex, string slaveName, string robberName, int harvestMoney)
        {
            GameWorld.Instance.CurrentCharacter.SlaveIsRobbed(slaveIndex, slaveName, robberName, harvestMoney);
        }
    }

    /// <summary>
    /// 解放奴隶成功
    /// </summary>
    public class LiberateSlaveSucceeded
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="slaveUID">奴隶的uid</param>
        /// <param name="harvestMoney">获得的金钱数</param>
        public static void Execute(string slaveUID, int harvestMoney)
        {
            // Liberation is forwarded to the character's LiberateSlave method together with the
            // money gained, unlike the bare uid that BleedSlaveWhite sends.
            GameWorld.Instance.CurrentCharacter.LiberateSlave(slaveUID, harvestMoney);
        }
    }

    /// <summary>
    /// 竞技场冷却时间
    /// </summary>
    public class ArenaReturnDeltaTime
    {
        public static void Execute(int deltaTime)
        {
            // The received delta time goes to RecieveRewardArenaCooling unchanged; no unit
            // conversion happens here.
            GameWorld.Instance.CurrentCharacter.RecieveRewardArenaCooling(deltaTime);
        }
    }

    /// <summary>
    /// 请求竞技场排行奖励
    /// </summary>
    public class RecieveArenaRankRewardReturn
    {
        public static void Execute(int deltaTime)
        {
            // Same shape as ArenaReturnDeltaTime, but the value is handed to DoArenaRankReward
            // instead.
            GameWorld.Instance.CurrentCharacter.DoArenaRankReward(deltaTime);
        }
    }

    /// <summary>
    /// 奴隶拥有者属性
    /// </summary>
    public class CandidateSlaveOwnerAttribute
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="slaveIndex">索引</param>
        /// <param name="ownerType">拥有者类型</param>
        /// <param name="ownerName">拥有者名称</param>
        /// <param name="ownerLevel">拥有者等级</param>
        /// <param name="ownerForce">拥有者战力</param>
        public static void Execute(int slaveIndex, int ownerType, string ownerName, int ownerLevel, int ownerForce)
        {
            // The owner type arrives as an int and is cast to SlaveOwnerType without a range
            // check, so a value outside the enum is passed on as that raw number.
            GameWorld.Instance.CurrentCharacter.RefreshCandidateSlaveOwner(slaveIndex, (SlaveOwnerType)ownerType, ownerName, ownerLevel, ownerForce);
        }
    }

    /// <summary>
    /// 需要确认掠夺
    /// </summary>
    public class RequireConfirmRobSlave
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="candidateSlaveIndex">候选奴隶下标</param>
        public static void Execute(int candidateSlaveIndex)
        {
            // This class and the next two share one signature, a candidate slave index, and differ
            // only in which character method they reach.
            GameWorld.Instance.CurrentCharacter.RequireConfirmRobSlave(candidateSlaveIndex);
        }
    }

    /// <summary>
    /// 奴隶处于保护期
    /// </summary>
    public class SlaveIsUnderProtection
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="candidateSlaveIndex">候选奴隶下标</param>
        public static void Execute(int candidateSlaveIndex)
        {
            GameWorld.Instance.CurrentCharacter.SlaveIsUnderProtection(candidateSlaveIndex);
        }
    }

    /// <summary>
    /// 捕获奴隶无效
    /// </summary>
    public class CaptureSlaveInvalid
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="candidateSlaveIndex">候选奴隶下标</param>
        public static void Execute(int candidateSlaveIndex)
        {
            GameWorld.Instance.CurrentCharacter.CaptureSlaveInvalid(candidateSlaveIndex);
        }
    }
}
