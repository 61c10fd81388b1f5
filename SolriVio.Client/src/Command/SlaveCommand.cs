/*
 * Receives slave-related results as plain arguments and hands each one to the current character
 * held by GameWorld.Instance, so every class here is a stateless static entry point with a single
 * Execute call. Candidate slaves are addressed by index and uid. Captured or robbed slaves are
 * addressed by uid plus a slot index, and failures by uid alone. A current character must exist
 * before any Execute runs, since each one dereferences CurrentCharacter directly.
 */
using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 重置候选奴隶
    /// </summary>
    public class ResetCandidateSlaves
    {
        public static void Execute()
        {
            GameWorld.Instance.CurrentCharacter.ResetCandidateSlaves();
        }
    }

    /// <summary>
    /// 候选奴隶属性
    /// </summary>
    public class CandidateSlaveAttribute
    {
        /// <summary>
        /// Candidate entries carry force as well as level and surface, while the owned-slave update
        /// in SlaveAttribute passes the same fields without force.
        /// </summary>
        public static void Execute(int slaveIndex, string uid, string name, int level, int force, uint surface)
        {
            GameWorld.Instance.CurrentCharacter.RefreshCandidateSlave(slaveIndex, uid, name, level, force, surface);
        }
    }

    /// <summary>
    /// 捕获成功
    /// </summary>
    public class CaptureSlaveSucceeded
    {
        /// <summary>
        /// Success passes both the uid and a slot index, while CaptureSlaveFailed below passes only
        /// the uid; the rob pair follows the same split.
        /// </summary>
        public static void Execute(string slaveUID, int slaveIndex)
        {
            GameWorld.Instance.CurrentCharacter.CaptureSlaveSucceeded(slaveUID, slaveIndex);
        }
    }

    /// <summary>
    /// 捕获失败
    /// </summary>
    public class CaptureSlaveFailed
    {
        public static void Execute(string slaveUID)
        {
            GameWorld.Instance.CurrentCharacter.CaptureSlaveFailed(slaveUID);
        }
    }

    /// <summary>
    /// 掠夺成功
    /// </summary>
    public class RobSlaveSucceeded
    {
        public static void Execute(string slaveUID, int slaveIndex)
        {
            GameWorld.Instance.CurrentCharacter.RobSlaveSucceeded(slaveUID, slaveIndex);
        }
    }

    /// <summary>
    /// 掠夺失败
    /// </summary>
    public class RobSlaveFailed
    {
        public static void Execute(string slaveUID)
        {
            GameWorld.Instance.CurrentCharacter.RobSlaveFailed(slaveUID);
        }
    }

    /// <summary>
    /// 奴隶属性
    /// </summary>
    public class SlaveAttribute
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="slaveIndex">奴隶下标</param>
        /// <param name="uid">uid</param>
        /// <param name="name">角色名字</param>
        /// <param name="level">等级</param>
        /// <param name="surface">魔神或星灵外貌</param>
        public static void Execute(int slaveIndex, string uid, string name, int level, uint surface)
        {
            GameWorld.Instance.CurrentCharacter.RefreshSlave(slaveIndex, uid, name, level, surface);
        }
    }
}
