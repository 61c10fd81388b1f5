/*
 * Encodes mission messages. These include reset and bonus requests with no payload, a stage start
 * carried as a 4-byte int, and step, event and jump messages carried as one byte. They also
 * include per-step reward settings and an encounter bonus with a variable-length int list. Build
 * sizes its buffer exactly, copies fields in with Buffer.BlockCopy or MessageCore's prop-reward
 * helpers, and hands the bytes with the class type to MessageCore.Instance.BuildWithCode. Unpack
 * reads the fields back in the same order from offset 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVio.Base;

namespace SolriVio.Message
{
    /// <summary>
    /// 重置任务进度
    /// </summary>
    public static class ResetMissionProgress
    {
        public static byte[] Build()
        {
            byte[] buildBytes = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ResetMissionProgress), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    /// <summary>
    /// 任务阶段奖励设置信息发送开始
    /// </summary>
    public static class MissionStepRewardsInfoStart
    {
        public static byte[] Build()
        {
            byte[] buildBytes = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(MissionStepRewardsInfoStart), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    /// <summary>
    /// 任务阶段奖励设置信息
    /// </summary>
    public static class MissionStepRewardsInfo
    {
        public static byte[] Build(int step, Dictionary<RewardType, int> propRewards)
        {
            int propCount = propRewards.Count;
            int bytesCount = 0;
            bytesCount += 4;
            // 属性数量信息 = 物品数量 * (属性类型和属性值long)
            bytesCount += MessageCore.GetPropRewardsBuildLength(propRewards);

            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;

            Buffer.BlockCopy(BitConverter.GetBytes(step), 0, buildBytes, offset, 4);
            offset += 4;
            // The rewards are written straight after the 4-byte step, starting at offset 4.
            offset = MessageCore.BuildPropRewards(propRewards, buildBytes, offset);

            return MessageCore.Instance.BuildWithCode(typeof(MissionStepRewardsInfo), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int step = BitConverter.ToInt32(data, offset);
            offset += 4;
            /*rewardType+value*/
            Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards(data, ref offset);

            return new object[] { step, propRewards };
        }
    }

    /// <summary>
    /// 出发冒险
    /// </summary>
    public static class MissionStart
    {
        public static byte[] Build(int missionStage)
        {
            // The stage takes a full 4 bytes, unlike the one-byte step fields in the classes
            // below.
            int bytesCount = 1 * 4/*missionStage*/;
            byte[] buildBytes = new byte[bytesCount];
            Buffer.BlockCopy(new int[] { missionStage }, 0, buildBytes, 0, 4);
            return MessageCore.Instance.BuildWithCode(typeof(MissionStart), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            int missionStage = BitConverter.ToInt32(data, offset);
            offset += 4;

            return new object[] { missionStage };
        }
    }

    /// <summary>
    /// 冒险步进
    /// </summary>
    public static class MissionMoveStep
    {
        public static byte[] Build(int step)
        {
            int bytesCount = 1 * 1/*missionStep*/;
            byte[] buildBytes = new byte[bytesCount];
            // Only the low 8 bits of step are kept, so a step of 260 is sent and read back as 4.
            Buffer.BlockCopy(new byte[] { (byte)step }, 0, buildBytes, 0, 1);
            return MessageCore.Instance.BuildWithCode(typeof(MissionMoveStep), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int step = data[0/*offset*/];

            return new object[] { step };
        }
    }

    /// <summary>
    /// 触发冒险事件（遭遇怪物）
    /// </summary>
    public static class FireMissionEvent
    {
        public static byte[] Build(int step)
        {
            int bytesCount = 1 * 1/*missionStep*/;
            byte[] buildBytes = new byte[bytesCount];
            // This uses the same one-byte layout as MissionMoveStep; only the message type
            // differs.
            Buffer.BlockCopy(new byte[] { (byte)step }, 0, buildBytes, 0, 1);
            return MessageCore.Instance.BuildWithCode(typeof(FireMissionEvent), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int step = data[0/*offset*/];

            return new object[] { step };
        }
    }

    public static class OpenMissionEvent
    {
        public static byte[] Build(int step)
        {
            int bytesCount = 1 * 1/*missionStep*/;
            byte[] buildBytes = new byte[bytesCount];
            Buffer.BlockCopy(new byte[] { (byte)step }, 0, buildBytes, 0, 1);
            return MessageCore.Instance.BuildWithCode(typeof(OpenMissionEvent), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int step = data[0/*offset*/];
            return new object[] { step };
        }
    }

    /// <summary>
    /// 跳过冒险步骤
    /// </summary>
    public static class MissionJumpStep
    {
        public static byte[] Build(int jumpStep)
        {
            int bytesCount = 1 * 1/*jumpStep*/;
            byte[] buildBytes = new byte[bytesCount];
            // jumpStep is cut to one byte, like the other step fields.
            Buffer.BlockCopy(new byte[] { (byte)jumpStep }, 0, buildBytes, 0, 1);
            return MessageCore.Instance.BuildWithCode(typeof(MissionJumpStep), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int jumpstep = data[0/*offset*/];

            return new object[] { jumpstep };
        }
    }

    public static class RequestMissionBonus
    {
        public static byte[] Build()
        {
            byte[] buildBytes = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(RequestMissionBonus), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }
    /// <summary>
    /// 遭遇奖励消息（请求奖励数据服务器自动处理）
    /// </summary>
    public static class MissionBonus
    {
        public static byte[] Build(int resultIndex, int[] contents)
        {
            // The payload is one byte for the result index plus 4 bytes per int. For example,
            // resultIndex 2 with contents {1, 50} gives 1 + 8 = 9 bytes.
            int bytesCount = 1/*roleResultIndex 角色奖励*/ +  4 * contents.Length;/*content  奖励*/
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            Buffer.BlockCopy(new byte[] { (byte)resultIndex }, 0, buildBytes, offset, 1);
            offset += 1;
            // BlockCopy counts in bytes, hence 4 * contents.Length. The ints land right after the
            // result byte, starting at offset 1.
            Buffer.BlockCopy(contents, 0, buildBytes, offset, 4 * contents.Length);
            return MessageCore.Instance.BuildWithCode(typeof(MissionBonus), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            // Convert.ToInt32 on a byte yields a value from 0 to 255.
            int roleresult = Convert.ToInt32(data[offset]);
            ++offset;
            List<int> contents = new List<int>();
            // Each pass reads two ints, so the loop expects an even number of ints after the first
            // byte. For the 9-byte example it runs once and adds 1 and 50.
            while (offset < data.Length)
            {
                int type = BitConverter.ToInt32(data, offset);
                offset += 4;
                contents.Add(type);
                int value = BitConverter.ToInt32(data, offset);
                offset += 4;
                contents.Add(value);
            }
            // The contents are returned as a flat int[], in the same order Build copied them.
            return new object[] { roleresult, contents.ToArray() };
        }
    }
}
