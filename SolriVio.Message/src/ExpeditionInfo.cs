/*
 * Builds and parses expedition messages. These include empty-payload signals, a one-byte step, and
 * replies carrying one or two 4-byte integers such as faith amounts, money and item IDs. Each
 * Build sizes an exact buffer, fills it with Buffer.BlockCopy from a byte or int array, and hands
 * it with its own class type to MessageCore.Instance.BuildWithCode. Each Unpack reads the same
 * fields from offset 0, using BitConverter or a direct byte index, and returns them boxed in an
 * object array. The empty messages ignore data and return an empty array.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message
{
    public static class ResetExpeditionProgress
    {
        public static byte[] Build()
        {
            // The message carries no fields; only the type passed to BuildWithCode distinguishes
            // it.
            byte[] buildBytes = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ResetExpeditionProgress), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    /// <summary>
    /// 出发远征
    /// </summary>
    public static class ExpeditionStart
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(ExpeditionStart), new byte[0]);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    /// <summary>
    /// 远征步进
    /// </summary>
    public static class ExpeditionMoveStep
    {
        public static byte[] Build(int step)
        {
            // The step fits in one byte, so only values 0 to 255 survive the round trip; a step of
            // 256 is sent as 0.
            int bytesCount = 1 * 1/*missionStep*/;
            byte[] buildBytes = new byte[bytesCount];
            Buffer.BlockCopy(new byte[] { (byte)step }, 0, buildBytes, 0, 1);
            return MessageCore.Instance.BuildWithCode(typeof(ExpeditionMoveStep), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            // Index 0 is the only byte. An empty payload would throw IndexOutOfRangeException
            // here.
            int step = data[0/*offset*/];

            return new object[] { step };
        }
    }

    /// <summary>
    /// 获取远征奖励
    /// </summary>
    public static class RequestExpeditionBonus
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(RequestExpeditionBonus), new byte[0]);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    /// <summary>
    /// 远征阶段集齐奖励
    /// </summary>
    public static class ExpeditionStepBonus
    {
        public static byte[] Build(int strengthOfFaith, int step)
        {
            int bytesCount = 8;
            byte[] buildBytes = new byte[bytesCount];
            // BlockCopy copies the int array in memory order, so strengthOfFaith occupies bytes 0
            // to 3 and step occupies bytes 4 to 7. Unpack reads them in that order.
            Buffer.BlockCopy(new int[] { strengthOfFaith, step }, 0, buildBytes, 0, bytesCount);
            return MessageCore.Instance.BuildWithCode(typeof(ExpeditionStepBonus), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int strengthOfFaith = BitConverter.ToInt32(data, offset);
            offset += 4;
            int step = BitConverter.ToInt32(data, offset);

            return new object[] { strengthOfFaith, step };
        }
    }

    public static class ExpeditionBonus
    {
        public static byte[] Build(int strengthOfFaith)
        {
            int bytesCount = 4;
            byte[] buildBytes = new byte[bytesCount];
            // The single faith value makes up the whole 4-byte payload, and Unpack reads it with
            // BitConverter.ToInt32 at offset 0.
            Buffer.BlockCopy(new int[] { strengthOfFaith }, 0, buildBytes, 0, bytesCount);
            return MessageCore.Instance.BuildWithCode(typeof(ExpeditionBonus), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int strengthOfFaith = BitConverter.ToInt32(data, offset);

            return new object[] { strengthOfFaith };
        }
    }

    /// <summary>
    /// 信仰兑换金币成功
    /// </summary>
    public static class ExchangeStrengOfFaithSucceed
    {
        public static byte[] Build(int strengthOfFaith)
        {
            int bytesCount = 4;
            byte[] buildBytes = new byte[bytesCount];
            // This has the same one-int layout as ExpeditionBonus; only the message type differs.
            Buffer.BlockCopy(new int[] { strengthOfFaith }, 0, buildBytes, 0, bytesCount);
            return MessageCore.Instance.BuildWithCode(typeof(ExchangeStrengOfFaithSucceed), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int strengthOfFaith = BitConverter.ToInt32(data, offset);
            return new object[] { strengthOfFaith };
        }
    }

    /// <summary>
    /// 金币兑换信仰/神力成功
    /// </summary>
    public static class ExchangeMoneySucceed
    {
        public static byte[] Build(int money,int doubleTimes)
        {
            int bytesCount = 8;
            byte[] buildBytes = new byte[bytesCount];
            // money fills bytes 0 to 3 and doubleTimes fills bytes 4 to 7. For example, money 100
            // and doubleTimes 2 give an 8-byte payload holding 100 and then 2.
            Buffer.BlockCopy(new int[] { money, doubleTimes }, 0, buildBytes, 0, bytesCount);
            return MessageCore.Instance.BuildWithCode(typeof(ExchangeMoneySucceed), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int money = BitConverter.ToInt32(data, offset);
            offset += 4;
            int doubleTimes = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { money, doubleTimes };
        }
    }

    /// <summary>
    /// 物品兑换
    /// </summary>
    public static class ItemExchange
    {
        public static byte[] Build(int itemId)
        {
            int bytesCount = 4;
            byte[] buildBytes = new byte[bytesCount];
            // itemId is the whole 4-byte payload.
            Buffer.BlockCopy(new int[] { itemId }, 0, buildBytes, 0, bytesCount);
            return MessageCore.Instance.BuildWithCode(typeof(ItemExchange), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int itemId = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { itemId };
        }
    }
}
