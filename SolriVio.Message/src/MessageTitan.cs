/*
 * Encodes and decodes the payloads of client-server messages for sign-in, achievements, redeem
 * codes, Titan events, opponents, formations and combat checks. Each static class pairs a Build
 * with an Unpack. Build computes the payload size, fills a byte array field by field while
 * advancing the offset oft, and passes the array with its own Type to
 * MessageCore.Instance.BuildWithCode. Unpack reads the same fields in the same order and returns
 * them in an object[]. Integers go through Buffer.BlockCopy and BitConverter, which both use the
 * host byte order. Several payloads carry no entry count and are read until the array ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Message;
using SolriVio.Base;

namespace SolriVio.Message
{
    //客户端->服务端 : 请求签到界面需要更新的刷新代
    public static class RefreshRecieveSignInIndexes
    {
        //构建消息
        public static byte[] Build( int[] indexes )
        {
            // Four bytes for the leading count plus four per index. For indexes {3, 7} that is 4 +
            // 8 = 12 bytes, holding 2, then 3, then 7.
            int size = (4 * indexes.Length) + 4;
            byte[] data = new byte[size];

            int oft = 0;
            // The count goes first so Unpack knows where the list stops. Wrapping the length in a
            // one-element int[] lets Buffer.BlockCopy copy its four raw bytes.
            System.Buffer.BlockCopy(new int[] { indexes.Length }, 0, data, oft, 4); oft += 4;
            // BlockCopy copies the int[] as raw memory, four bytes per element in host byte order.
            // An empty array copies nothing and leaves a payload holding only the count.
            System.Buffer.BlockCopy(indexes, 0, data, oft, 4 * indexes.Length);

            // The class's own Type is handed to BuildWithCode together with the payload; Unpack
            // receives only the payload bytes to parse.
            return MessageCore.Instance.BuildWithCode(typeof(RefreshRecieveSignInIndexes), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            // The loop ends at the offset implied by the stored count, not at the end of data, so
            // bytes past 4 + 4 * count are ignored. With a count of 2, endOft is 4 + 8 = 12.
            int indexLength = BitConverter.ToInt32(data, oft); oft += 4;
            int endOft = oft + indexLength * 4;
            List<int> indexes = new List<int>();
            while (oft < endOft)
            {
                int index = BitConverter.ToInt32(data, oft); oft += 4;
                indexes.Add(index);
            }

            // The int[] is the single element of the returned array, mirroring the one argument of
            // Build.
            return new object[] { indexes.ToArray() };
        }
    }

    //服务端-> 客户端 : 刷新签到界面
    public static class RefreshHasRecieveSignIn
    {
        //构建消息
        public static byte[] Build( bool hasRecieve )
        {
            int size = 0;

            size += 1;

            byte[] data = new byte[size];

            // Buffer.BlockCopy accepts bool[] as a primitive array, storing true as byte 1 and
            // false as 0. BitConverter.ToBoolean in Unpack treats any nonzero byte as true.
            System.Buffer.BlockCopy(new bool[] { hasRecieve }, 0, data, 0, 1);

            return MessageCore.Instance.BuildWithCode(typeof(RefreshHasRecieveSignIn), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            bool hasRecieve = BitConverter.ToBoolean(data, oft); oft += 1;

            return new object[] { hasRecieve };
        }
    }

    //客户端->服务端 : 在签到界面领取签到奖励
    public static class TakeSignInReward
    {
        //构建消息
        public static byte[] Build()
        {
            // The payload is empty, so the message type alone carries the request, and Unpack
            // correspondingly returns an empty array.
            return MessageCore.Instance.BuildWithCode(typeof(TakeSignInReward), new byte[0]);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[0];
        }
    }

    //服务端 -> 客户端 : 签到索引
    public static class ReturnSignInRewardIndex
    {
        //构建消息
        public static byte[] Build( int index )
        {
            byte[] data = new byte[4];

            // The index is written as four bytes in host byte order and is read back with
            // BitConverter.ToInt32 at offset 0.
            System.Buffer.BlockCopy(new int[] { index }, 0, data , 0, 4);

            return MessageCore.Instance.BuildWithCode(typeof(ReturnSignInRewardIndex), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            int index = BitConverter.ToInt32(data, oft); oft += 4;

            return new object[] { index};
        }
    }

    //服务端-> 客户端:返回成就信息
    public static class AchievementInfo
    {
        //构建消息
        public static byte[] Build( int type , int id , int progress ,int completeType)
        {
            // Four ints of four bytes each give a fixed 16-byte payload: type at 0, id at 4,
            // progress at 8 and completeType at 12.
            int size = 0;

            size += 4;

            size += 4;

            size += 4;

            size += 4;

            byte[] data = new byte[size];

            int oft = 0;
            System.Buffer.BlockCopy(new int[] { type }, 0, data, oft, 4); oft += 4;
            System.Buffer.BlockCopy(new int[] { id }, 0, data, oft, 4); oft += 4;
            System.Buffer.BlockCopy(new int[] { progress }, 0, data, oft, 4); oft += 4;
            System.Buffer.BlockCopy(new int[] { completeType }, 0, data, oft, 4); oft += 4;

            return MessageCore.Instance.BuildWithCode(typeof(AchievementInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            // Fields are read in the order Build wrote them. A payload shorter than 16 bytes makes
            // BitConverter.ToInt32 throw before the array is returned.
            int type = BitConverter.ToInt32(data, oft); oft += 4;
            int id = BitConverter.ToInt32(data, oft); oft += 4;
            int progress = BitConverter.ToInt32(data, oft); oft += 4;
            int completeType = BitConverter.ToInt32(data, oft); oft += 4;

            return new object[] { type ,id , progress , completeType};
        }
    }

    //客户端 -> 服务端 请求领取成就奖励
    public static class TakeAchievementReward
    {
        //构建消息
        public static byte[] Build( int type )
        {
            int size = 0;
            size += 4;
            byte[] data = new byte[size];

            int oft = 0;
            // A single four-byte int makes up the payload, and Unpack reads it back from offset 0.
            System.Buffer.BlockCopy(new int[] { type }, 0, data, oft, 4); oft += 4;

            return MessageCore.Instance.BuildWithCode(typeof(TakeAchievementReward), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            int type = BitConverter.ToInt32(data, oft); oft += 4;

            return new object[] { type };
        }
    }

    //服务端 -> 客户端 返回领取成就奖励
    public static class TakeAchievementRewardReturn
    {
        //构建消息
        public static byte[] Build(int id)
        {
            int size = 0;
            size += 4;
            byte[] data = new byte[size];
            int oft = 0;
            // Like the request, this reply is a single four-byte int, here the id, read back from
            // offset 0 by Unpack.
            System.Buffer.BlockCopy(new int[] { id }, 0, data, oft, 4); oft += 4;
            return MessageCore.Instance.BuildWithCode(typeof(TakeAchievementRewardReturn), data);
        }
        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            int id = BitConverter.ToInt32(data, oft); oft += 4;
            return new object[] { id };
        }
    }

    //客户端-> 服务器 : 兑换码兑换
    public static class UseRedeemCode
    {
        //构建消息
        public static byte[] Build( string redeemCode )
        {
            // The buffer length comes from GetASCIIStringBuildLength for this one string.
            // BuildASCIIString then writes into the buffer and returns the offset after the
            // string.
            int size = MessageCore.GetASCIIStringBuildLength( new string[] { redeemCode } );

            byte[] data = new byte[size];
            int oft = 0;
            oft = MessageCore.BuildASCIIString(redeemCode, data, oft);

            return MessageCore.Instance.BuildWithCode(typeof(UseRedeemCode), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            // UnpackASCIIString reads from oft and advances it through the ref parameter, acting
            // as the counterpart of BuildASCIIString in Build.
            string code = MessageCore.UnpackASCIIString(data, ref oft);
            return new object[] { code };
        }
    }

    //服务端 ->客户端 : 兑换码兑换结果
    public static class RedeemCodeUseResult
    {
        //构建消息
        public static byte[] Build( RedeemErrorCode result , Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            int size = 0;

            // One byte holds the result code, followed by the prop-reward and item-reward
            // sections, each sized by its MessageCore length helper.
            size += 1;

            size += MessageCore.GetPropRewardsBuildLength(propRewards);
            size += MessageCore.GetItemRewardsBuildLength(itemRewards);
            
            byte[] data = new byte[size];

            int oft = 0;

            // The enum is narrowed to a single byte, so only values 0 to 255 survive the trip.
            // Unpack casts the byte straight back to RedeemErrorCode.
            System.Buffer.BlockCopy(new byte[] { (byte)result }, 0, data, oft, 1); oft += 1;

            // Each Build helper returns the offset after what it wrote, so the item rewards start
            // right after the prop rewards. Unpack must read the two sections in this same order.
            oft = MessageCore.BuildPropRewards(propRewards, data, oft);
            oft = MessageCore.BuildItemRewards(itemRewards, data, oft);

            return MessageCore.Instance.BuildWithCode(typeof(RedeemCodeUseResult) , data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            RedeemErrorCode result = (RedeemErrorCode)data[oft]; oft += 1;
            // The ref offset threads through both helpers, so the item rewards are read from where
            // the prop rewards end.
            Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards(data, ref oft);
            Dictionary<int,int> itemRewards = MessageCore.UnpackItemRewards(data, ref oft);

            return new object[] { result , propRewards , itemRewards};
        }
    }

    //客户端->服务器 : 巨神兵移动格子数
    public static class TitanMoveStep
    {
        //构建消息
        public static byte[] Build( int step )
        {
            // One byte holds the step, so only 0 to 255 round-trips. Under the unchecked cast a
            // step of 300 is sent as its low byte, 44, and is unpacked as 44.
            int size = 1;
            byte[] data = new byte[size];

            System.Buffer.BlockCopy(new byte[] { (byte)step }, 0, data, 0, 1);

            return MessageCore.Instance.BuildWithCode(typeof(TitanMoveStep), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            // The byte widens to an int from 0 to 255, so Unpack never returns a negative step.
            int step = data[0];
            return new object[] { step };
        }
    }

    //客户端->服务器 : 巨神兵跳跃的格子数
    public static class TitanJumpStep
    {
        //构建消息
        public static byte[] Build( int jumpStep )
        {
            int size = 1;
            byte[] data = new byte[size];

            // This uses the same one-byte layout as TitanMoveStep, with jumpStep narrowed to its
            // low byte.
            System.Buffer.BlockCopy(new byte[] { (byte)jumpStep }, 0, data, 0, 1);

            return MessageCore.Instance.BuildWithCode(typeof(TitanJumpStep), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int jumpStep = data[0];
            return new object[] {  jumpStep };
        }
    }

    //服务端 ->客户端 : 触发巨神兵事件
    public static class FireTitanEvent
    {
        //构建消息
        public static byte[] Build( int step )
        {
            int size = 1;
            byte[] data = new byte[size];

            // The step is sent as a single byte and read back as an int from 0 to 255.
            System.Buffer.BlockCopy(new byte[] { (byte)step }, 0, data, 0, 1);

            return MessageCore.Instance.BuildWithCode(typeof(FireTitanEvent), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int step = data[0];
            return new object[] { step };
        }
    }

    //客户端-> 服务端: 打开巨神兵事件
    public static class OpenTitanEvent
    {
        //构建消息
        public static byte[] Build(int step)
        {
            int size = 1;
            byte[] data = new byte[size];

            // This is the same single-byte step layout as FireTitanEvent, sent under this message
            // type.
            System.Buffer.BlockCopy(new byte[] { (byte)step }, 0, data, 0, 1);

            return MessageCore.Instance.BuildWithCode(typeof(OpenTitanEvent), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int step = data[0];
            return new object[] { step };
        }
    }

    //服务端->客户端 : 巨神兵已开启的事件
    //[step][n], ... [step][n]
    public static class TitanEventsInfo
    {
        //构建消息
        public static byte[] Build( Dictionary<int, int> events )
        {
            // Each entry takes two bytes, step then n, written in the dictionary's enumeration
            // order. Events {1:2, 5:1} become the bytes 1, 2, 5, 1. Both keys and counts must fit
            // in 0 to 255 to survive the byte casts.
            int size = 2 * events.Count;
            byte[] data = new byte[size];

            int oft = 0;
            // There is no count prefix, so the number of entries is data.Length / 2, and Unpack
            // reads pairs until the array ends.
            foreach (var step in events.Keys)
            {
                int n = events[step];
                System.Buffer.BlockCopy(new byte[] { (byte)step }, 0, data, oft , 1); oft += 1;
                System.Buffer.BlockCopy(new byte[] { (byte)n }, 0, data, oft, 1); oft += 1;
            }
            return MessageCore.Instance.BuildWithCode(typeof(TitanEventsInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            Dictionary<int, int> events = new Dictionary<int, int>();
            int oft = 0;
            // Pairs are read until the array ends, so the payload must hold exactly two bytes per
            // entry. With an odd length, reading n indexes past the end and throws. Two steps that
            // share a low byte make Dictionary.Add throw ArgumentException.
            while ( oft < data.Length)
            {
                int step = data[oft]; oft += 1;
                int n = data[oft]; oft += 1;
                events.Add(step , n);
            }

            return new object[] { events };
        }
    }

    /// <summary>
    /// Encodes step-to-status pairs in the same two-byte layout as TitanEventsInfo, with each
    /// MissionEventStatus narrowed to one byte and cast back on read. Step and status values must
    /// fit in 0 to 255. Unpack reads pairs until the payload ends and throws through Dictionary.Add
    /// on a repeated step.
    /// </summary>
    public static class TitanEventStatusesInfo
    {
        //构建消息
        public static byte[] Build(Dictionary<int, MissionEventStatus > eventStatuses)
        {
            int size = 2 * eventStatuses.Count;
            byte[] data = new byte[size];

            int oft = 0;
            foreach (var step in eventStatuses.Keys)
            {
                MissionEventStatus status = eventStatuses[step];
                System.Buffer.BlockCopy(new byte[] { (byte)step }, 0, data, oft, 1); oft += 1;
                System.Buffer.BlockCopy(new byte[] { (byte)status }, 0, data, oft, 1); oft += 1;
            }
            return MessageCore.Instance.BuildWithCode(typeof(TitanEventStatusesInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            Dictionary<int, MissionEventStatus > eventStatuses = new Dictionary<int, MissionEventStatus >();
            int oft = 0;
            while (oft < data.Length)
            {
                int step = data[oft]; oft += 1;
                MissionEventStatus status = (MissionEventStatus)data[oft]; oft += 1;
                eventStatuses.Add(step, status);
            }

            return new object[] { eventStatuses };
        }
    }

    //客户端->服务端: 请求巨神兵相关的信息
    public static class RequestTitanInfo
    {
        //构建消息
        public static byte[] Build()
        {
            // The payload is empty, so the message code alone identifies the request.
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(RequestTitanInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    //客户端->服务端： 请求巨神兵对战对手
    public static class RequestTitanOpponent
    {
        //构建消息
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            // This request also sends no payload, and Unpack ignores whatever array it is given.
            return MessageCore.Instance.BuildWithCode(typeof(RequestTitanOpponent), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    // 服务端->客户端: 随机不到巨神兵对手
    public static class RequestTitanOpponentFailed
    {
        //构建消息
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            // The payload is empty, and the failure is signalled by the message type alone.
            return MessageCore.Instance.BuildWithCode(typeof(RequestTitanOpponentFailed) , data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    // 服务端 ->客户端 : 请求对手信息
    public static class TitanOpponentInfo
    {
        //构建消息
        public static byte[] Build(params object[] infos)
        {
            // infos is read as alternating name and value entries, so an odd length makes infos[i
            // + 1] throw IndexOutOfRangeException. Sizing happens in the first loop and writing in
            // the second, so a rejected entry throws before any buffer is allocated.
            int size = 0;
            Dictionary<byte, object> infosDic = new Dictionary<byte, object>();
            for (int i = 0; i < infos.Length; i += 2)
            {
                if (!(infos[i] is string))
                    throw new Exception(
                        String.Format("Invalid key type {0} when build TitanOpponentInfo." ,
                        infos[i].GetType().ToString()));

                // VariableCode.Encode turns each name into a one-byte key. If two names map to the
                // same byte, infosDic.Add throws ArgumentException.
                byte key = VariableCode.Encode(infos[i] as string );
                object value = infos[i + 1];

                // A List<int> is turned into an int[] because the accepted types checked next
                // include int[] but not List<int>.
                if (value is List<int>)
                    value = (value as List<int>).ToArray();

                // Only these scalar and array types pass this check. Any other type throws with
                // its type name and the encoded key.
                if (value is bool || value is byte || value is short || value is ushort || value is int
                    || value is uint || value is float || value is string
                    || value is byte[] || value is short[] || value is ushort[]
                    || value is int[] || value is uint[] || value is float[] || value is string[])
                {
                }
                else
                    throw new Exception(
                        String.Format("Invalid TitanOpponentInfo value type {0} for {1}"
                        , value.GetType().ToString() , key));
                //key type, value type, value
                size += 1;
                // Each value is sized through GetValueObjectBuildLength before allocation, so the
                // second loop writes into an array of exactly the summed length.
                size += MessageCore.GetValueObjectBuildLength(new object[] { value });
                infosDic.Add(key, value);
            }
            var data = new byte[size];
            int oft = 0;
            // Entries are written in the dictionary's enumeration order, each as one key byte
            // followed by what BuildValueObject writes. Unpack does not depend on that order
            // because it rebuilds a dictionary.
            foreach (var pair in infosDic)
            {
                System.Buffer.BlockCopy(new byte[] { pair.Key }, 0, data, oft, 1); oft += 1;
                oft = MessageCore.BuildValueObject(pair.Value, data, oft);
            }
            return MessageCore.Instance.BuildWithCode(typeof(TitanOpponentInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<string, object> infosDic = new Dictionary<string, object>();

            // The loop reads a key byte and then a value until the array ends. UnpackValueObject
            // advances oft past each value, and VariableCode.Decode turns the byte back into a
            // name for the returned dictionary.
            while (oft < data.Length)
            {
                byte key = data[oft]; oft += 1;
                object value = MessageCore.UnpackValueObject(data, ref oft);
                infosDic.Add(VariableCode.Decode( key) , value);
            }

            return new object[] { infosDic };
        }
    }

    //服务端->客户端 ： 对手物品掉落信息
    public static class TitanItemRewardsInfo
    {
        //构建消息
        public static byte[] Build( Dictionary<int, int> itemRewards)
        {
            // The whole payload is the item-reward section, so its size and layout are exactly
            // those of the MessageCore item-reward helpers.
            int size = MessageCore.GetItemRewardsBuildLength(itemRewards);

            var data = new byte[size];

            int oft = 0;

            oft = MessageCore.BuildItemRewards(itemRewards, data, oft);

            return MessageCore.Instance.BuildWithCode(typeof(TitanItemRewardsInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<int, int> itemRewards = MessageCore.UnpackItemRewards(data, ref oft);

            return new object[] { itemRewards };
        }
    }

    //服务端->客户端： 巨神兵战斗属性奖励
    public static class TitanPropRewardsInfo
    {
        //构建消息
        public static byte[] Build(Dictionary<RewardType, int> propRewards)
        {
            // The payload consists solely of the prop-reward section, sized and written by the
            // MessageCore helpers.
            int size = MessageCore.GetPropRewardsBuildLength(propRewards);

            var data = new byte[size];

            int oft = 0;

            oft = MessageCore.BuildPropRewards(propRewards, data, oft);

            return MessageCore.Instance.BuildWithCode(typeof(TitanPropRewardsInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<RewardType , int> propRewards = MessageCore.UnpackPropRewards(data , ref oft);

            return new object[] { propRewards };
        }
    }

    //服务器-->客户端: 巨神兵对手的技能信息
    //sampleUid + skillId1 + skillLv1 ......+ skillIdn + skillLvn
    public static class TitanOpponentSkillsInfo
    {
        //构建消息
        public static byte[] Build(string uid , Dictionary<int, int> skillsInfo)
        {
            // The size is the uid string's length plus eight bytes per skill, so three skills add
            // 24 bytes after the string.
            int size = MessageCore.GetASCIIStringBuildLength(new string[]{uid}) + (4 + 4) * skillsInfo.Count;

            var data = new byte[size];

            int oft = 0;

            oft = MessageCore.BuildASCIIString(uid, data, oft);

            foreach (var skillId in skillsInfo.Keys)
            {
                // The id and level are copied together as one 8-byte block from a two-element
                // int[], id first.
                System.Buffer.BlockCopy(new int[] { skillId , skillsInfo[skillId] }
                    , 0, data, oft, (4 + 4)); oft += (4 + 4);
            }

            return MessageCore.Instance.BuildWithCode(typeof(TitanOpponentSkillsInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            // The uid must be read first, because the skills start where the string ends.
            string uid = MessageCore.UnpackASCIIString(data, ref oft);

            Dictionary<int, int> skillsInfo = new Dictionary<int, int>();

            // Skills are read in 8-byte pairs until the array ends. A payload whose remainder is
            // not a multiple of 8 makes ToInt32 throw.
            while (oft < data.Length)
            {
                int skillId = BitConverter.ToInt32(data, oft); oft += 4;
                int skillLv = BitConverter.ToInt32(data, oft); oft += 4;

                skillsInfo.Add(skillId, skillLv);
            }

            return new object[] { uid , skillsInfo };
        }
    }

    //客户端->服务器: PVP竞技场 - 防守阵容 - 巨神兵练习 - 巨神兵阵容
    public static class TitanOpponentFormationForPVPGuard
    {
        //构建消息
        public static byte[] Build( Dictionary<string, int> heroFormation)
        {
            // Each hero costs its ASCII uid length plus one position byte, and the total is summed
            // before the buffer is allocated.
            int size = 0;

            foreach (var uid in heroFormation.Keys)
            {
                size += MessageCore.GetASCIIStringBuildLength(new string[] { uid });
                size += 1;
            }

            byte[] data = new byte[size];
            int oft = 0;

            foreach (var uid in heroFormation.Keys)
            {
                oft = MessageCore.BuildASCIIString(uid, data, oft);
                // The position is narrowed to a byte. Under the unchecked cast, -1 becomes 255,
                // which Unpack maps back to -1.
                System.Buffer.BlockCopy(new byte[] { (byte)heroFormation[uid] }, 0, data, oft, 1); oft += 1;
            }

            return MessageCore.Instance.BuildWithCode(typeof(TitanOpponentFormationForPVPGuard),data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<string, int> heroFormation = new Dictionary<string, int>();

            while (oft < data.Length)
            {
                string uid = MessageCore.UnpackASCIIString(data, ref oft);
                // 255 is mapped back to -1, so a position of -1 round-trips. A position of 255
                // given to Build also comes back as -1, so real positions must lie in 0 to 254.
                int pos = data[oft]; if (pos == 255) pos = -1; oft += 1;
                heroFormation.Add(uid , pos);
            }

            return new object[] { heroFormation };
        }
    }

    //服务器端->客户端 : 巨神兵对手的宠物信息
    public static class TitanOpponentPetInfo
    {
        //构建消息
        public static byte[] Build(params object[] infos)
        {
            // This uses the same name/value pair encoding as TitanOpponentInfo, with the same
            // accepted types, even-length rule and one-byte key collisions, under its own message
            // type.
            int size = 0;
            Dictionary<byte, object> infosDic = new Dictionary<byte, object>();
            for (int i = 0; i < infos.Length; i += 2)
            {
                if (!(infos[i] is string))
                    throw new Exception(
                        String.Format("Invalid key type {0} when build TitanOpponentPetInfo.",
                        infos[i].GetType().ToString()));

                byte key = VariableCode.Encode(infos[i] as string);
                object value = infos[i + 1];

                // A List<int> passed in is converted here, so it is sent as an int[].
                if (value is List<int>)
                    value = (value as List<int>).ToArray();

                if (value is bool || value is byte || value is short || value is ushort || value is int
                    || value is uint || value is float || value is string
                    || value is byte[] || value is short[] || value is ushort[]
                    || value is int[] || value is uint[] || value is float[] || value is string[])
                {
                }
                else
                    throw new Exception(
                        String.Format("Invalid TitanOpponentPetInfo value type {0} for {1}"
                        , value.GetType().ToString(), key));

                size += 1;
                size += MessageCore.GetValueObjectBuildLength(new object[] { value });
                infosDic.Add(key, value);
            }
            var data = new byte[size];
            int oft = 0;
            foreach (var pair in infosDic)
            {
                System.Buffer.BlockCopy(new byte[] { pair.Key }, 0, data, oft, 1); oft += 1;
                oft = MessageCore.BuildValueObject(pair.Value, data, oft);
            }
            return MessageCore.Instance.BuildWithCode(typeof(TitanOpponentPetInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<string, object> infosDic = new Dictionary<string, object>();

            // The loop reads key bytes and values until the payload ends. A key byte that appears
            // twice makes infosDic.Add throw.
            while (oft < data.Length)
            {
                byte key = data[oft]; oft += 1;
                object value = MessageCore.UnpackValueObject(data, ref oft);
                infosDic.Add(VariableCode.Decode(key), value);
            }

            return new object[] { infosDic };
        }

    }

    //服务器端->客户端 : 巨神兵对手的女神信息
    public static class TitanOpponentGoddessInfo
    {
        //构建消息
        public static byte[] Build(params object[] infos)
        {
            // The same name/value pair encoding and type checks as the other opponent info
            // messages apply here.
            int size = 0;
            Dictionary<byte, object> infosDic = new Dictionary<byte, object>();
            for (int i = 0; i < infos.Length; i += 2)
            {
                if (!(infos[i] is string))
                    throw new Exception(
                        String.Format("Invalid key type {0} when build TitanOpponentGoddessInfo.",
                        infos[i].GetType().ToString()));

                byte key = VariableCode.Encode(infos[i] as string);
                object value = infos[i + 1];

                if (value is List<int>)
                    value = (value as List<int>).ToArray();

                if (value is bool || value is byte || value is short || value is ushort || value is int
                    || value is uint || value is float || value is string
                    || value is byte[] || value is short[] || value is ushort[]
                    || value is int[] || value is uint[] || value is float[] || value is string[])
                {
                }
                else
                    throw new Exception(
                        String.Format("Invalid TitanOpponentGoddessInfo value type {0} for {1}"
                        , value.GetType().ToString(), key));
                //key type, value type, value
                size += 1;
                size += MessageCore.GetValueObjectBuildLength(new object[] { value });
                infosDic.Add(key, value);
            }
            var data = new byte[size];
            int oft = 0;
            foreach (var pair in infosDic)
            {
                System.Buffer.BlockCopy(new byte[] { pair.Key }, 0, data, oft, 1); oft += 1;
                oft = MessageCore.BuildValueObject(pair.Value, data, oft);
            }
            return MessageCore.Instance.BuildWithCode(typeof(TitanOpponentGoddessInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<string, object> infosDic = new Dictionary<string, object>();

            // The loop decodes key and value pairs until the array ends, mirroring the two loops
            // in Build.
            while (oft < data.Length)
            {
                byte key = data[oft]; oft += 1;
                object value = MessageCore.UnpackValueObject(data, ref oft);
                infosDic.Add(VariableCode.Decode(key), value);
            }

            return new object[] { infosDic };
        }
    }

    //服务端->客户端 ： 巨神兵阵容
    public static class FormationForTitan
    {
        //构建消息
        public static byte[] Build(Dictionary<string, int> heroFormation)
        {
            // This uses the same uid-plus-position-byte layout as
            // TitanOpponentFormationForPVPGuard, with the size summed over all keys first.
            int size = 0;

            foreach (var uid in heroFormation.Keys)
            {
                size += MessageCore.GetASCIIStringBuildLength(new string[] { uid });
                size += 1;
            }

            byte[] data = new byte[size];
            int oft = 0;

            foreach (var uid in heroFormation.Keys)
            {
                oft = MessageCore.BuildASCIIString(uid, data, oft);
                // A position of -1 is sent as 255 by the byte cast and restored to -1 in Unpack.
                System.Buffer.BlockCopy(new byte[] { (byte)heroFormation[uid] }, 0, data, oft, 1); oft += 1;
            }

            return MessageCore.Instance.BuildWithCode(typeof(FormationForTitan), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<string, int> heroFormation = new Dictionary<string, int>();

            while (oft < data.Length)
            {
                string uid = MessageCore.UnpackASCIIString(data, ref oft);
                // The loop reads a uid, then one position byte, until the payload ends. A repeated
                // uid makes Add throw.
                int pos = data[oft]; if (pos == 255) pos = -1; oft += 1;
                heroFormation.Add(uid, pos);
            }

            return new object[] { heroFormation };
        }
    }

    //客户端->服务端： 切换巨神兵阵容
    public static class ChangeTitanFormation
    {
        //构建消息
        public static byte[] Build(Dictionary<string, int> formationChangeInfo)
        {
            int size = 0;

            foreach (var uid in formationChangeInfo.Keys)
            {
                // Each uid and its one-byte position are sized here, so the buffer exactly fits
                // the second loop's writes.
                size += MessageCore.GetASCIIStringBuildLength(new string[] { uid });
                size += 1;
            }

            byte[] data = new byte[size];
            int oft = 0;

            foreach (var uid in formationChangeInfo.Keys)
            {
                oft = MessageCore.BuildASCIIString(uid, data, oft);
                System.Buffer.BlockCopy(new byte[] { (byte)formationChangeInfo[uid] }, 0, data, oft, 1); oft += 1;
            }

            return MessageCore.Instance.BuildWithCode(typeof(ChangeTitanFormation), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<string, int> formationChangeInfo = new Dictionary<string, int>();

            while (oft < data.Length)
            {
                string uid = MessageCore.UnpackASCIIString(data, ref oft);
                // As in the other formation messages, the byte 255 decodes to -1.
                int pos = data[oft]; if (pos == 255) pos = -1; oft += 1;
                formationChangeInfo.Add(uid, pos);
            }

            return new object[] { formationChangeInfo };
        }
    }

    //服务端 -> 客户端： 应用巨神兵阵容成功
    public static class ChangeTitanFormationSucceeded
    {
        //构建消息
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ChangeTitanFormationSucceeded), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    //服务端 -> 客户端： 应用巨神兵阵容失败
    public static class ChangeTitanFormationFailed
    {
        //构建消息
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ChangeTitanFormationFailed), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    //服务端->客户端 巨神兵消耗信息
    public static class TitanConsumeInfo
    {
        //构建消息
        public static byte[] Build( string uid , SolriVio.Base.TitanConsumeInfo consumeInfo)
        {
            // The payload is the uid string, then Rage and LostHp as two four-byte ints, then
            // Alive as one byte, so the fixed part after the uid is 9 bytes.
            int size = MessageCore.GetASCIIStringBuildLength( new string[] { uid }) + 4 + 4 + 1;

            var data = new byte[size];

            int oft = 0;
            oft = MessageCore.BuildASCIIString(uid, data, oft); 
            // Both ints are copied in one BlockCopy from a two-element int[], Rage first and
            // LostHp second, matching the read order in Unpack.
            System.Buffer.BlockCopy(new int[] { consumeInfo.Rage , consumeInfo.LostHp }, 0, data, oft, 4 + 4); oft += 4 + 4;
            System.Buffer.BlockCopy(new bool[] { consumeInfo.Alive }, 0, data, oft, 1); oft += 1;

            // Inside SolriVio.Message the simple name TitanConsumeInfo resolves to this message
            // class. The data type therefore has to be spelled SolriVio.Base.TitanConsumeInfo.
            return MessageCore.Instance.BuildWithCode(typeof(TitanConsumeInfo) , data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;

            string uid = MessageCore.UnpackASCIIString(data, ref oft);
            int rage = BitConverter.ToInt32(data , oft); oft += 4;
            int lostHp = BitConverter.ToInt32(data, oft); oft += 4;
            bool alive = BitConverter.ToBoolean(data, oft); oft += 1;

            // The three decoded fields are packed back into a new SolriVio.Base.TitanConsumeInfo
            // and returned after the uid.
            SolriVio.Base.TitanConsumeInfo consumeInfo 
                = new SolriVio.Base.TitanConsumeInfo() { Rage = rage, LostHp = lostHp, Alive = alive };

            return new object[] { uid, consumeInfo };
        }
    }

    //服务端->客户端： 巨神兵对手彩果消耗信息
    public static class TitanOpponentConsumeInfo
    {
        //构建消息
        public static byte[] Build(string uid, SolriVio.Base.TitanConsumeInfo consumeInfo)
        {
            // This uses the same uid-plus-9-byte layout as TitanConsumeInfo, sent under this
            // message type.
            int size = MessageCore.GetASCIIStringBuildLength(new string[] { uid }) + 4 + 4 +1;

            var data = new byte[size];

            int oft = 0;
            oft = MessageCore.BuildASCIIString(uid, data, oft);
            System.Buffer.BlockCopy(new int[] { consumeInfo.Rage, consumeInfo.LostHp }, 0, data, oft, 4 + 4); oft += 4 + 4;
            System.Buffer.BlockCopy(new bool[] {consumeInfo.Alive }, 0, data, oft, 1); oft += 1;

            return MessageCore.Instance.BuildWithCode(typeof(TitanOpponentConsumeInfo), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;

            string uid = MessageCore.UnpackASCIIString(data, ref oft);
            int rage = BitConverter.ToInt32(data, oft); oft += 4;
            int lostHp = BitConverter.ToInt32(data, oft); oft += 4;
            bool alive = BitConverter.ToBoolean(data, oft); oft += 1;

            SolriVio.Base.TitanConsumeInfo consumeInfo
                = new SolriVio.Base.TitanConsumeInfo() { Rage = rage, LostHp = lostHp, Alive = alive };

            return new object[] { uid, consumeInfo };
        }
    }

    //服务端(->客户端): 重置巨神兵等级和巨神兵性能
    public static class ResetTitanProgress
    {
        //构建消息
        public static byte[] Build()
        {
            // The payload is empty, so the reset is signalled by the message code alone.
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(ResetTitanProgress), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    /// <summary>
    /// This message carries no payload. Build sends only the message code for this type, and Unpack
    /// returns an empty array.
    /// </summary>
    public static class TitanInfoEnd
    {
        //构建消息
        public static byte[] Build()
        {
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(TitanInfoEnd), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    //客户端 -> 服务端: 客户端巨神兵战斗模拟结果
    public static class VerifyTitanCombatResult
    {
        //构建消息
        //步骤 , 战斗结果 , 攻队死亡数 , 守队死亡数 ,巨神兵战斗回合数, {队伍ID(APSID) + 怒气 + 剩余血量 + 存活情况}*(攻队数量+守队数量)
        public static byte[] Build(int step , int result , int attackerDeathCount 
            , int defenderDeathCount , int lastRound
            , Dictionary<string , SolriVio.Base.TitanConsumeInfo> consumeInfos)
        {
            // Five fixed bytes hold step, result, both death counts and lastRound, then each entry
            // adds its uid string plus 9 bytes. With two entries whose strings take s1 and s2
            // bytes, the size is 5 + s1 + 9 + s2 + 9.
            int size = 5;

            foreach (var uid in consumeInfos.Keys)
                size += MessageCore.GetASCIIStringBuildLength(new string[] { uid }) + (4 + 4) + 1;

            byte[] data = new byte[size];

            int oft = 0;

            // Each header field is cast to a single byte, so all five must lie in 0 to 255 to
            // arrive unchanged. Unpack reads them back as non-negative ints.
            System.Buffer.BlockCopy(new byte[]{ (byte)step,(byte)result, (byte)attackerDeathCount, (byte)defenderDeathCount
                , (byte)lastRound}, 0, data, oft, 5); oft += 5;

            foreach (var uid in consumeInfos.Keys)
            {
                // The entries carry no count, so Unpack reads them until the payload ends. That
                // works only because the header is exactly the five bytes written above.
                oft = MessageCore.BuildASCIIString(uid , data, oft);
                System.Buffer.BlockCopy(new int[] { consumeInfos[uid].Rage , consumeInfos[uid].LostHp }
                    , 0, data, oft, 4 + 4); oft += 4 + 4;
                System.Buffer.BlockCopy(new bool[] { consumeInfos[uid].Alive }, 0, data, oft, 1); oft += 1;
            }

            return MessageCore.Instance.BuildWithCode(typeof(VerifyTitanCombatResult), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;

            int step = data[oft]; oft += 1;
            int result = data[oft]; oft += 1;
            int attackerDeathCount = data[oft]; oft += 1;
            int defenderDeathCount = data[oft]; oft += 1;
            int lastRound = data[oft]; oft += 1;

            Dictionary<string , SolriVio.Base.TitanConsumeInfo> consumeInfos = new Dictionary<string , SolriVio.Base.TitanConsumeInfo>();

            // Each iteration consumes a uid and 9 bytes. A repeated uid in the payload would make
            // consumeInfos.Add throw.
            while (oft < data.Length)
            {
                string uid = MessageCore.UnpackASCIIString(data, ref oft);
                int rage = BitConverter.ToInt32(data, oft); oft += 4;
                int lostHp = BitConverter.ToInt32(data, oft); oft += 4;
                bool alive = BitConverter.ToBoolean(data, oft); oft += 1;
                var consumeInfo = new SolriVio.Base.TitanConsumeInfo() { Rage = rage, LostHp = lostHp, Alive = alive };
                consumeInfos.Add(uid, consumeInfo);
            }
            // The return order follows the header order, with the consumption map last.
            return new object[] {step, result , attackerDeathCount , defenderDeathCount , lastRound , consumeInfos };
        }
    }

    //服务端-> 客户端:巨神兵模拟数据验证结果
    public static class TitanCombatVerifyResult
    {
        //构建消息
        public static byte[] Build(bool success)
        {
            int size = 0;

            size += 1;

            byte[] data = new byte[size];

            // success is stored as byte 1 or 0, and ToBoolean in Unpack reads any nonzero byte as
            // true.
            System.Buffer.BlockCopy(new bool[] { success}, 0, data, 0, 1);

            return MessageCore.Instance.BuildWithCode(typeof(TitanCombatVerifyResult), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;

            bool success = BitConverter.ToBoolean(data, oft); oft += 1;

            return new object[] { success };
        }
    }

    //客户端-> 服务端: 请求巨神兵副本队伍
    public static class RequestFormationForMission
    {
        //构建消息
        public static byte[] Build()
        {
            // The payload is empty, and the request is identified by the message code alone.
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(RequestFormationForMission), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    //服务器-> 客户端: 巨神兵副本队伍发送结束
    public static class FormationForMissionEnd
    {
        //构建消息
        public static byte[] Build()
        {
            // The payload is empty, and the message type alone marks the end of the formation
            // data.
            byte[] data = new byte[0];
            return MessageCore.Instance.BuildWithCode(typeof(FormationForMissionEnd), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    //服务端->客户端: 巨神兵副本队伍
    public static class FormationForMission
    {
        //构建消息
        public static byte[] Build(Dictionary<string, int> heroFormation)
        {
            // This uses the same uid-plus-position-byte layout as the other formation messages,
            // with the total size summed before allocation.
            int size = 0;

            foreach (var uid in heroFormation.Keys)
            {
                size += MessageCore.GetASCIIStringBuildLength(new string[] { uid });
                size += 1;
            }

            byte[] data = new byte[size];
            int oft = 0;

            foreach (var uid in heroFormation.Keys)
            {
                oft = MessageCore.BuildASCIIString(uid, data, oft);
                System.Buffer.BlockCopy(new byte[] { (byte)heroFormation[uid] }, 0, data, oft, 1); oft += 1;
            }

            return MessageCore.Instance.BuildWithCode(typeof(FormationForMission), data);
        }

        //解析消息字节， 返回消息数组
        public static object[] Unpack(byte[] data)
        {
            int oft = 0;
            Dictionary<string, int> heroFormation = new Dictionary<string, int>();

            while (oft < data.Length)
            {
                string uid = MessageCore.UnpackASCIIString(data, ref oft);
                // The byte 255 is read back as -1, matching the byte cast of -1 in Build.
                int pos = data[oft]; if (pos == 255) pos = -1; oft += 1;
                heroFormation.Add(uid, pos);
            }

            return new object[] { heroFormation };
        }
    }
}
