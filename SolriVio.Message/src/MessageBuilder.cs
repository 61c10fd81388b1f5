/*
 * Encodes and decodes game messages as byte payloads, one static class per message, each with a
 * Build and an Unpack method. Build sums the exact payload length, allocates the array once,
 * writes the fields in a fixed order with a running offset, and passes the payload and its own
 * class Type to MessageCore.Instance.BuildWithCode. Unpack reads the same fields in the same order
 * from offset 0 and returns them boxed in an object array. The field order and widths in a Build
 * and its Unpack must therefore change together. Multi-byte numbers use Buffer.BlockCopy and
 * BitConverter, which both follow the host byte order. Strings use the MessageCore ASCII helpers
 * or a 16-bit byte-count prefix followed by UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
	/// <summary>
    /// 闯关胜利，请求扫荡自动刷怪的结果
    /// </summary>
	public static class CleanUpEliteMissionResult
	{
		/// <summary>
		/// The payload is mission and times as two 4-byte ints, then the prop reward block, then
		/// the item reward block. The sizes and encodings of the two blocks come from the
		/// MessageCore helpers.
		/// </summary>
		public static byte[] Build(int mission, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
		{
			int length = 0;
			length += sizeof(int);
			length += sizeof(int);

			// Each length helper must report exactly as many bytes as its matching Build helper
			// writes. If it reports fewer, the later writes run past the array; if it reports
			// more, trailing zero bytes are left.
			length += MessageCore.GetPropRewardsBuildLength(propRewards);
			length += MessageCore.GetItemRewardsBuildLength(itemRewards);

			byte[] data = new byte[length];
			int offset = 0;
			// A single BlockCopy of 8 bytes from an int[2] writes mission into bytes 0–3 and times
			// into bytes 4–7.
			Buffer.BlockCopy(new int[] { mission, times }, 0, data, offset, 4 + 4);
			offset += 4 + 4;

			// BuildPropRewards and BuildItemRewards each return the offset just past what they
			// wrote, so the item block starts where the prop block ends.
			offset = MessageCore.BuildPropRewards(propRewards, data, offset);
			offset = MessageCore.BuildItemRewards(itemRewards, data, offset);

			return MessageCore.Instance.BuildWithCode(typeof(CleanUpEliteMissionResult), data);
		}

		/// <summary>
		/// Reads the layout that Build writes. The reward helpers advance offset by ref, so the
		/// item block is read from where the prop block stopped.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int mission = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			int times = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			Dictionary<RewardType, int> propRewards = MessageCore.UnpackPropRewards(data, ref offset);
			Dictionary<int, int> itemRewards = MessageCore.UnpackItemRewards(data, ref offset);

			// The boxed values come back in wire order: mission, times, prop rewards, item
			// rewards.
			return new object[] { mission, times, propRewards, itemRewards };
		}
	}

	/// <summary>
    /// 闯关扫荡自动刷怪，请求验证
    /// </summary>
	public static class CleanUpEliteMission
	{
		/// <summary>
		/// The payload is a fixed 8 bytes, with stage in bytes 0–3 and times in bytes 4–7.
		/// </summary>
		public static byte[] Build(int stage, int times)
		{
			int length = 4 + 4;
			byte[] data = new byte[length];
			Buffer.BlockCopy(new int[] { stage, times }, 0, data, 0, 4 + 4);

			return MessageCore.Instance.BuildWithCode(typeof(CleanUpEliteMission), data);
		}

		/// <summary>
		/// If the payload is shorter than 8 bytes, one of the BitConverter.ToInt32 calls throws
		/// instead of returning partial values.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int stage = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			int times = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			return new object[] { stage, times };
		}
	}

	/// <summary>
	/// 验证战斗结果
	/// </summary>
	public static class VerifyMissionCombatResult
	{
		/// <summary>
		/// The payload is six one-byte fields, then one entry per rage item: an ASCII string key
		/// followed by a 4-byte int value. No entry count is written; the reader relies on the
		/// payload length instead.
		/// </summary>
		public static byte[] Build(int mission, int step, int result, int attackerDeathCount, int defenderDeathCount, int lastRound, Dictionary<string, int> missionRages)
		{
			// The 6 covers the leading one-byte fields. Each dictionary entry then adds its
			// encoded key length plus 4, so two entries with 3-byte encoded keys give 6 + 7 + 7 =
			// 20 bytes.
			int length = 6;
			foreach (var rage in missionRages)
			{
				length += MessageCore.GetASCIIStringBuildLength(rage.Key);
				length += sizeof(int);
			}

			byte[] data = new byte[length];
			int offset = 0;

			// Casting to byte keeps only the low 8 bits, so each value must be in 0–255 to read
			// back unchanged. For example, 300 is sent and read back as 44, and -1 comes back as
			// 255.
			Buffer.BlockCopy(new byte[] {
				(byte)mission,
				(byte)step,
				(byte)result,
				(byte)attackerDeathCount,
				(byte)defenderDeathCount,
				(byte)lastRound,
			}, 0, data, offset, 6);
			offset += 6;

			// This loop enumerates the same dictionary as the length loop, so the bytes written
			// match the bytes counted. Entries reach the wire in the dictionary's enumeration
			// order.
			foreach (var rage in missionRages)
			{
				offset = MessageCore.BuildASCIIString(rage.Key, data, offset);
				Buffer.BlockCopy(new int[] { rage.Value }, 0, data, offset, 4);
				offset += 4;
			}

			return MessageCore.Instance.BuildWithCode(typeof(VerifyMissionCombatResult), data);
		}

		/// <summary>
		/// Each of the first six bytes comes back as an unsigned int in 0–255, so negative values
		/// passed to Build do not survive.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int mission = (int)data[offset];
			offset++;

			int step = (int)data[offset];
			offset++;

			int result = (int)data[offset];
			offset++;

			int attackDeathCount = (int)data[offset];
			offset++;

			int defenceDeathCount = (int)data[offset];
			offset++;

			int lastRound = (int)data[offset];
			offset++;

			Dictionary<string, int> missionRages = new Dictionary<string, int>();
			// Entries are read until the payload is used up. A 6-byte payload yields an empty
			// dictionary. A truncated final entry makes a read throw, and a repeated key makes
			// Dictionary.Add throw ArgumentException.
			while (offset < data.Length)
			{
				string key = MessageCore.UnpackASCIIString(data, ref offset);
				int value = BitConverter.ToInt32(data, offset);
				offset += sizeof(int);
				missionRages.Add(key, value);
			}

			return new object[] { mission, step, result, attackDeathCount, defenceDeathCount, lastRound, missionRages };
		}
	}

	/// <summary>
	/// 验证战斗正确性
	/// </summary>
	public static class MissionCombatVerifyResult
	{
		/// <summary>
		/// The payload is one byte, because sizeof(bool) is 1 and a BlockCopy from a bool[] writes
		/// 1 for true and 0 for false.
		/// </summary>
		public static byte[] Build(bool success)
		{
			int length = 0;
			length += sizeof(bool);
			byte[] data = new byte[length];
			Buffer.BlockCopy(new bool[] { success }, 0, data, 0, sizeof(bool));

			return MessageCore.Instance.BuildWithCode(typeof(MissionCombatVerifyResult), data);
		}

		/// <summary>
		/// BitConverter.ToBoolean treats any nonzero byte as true, not only 1.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			bool success = BitConverter.ToBoolean(data, offset);
			offset += sizeof(bool);

			return new object[] { success };
		}
	}

	/// <summary>
	/// 验证精英野怪战斗结果
	/// </summary>
	public static class VerifyEliteMissionCombatResult
	{
		/// <summary>
		/// The four values are each narrowed to one byte, giving a 4-byte payload; each must be in
		/// 0–255 to round-trip.
		/// </summary>
		public static byte[] Build(int stage, int result, int count, int round)
		{
			int length = 4;
			byte[] data = new byte[length];
			int offset = 0;

			// This is the only block written, so offset is never advanced.
			Buffer.BlockCopy(new byte[] {
				(byte)stage,
				(byte)result,
				(byte)count,
				(byte)round,
			}, 0, data, offset, 4);

			return MessageCore.Instance.BuildWithCode(typeof(VerifyEliteMissionCombatResult), data);
		}

		/// <summary>
		/// Reads the four bytes in Build's order, each returned as an unsigned int in 0–255.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int stage = (int)data[offset];
			offset++;

			int result = (int)data[offset];
			offset++;

			int count = (int)data[offset];
			offset++;

			int round = (int)data[offset];
			offset++;

			return new object[] { stage, result, count, round };
		}
	}

	/// <summary>
	/// 验证精英野怪战斗正确性
	/// </summary>
	public static class EliteMissionCombatVerifyResult
	{
		/// <summary>
		/// Same one-byte layout as MissionCombatVerifyResult, written with a literal length of 1 in
		/// place of sizeof(bool).
		/// </summary>
		public static byte[] Build(bool success)
		{
			int length = 1;
			byte[] data = new byte[length];
			Buffer.BlockCopy(new bool[] { success }, 0, data, 0, 1);

			return MessageCore.Instance.BuildWithCode(typeof(EliteMissionCombatVerifyResult), data);
		}

		/// <summary>
		/// Any nonzero first byte decodes as true.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			bool success = BitConverter.ToBoolean(data, offset);
			offset++;

			return new object[] { success };
		}
	}
	
	/// <summary>
	/// 验证探险战斗结果
	/// </summary>
	public static class VerifyExpeditionCombatResult
	{
		/// <summary>
		/// Same four single-byte layout as VerifyEliteMissionCombatResult, with step in the first
		/// byte in place of stage.
		/// </summary>
		public static byte[] Build(int step, int result, int count, int round)
		{
			int length = 4;
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(new byte[] {
				(byte)step,
				(byte)result,
				(byte)count,
				(byte)round,
			}, 0, data, offset, 4);

			return MessageCore.Instance.BuildWithCode(typeof(VerifyExpeditionCombatResult), data);
		}

		/// <summary>
		/// Each byte comes back as an int in 0–255, so a negative step or count passed to Build
		/// reads back as its low byte; for example, -1 reads back as 255.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int step = (int)data[offset];
			offset++;

			int result = (int)data[offset];
			offset++;

			int count = (int)data[offset];
			offset++;

			int round = (int)data[offset];
			offset++;

			return new object[] { step, result, count, round };
		}
	}

	/// <summary>
	/// 验探险战斗正确性
	/// </summary>
	public static class ExpeditionCombatVerifyResult
	{
		/// <summary>
		/// One byte: 1 for true, 0 for false.
		/// </summary>
		public static byte[] Build(bool success)
		{
			int length = 0;
			length += sizeof(bool);
			byte[] data = new byte[length];
			Buffer.BlockCopy(new bool[] { success }, 0, data, 0, sizeof(bool));

			return MessageCore.Instance.BuildWithCode(typeof(ExpeditionCombatVerifyResult), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			bool success = BitConverter.ToBoolean(data, offset);
			offset += sizeof(bool);

			return new object[] { success };
		}
	}
	
	/// <summary>
	/// 验证火龙战斗结果
	/// </summary>
	public static class VerifyDragonCombatResult
	{
		/// <summary>
		/// Unlike the elite and expedition variants, these values keep their full 32-bit width. The
		/// 12-byte payload holds result at bytes 0–3, attackDeathCount at 4–7 and round at 8–11.
		/// </summary>
		public static byte[] Build(int result, int attackDeathCount, int round)
		{
			int length = 12;
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(new int[] {
				result,
				attackDeathCount,
				round
			}, 0, data, offset, 12);

			return MessageCore.Instance.BuildWithCode(typeof(VerifyDragonCombatResult), data);
		}

		/// <summary>
		/// Reads the three ints back at offsets 0, 4 and 8. A payload shorter than 12 bytes makes a
		/// read throw.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int result = BitConverter.ToInt32(data, offset); offset += sizeof(int);
			int attackDeathCount = BitConverter.ToInt32(data, offset); offset += sizeof(int);
			int round = BitConverter.ToInt32(data, offset); offset += sizeof(int);

			return new object[] { result, attackDeathCount, round };
		}
	}

	/// <summary>
	/// 验火龙战斗正确性
	/// </summary>
	public static class DragonCombatVerifyResult
	{
		/// <summary>
		/// One-byte payload from the bool, as in the other verify-result messages.
		/// </summary>
		public static byte[] Build(bool success)
		{
			int length = 0;
			length += sizeof(bool);
			byte[] data = new byte[length];
			Buffer.BlockCopy(new bool[] { success }, 0, data, 0, sizeof(bool));

			return MessageCore.Instance.BuildWithCode(typeof(DragonCombatVerifyResult), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			bool success = BitConverter.ToBoolean(data, offset);
			offset += sizeof(bool);

			return new object[] { success };
		}
	}
	
	/// <summary>
	/// 验证神之试炼战斗结果
	/// </summary>
	public static class VerifyGodTrialCombatResult
	{
		/// <summary>
		/// The 16-byte payload holds four full ints in this order, so large damage values are not
		/// narrowed.
		/// </summary>
		public static byte[] Build(int result, int damage, int count, int round)
		{
			int length = 16;
			byte[] data = new byte[length];

			Buffer.BlockCopy(new int[] {
				result,
				damage,
				count,
				round
			}, 0, data, 0, 16);

			return MessageCore.Instance.BuildWithCode(typeof(VerifyGodTrialCombatResult), data);
		}

		/// <summary>
		/// Reads four ints at offsets 0, 4, 8 and 12, matching Build's order.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int result = BitConverter.ToInt32(data, offset); offset += sizeof(int);
			int damage = BitConverter.ToInt32(data, offset); offset += sizeof(int);
			int count = BitConverter.ToInt32(data, offset); offset += sizeof(int);
			int round = BitConverter.ToInt32(data, offset); offset += sizeof(int);

			return new object[] { result, damage, count, round };
		}
	}

	/// <summary>
	/// 验神之试炼战斗正确性
	/// </summary>
	public static class GodTrialCombatVerifyResult
	{
		/// <summary>
		/// One-byte payload: 1 for true, 0 for false.
		/// </summary>
		public static byte[] Build(bool success)
		{
			int length = 0;
			length += sizeof(bool);
			byte[] data = new byte[length];
			Buffer.BlockCopy(new bool[] { success }, 0, data, 0, sizeof(bool));

			return MessageCore.Instance.BuildWithCode(typeof(GodTrialCombatVerifyResult), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			bool success = BitConverter.ToBoolean(data, offset);
			offset += sizeof(bool);

			return new object[] { success };
		}
	}

	/// <summary>
	/// 创建角色结果
	/// </summary>
	public static class CreateCharacterResult
	{
		/// <summary>
		/// The enum is sent as its underlying int value in 4 bytes.
		/// </summary>
		public static byte[] Build(CreateCharacterErrorCode result)
		{
			int length = 4;
			byte[] data = new byte[length];
			Buffer.BlockCopy(new int[] { (int)result }, 0, data, 0, 4);

			return MessageCore.Instance.BuildWithCode(typeof(CreateCharacterResult), data);
		}

		/// <summary>
		/// The int is cast back to the enum without a range check, so a value with no named member
		/// still yields a CreateCharacterErrorCode holding that number.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			CreateCharacterErrorCode result = (CreateCharacterErrorCode)BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			return new object[] { result };
		}
	}
	
	/// <summary>
	/// 请求奴隶
	/// </summary>
	public static class RequestSlaves
	{
		/// <summary>
		/// The payload is empty; the message is identified only by the Type passed to
		/// BuildWithCode.
		/// </summary>
		public static byte[] Build()
		{
			byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(RequestSlaves), data);
		}

		/// <summary>
		/// There are no fields, so data is not read and an empty array is returned.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}

	/// <summary>
	/// 请求候选奴隶
	/// </summary>
	public static class RequestCandidateSlaves
	{
		/// <summary>
		/// Same empty payload as RequestSlaves; only the Type differs.
		/// </summary>
		public static byte[] Build()
		{
			byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(RequestCandidateSlaves), data);
		}

		/// <summary>
		/// Ignores data and returns no values.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}

	/// <summary>
	/// 请求抢夺的奴隶
	/// </summary>
	public static class RequestRobSlaves
	{
		/// <summary>
		/// Sends no fields; the Type alone marks the request.
		/// </summary>
		public static byte[] Build()
		{
			byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(RequestRobSlaves), data);
		}

		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}

	/// <summary>
	/// 请求刷新抓捕奴隶
	/// </summary>
	public static class RefreshCandidateSlaves
	{
		/// <summary>
		/// Sends no fields; the Type alone marks the request.
		/// </summary>
		public static byte[] Build()
		{
			byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(RefreshCandidateSlaves), data);
		}

		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}

	/// <summary>
	/// 请求刷新抢夺奴隶
	/// </summary>
	public static class RefreshRobSlaves
	{
		/// <summary>
		/// Sends no fields; the Type alone marks the request.
		/// </summary>
		public static byte[] Build()
		{
			byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(RefreshRobSlaves), data);
		}

		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}

	/// <summary>
	/// 奴隶的属性
	/// </summary>
	public static class SlaveAttribute
	{
		/// <summary>
		/// Wire order is a 1-byte slaveIndex, the UID through the ASCII helper, a 2-byte name byte
		/// count, the UTF-8 name bytes, a 4-byte level and a 4-byte uint surface. The length terms
		/// are summed in a different order than the fields are written, but only the total matters.
		/// </summary>
		public static byte[] Build(int slaveIndex, string UID, string name, int level, uint surface)
		{
			// The prefix holds the UTF-8 byte count, not name.Length. For example, a two-character
			// name whose characters each take 3 UTF-8 bytes needs 6 bytes, so the prefix is 6.
			int nameLength = System.Text.Encoding.UTF8.GetByteCount(name);
			int length = 0;
			length += MessageCore.GetASCIIStringBuildLength(UID);
			length += sizeof(byte);
			length += sizeof(short) + nameLength;
			length += sizeof(int); // level
			length += sizeof(uint); // surface

			byte[] data = new byte[length];
			int offset = 0;

			// slaveIndex is narrowed to one byte, so indexes must be in 0–255.
			Buffer.BlockCopy(
				new byte[] { (byte)slaveIndex },
				0,
				data,
				offset,
				sizeof(byte));
			offset += sizeof(byte);

			offset = MessageCore.BuildASCIIString(UID, data, offset);
			
			// The count is narrowed to short, so the prefix matches the name only while its UTF-8
			// form is at most 32767 bytes.
			Buffer.BlockCopy(
				new short[] { (short)nameLength },
				0,
				data,
				offset,
				sizeof(short));
			offset += sizeof(short);

			// Encodes the whole string; this writes exactly nameLength bytes, because that count
			// was measured on the same string.
			System.Text.Encoding.UTF8.GetBytes(name, 0, name.Length, data, offset);
			offset += nameLength;

			Buffer.BlockCopy(
				new int[] { level },
				0,
				data,
				offset,
				sizeof(int));
			offset += sizeof(int);

			// surface is the last field, so offset is not advanced afterwards.
			Buffer.BlockCopy(
				new uint[] { surface },
				0,
				data,
				offset,
				sizeof(uint));

			return MessageCore.Instance.BuildWithCode(typeof(SlaveAttribute), data);
		}

		/// <summary>
		/// Reads the fields in Build's order. The name is decoded from exactly the number of bytes
		/// given by the 2-byte prefix, so the level read lands right after it.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int slaveIndex = (int)data[offset];
			offset++;

			// UnpackASCIIString advances offset by ref past the UID, so the name prefix is read
			// from the correct position.
			string uid = MessageCore.UnpackASCIIString(data, ref offset);
			
			short nameLength = BitConverter.ToInt16(data, offset);
			offset += sizeof(short);
			string name = System.Text.Encoding.UTF8.GetString(data, offset, nameLength);
			offset += nameLength;

			int level = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			uint surface = BitConverter.ToUInt32(data, offset);
			offset += sizeof(uint);

			return new object[] { slaveIndex, uid, name, level, surface };
		}
	}

	/// <summary>
	/// 候选奴隶的属性
	/// </summary>
	public static class CandidateSlaveAttribute
	{
		/// <summary>
		/// Same layout as SlaveAttribute, with a 4-byte force inserted between level and surface.
		/// </summary>
		public static byte[] Build(int slaveIndex, string UID, string name, int level, int force, uint surface)
		{
			int nameLength = System.Text.Encoding.UTF8.GetByteCount(name);
			int length = 0;
			length += MessageCore.GetASCIIStringBuildLength(UID);
			length += sizeof(byte);
			length += sizeof(short) + nameLength;
			length += sizeof(int); // level
			length += sizeof(int); // force
			length += sizeof(uint); // surface

			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)slaveIndex },
				0,
				data,
				offset,
				sizeof(byte));
			offset += sizeof(byte);

			offset = MessageCore.BuildASCIIString(UID, data, offset);
			
			Buffer.BlockCopy(
				new short[] { (short)nameLength },
				0,
				data,
				offset,
				sizeof(short));
			offset += sizeof(short);

			System.Text.Encoding.UTF8.GetBytes(name, 0, name.Length, data, offset);
			offset += nameLength;

			// level and force go out together from an int[2]: 8 bytes, with level first.
			Buffer.BlockCopy(
				new int[] { level, force },
				0,
				data,
				offset,
				sizeof(int) + sizeof(int));
			offset += sizeof(int) + sizeof(int);

			Buffer.BlockCopy(
				new uint[] { surface },
				0,
				data,
				offset,
				sizeof(uint));

			return MessageCore.Instance.BuildWithCode(typeof(CandidateSlaveAttribute), data);
		}

		/// <summary>
		/// Reads in Build's order: index byte, UID, prefixed UTF-8 name, level, force, then
		/// surface.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int slaveIndex = (int)data[offset];
			offset++;

			string uid = MessageCore.UnpackASCIIString(data, ref offset);
			
			short nameLength = BitConverter.ToInt16(data, offset);
			offset += sizeof(short);
			string name = System.Text.Encoding.UTF8.GetString(data, offset, nameLength);
			offset += nameLength;

			int level = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			int force = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			uint surface = BitConverter.ToUInt32(data, offset);
			offset += sizeof(uint);

			return new object[] { slaveIndex, uid, name, level, force, surface };
		}
	}

	/// <summary>
	/// 抢夺的候选奴隶的属性
	/// </summary>
	public static class RobSlaveAttribute
	{
		/// <summary>
		/// Layout of CandidateSlaveAttribute, followed by a 4-byte robMoney as the final field.
		/// </summary>
		public static byte[] Build(int slaveIndex, string UID, string name, int level, int force, uint surface, int robMoney)
		{
			int nameLength = System.Text.Encoding.UTF8.GetByteCount(name);
			int length = 0;
			length += MessageCore.GetASCIIStringBuildLength(UID);
			length += sizeof(byte);
			length += sizeof(short) + nameLength;
			length += sizeof(int); // level
			length += sizeof(int); // force
			length += sizeof(uint); // surface
			length += sizeof(int); // rob money

			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)slaveIndex },
				0,
				data,
				offset,
				sizeof(byte));
			offset += sizeof(byte);

			offset = MessageCore.BuildASCIIString(UID, data, offset);
			
			Buffer.BlockCopy(
				new short[] { (short)nameLength },
				0,
				data,
				offset,
				sizeof(short));
			offset += sizeof(short);

			System.Text.Encoding.UTF8.GetBytes(name, 0, name.Length, data, offset);
			offset += nameLength;

			Buffer.BlockCopy(
				new int[] { level, force },
				0,
				data,
				offset,
				sizeof(int) + sizeof(int));
			offset += sizeof(int) + sizeof(int);

			// Unlike in the other two attribute messages, surface is followed by another field, so
			// offset must advance here before robMoney is written.
			Buffer.BlockCopy(
				new uint[] { surface },
				0,
				data,
				offset,
				sizeof(uint));
			offset += sizeof(uint);

			Buffer.BlockCopy(
				new int[] { robMoney },
				0,
				data,
				offset,
				sizeof(int));

			return MessageCore.Instance.BuildWithCode(typeof(RobSlaveAttribute), data);
		}

		/// <summary>
		/// robMoney is read last, at the offset left after surface.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int slaveIndex = (int)data[offset];
			offset++;

			string uid = MessageCore.UnpackASCIIString(data, ref offset);
			
			short nameLength = BitConverter.ToInt16(data, offset);
			offset += sizeof(short);
			string name = System.Text.Encoding.UTF8.GetString(data, offset, nameLength);
			offset += nameLength;

			int level = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			int force = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			uint surface = BitConverter.ToUInt32(data, offset);
			offset += sizeof(uint);

			int robMoney = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			// Values in wire order, with robMoney as the seventh element.
			return new object[] { slaveIndex, uid, name, level, force, surface, robMoney };
		}
	}
	
	/// <summary>
	/// 候选奴隶当前拥有者的属性
	/// </summary>
	public static class CandidateSlaveOwnerAttribute
	{
		/// <summary>
		/// The short form sends only slaveIndex and ownerType, in 2 bytes. Unpack stops after these
		/// two bytes unless ownerType equals SlaveOwnerType.Others, so this form suits the other
		/// owner types.
		/// </summary>
		public static byte[] Build(int slaveIndex, int ownerType)
		{
			int length = sizeof(byte) * 2;
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)slaveIndex, (byte)ownerType },
				0,
				data,
				offset,
				sizeof(byte) + sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(CandidateSlaveOwnerAttribute), data);
		}

		/// <summary>
		/// The long form appends a 2-byte UTF-8 name count, the name bytes, the level and the
		/// force. Unpack reads these extra fields only when ownerType equals SlaveOwnerType.Others;
		/// for any other type they are ignored.
		/// </summary>
		public static byte[] Build(int slaveIndex, int ownerType, string ownerName, int ownerLevel, int ownerForce)
		{
			// As in the rob variant, a null name becomes empty and is sent with a 0 prefix.
			if (ownerName == null)
			{
				ownerName = string.Empty;
			}

			// Measured after the null replacement, so an absent name gives a count of 0 and no
			// name bytes.
			int nameByteLength = System.Text.Encoding.UTF8.GetByteCount(ownerName);

			int length = sizeof(byte) * 2;
			length += sizeof(short) + nameByteLength;
			length += sizeof(int); // level
			length += sizeof(int); // force

			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)slaveIndex, (byte)ownerType },
				0,
				data,
				offset,
				sizeof(byte) + sizeof(byte));
			// The two leading bytes have been written; the name prefix starts at byte 2.
			offset += 2;

			Buffer.BlockCopy(
				new short[] { (short)nameByteLength },
				0,
				data,
				offset,
				sizeof(short));
			offset += sizeof(short);

			System.Text.Encoding.UTF8.GetBytes(ownerName, 0, ownerName.Length, data, offset);
			offset += nameByteLength;

			// The level and force are the last 8 bytes, so no offset advance follows.
			Buffer.BlockCopy(
				new int[] { ownerLevel, ownerForce },
				0,
				data,
				offset,
				sizeof(int) + sizeof(int));

			return MessageCore.Instance.BuildWithCode(typeof(CandidateSlaveOwnerAttribute), data);
		}
		
		/// <summary>
		/// Both return paths produce five elements in the same positions. For owners other than
		/// Others, the name is empty and the level and force are 0.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int slaveIndex = (int)data[offset];
			offset++;
			
			int ownerType = (int)data[offset];
			offset++;

			// The choice rests only on the ownerType byte, because the payload carries no length
			// or flag for the optional fields. A 2-byte short-form payload is never read past its
			// end.
			if (ownerType != (int)SlaveOwnerType.Others)
			{
				return new object[] { slaveIndex, ownerType, string.Empty, 0, 0 };
			}

			// From here on, the layout matches the long Build form: prefix, UTF-8 name, level,
			// force.
			short ownerNameLength = BitConverter.ToInt16(data, offset);
			offset += sizeof(short);
			string ownerName = System.Text.Encoding.UTF8.GetString(data, offset, ownerNameLength);
			offset += ownerNameLength;

			int ownerLevel = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			int ownerForce = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			return new object[] { slaveIndex, ownerType, ownerName, ownerLevel, ownerForce };
		}
	}

	/// <summary>
	/// 抢夺的候选奴隶当前拥有者的属性
	/// </summary>
	public static class RobSlaveOwnerAttribute
	{
		/// <summary>
		/// Same 2-byte short form as CandidateSlaveOwnerAttribute.
		/// </summary>
		public static byte[] Build(int slaveIndex, int ownerType)
		{
			int length = sizeof(byte) * 2;
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)slaveIndex, (byte)ownerType },
				0,
				data,
				offset,
				sizeof(byte) + sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(RobSlaveOwnerAttribute), data);
		}

		/// <summary>
		/// Same long-form layout as CandidateSlaveOwnerAttribute, and a null name is likewise sent
		/// as empty with a 0 prefix.
		/// </summary>
		public static byte[] Build(int slaveIndex, int ownerType, string ownerName, int ownerLevel, int ownerForce)
		{
			if (ownerName == null)
			{
				ownerName = string.Empty;
			}
			
			// Counted after the null replacement, so an empty name adds only the 2-byte prefix to
			// the length.
			int nameByteLength = System.Text.Encoding.UTF8.GetByteCount(ownerName);

			int length = sizeof(byte) * 2;
			length += sizeof(short) + nameByteLength;
			length += sizeof(int); // level
			length += sizeof(int); // force

			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)slaveIndex, (byte)ownerType },
				0,
				data,
				offset,
				sizeof(byte) + sizeof(byte));
			offset += 2;

			Buffer.BlockCopy(
				new short[] { (short)nameByteLength },
				0,
				data,
				offset,
				sizeof(short));
			offset += sizeof(short);

			System.Text.Encoding.UTF8.GetBytes(ownerName, 0, ownerName.Length, data, offset);
			offset += nameByteLength;

			Buffer.BlockCopy(
				new int[] { ownerLevel, ownerForce },
				0,
				data,
				offset,
				sizeof(int) + sizeof(int));

			return MessageCore.Instance.BuildWithCode(typeof(RobSlaveOwnerAttribute), data);
		}
		
		/// <summary>
		/// Same decoding as CandidateSlaveOwnerAttribute: only an Others owner carries the name,
		/// level and force.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int slaveIndex = (int)data[offset];
			offset++;
			
			int ownerType = (int)data[offset];
			offset++;

			// Any other owner type returns the empty name and zero level and force without reading
			// further.
			if (ownerType != (int)SlaveOwnerType.Others)
			{
				return new object[] { slaveIndex, ownerType, string.Empty, 0, 0 };
			}

			short ownerNameLength = BitConverter.ToInt16(data, offset);
			offset += sizeof(short);
			string ownerName = System.Text.Encoding.UTF8.GetString(data, offset, ownerNameLength);
			offset += ownerNameLength;

			int ownerLevel = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			int ownerForce = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			return new object[] { slaveIndex, ownerType, ownerName, ownerLevel, ownerForce };
		}
	}

	/// <summary>
	/// 请求抓捕奴隶
	/// </summary>
	public static class StartCaptureSlave
	{
		/// <summary>
		/// The payload is the UID through the ASCII helper, followed by a one-byte slaveIndex and a
		/// one-byte confirm flag.
		/// </summary>
		public static byte[] Build(string slaveUID, int slaveIndex, bool confirm)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID) + sizeof(byte) + sizeof(bool);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
			Buffer.BlockCopy(new byte[] { (byte)slaveIndex }, 0, data, offset, sizeof(byte));
			offset += sizeof(byte);

			// The flag is the last byte, so offset is not advanced.
			Buffer.BlockCopy(new bool[] { confirm }, 0, data, offset, sizeof(bool));

			return MessageCore.Instance.BuildWithCode(typeof(StartCaptureSlave), data);
		}
		
		/// <summary>
		/// The index byte comes back in 0–255, and any nonzero flag byte reads as true.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
			int slavIndex = (int)data[offset];
			offset += sizeof(byte);

			bool confirm = BitConverter.ToBoolean(data, offset);
			offset += sizeof(bool);

			return new object[] { slaveUID, slavIndex, confirm };
		}
	}

	/// <summary>
	/// 请求抢夺奴隶
	/// </summary>
	public static class StartRobSlave
	{
		/// <summary>
		/// Same layout as StartCaptureSlave: UID, index byte, confirm byte.
		/// </summary>
		public static byte[] Build(string slaveUID, int slaveIndex, bool confirm)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID) + sizeof(byte) + sizeof(bool);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
			Buffer.BlockCopy(new byte[] { (byte)slaveIndex }, 0, data, offset, sizeof(byte));
			offset += sizeof(byte);

			Buffer.BlockCopy(new bool[] { confirm }, 0, data, offset, sizeof(bool));

			return MessageCore.Instance.BuildWithCode(typeof(StartRobSlave), data);
		}
		
		/// <summary>
		/// Mirrors StartCaptureSlave's decoding, in the same field order.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
			int slavIndex = (int)data[offset];
			offset += sizeof(byte);

			bool confirm = BitConverter.ToBoolean(data, offset);
			offset += sizeof(bool);

			return new object[] { slaveUID, slavIndex, confirm };
		}
	}

	/// <summary>
	/// 没有奴隶可以捕获了
	/// </summary>
	public static class CaptureSlaveInvalid
	{
		/// <summary>
		/// One-byte payload; an index above 255 keeps only its low 8 bits.
		/// </summary>
		public static byte[] Build(int candidateSlaveIndex)
		{
			int length = sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)candidateSlaveIndex },
				0,
				data,
				offset,
				sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(CaptureSlaveInvalid), data);
		}

		/// <summary>
		/// The index returns as an int in 0–255.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int candidateSlaveIndex = (int)data[offset];
			offset++;

			return new object[] { candidateSlaveIndex };
		}
	}

	/// <summary>
	/// 没有奴隶可以抢了
	/// </summary>
	public static class RobSlaveInvalid
	{
		/// <summary>
		/// One-byte payload with the index narrowed to a byte, the same layout as
		/// CaptureSlaveInvalid.
		/// </summary>
		public static byte[] Build(int robSlaveIndex)
		{
			int length = sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)robSlaveIndex },
				0,
				data,
				offset,
				sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(RobSlaveInvalid), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int robSlaveIndex = (int)data[offset];
			offset++;

			return new object[] { robSlaveIndex };
		}
	}

	/// <summary>
	/// 该奴隶不存在
	/// </summary>
	public static class SlaveIsNone
	{
		/// <summary>
		/// One-byte payload; only the Type passed to BuildWithCode distinguishes it from the other
		/// single-index messages.
		/// </summary>
		public static byte[] Build(int robSlaveIndex)
		{
			int length = sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)robSlaveIndex },
				0,
				data,
				offset,
				sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(SlaveIsNone), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int robSlaveIndex = (int)data[offset];
			offset++;

			return new object[] { robSlaveIndex };
		}
	}
	
	/// <summary>
	/// 奴隶被保护中
	/// </summary>
	public static class SlaveIsUnderProtection
	{
		/// <summary>
		/// One-byte index payload.
		/// </summary>
		public static byte[] Build(int candidateSlaveIndex)
		{
			int length = sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)candidateSlaveIndex },
				0,
				data,
				offset,
				sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(SlaveIsUnderProtection), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int candidateSlaveIndex = (int)data[offset];
			offset++;

			return new object[] { candidateSlaveIndex };
		}
	}

	/// <summary>
	/// 奴隶被保护中
	/// </summary>
	public static class RobSlaveIsUnderProtection
	{
		/// <summary>
		/// One-byte index payload, the same as SlaveIsUnderProtection.
		/// </summary>
		public static byte[] Build(int robSlaveIndex)
		{
			int length = sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)robSlaveIndex },
				0,
				data,
				offset,
				sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(RobSlaveIsUnderProtection), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int robSlaveIndex = (int)data[offset];
			offset++;

			return new object[] { robSlaveIndex };
		}
	}

	/// <summary>
	/// 需要确认抢夺奴隶
	/// </summary>
	public static class RequireConfirmRobSlave
	{
		/// <summary>
		/// One-byte index payload.
		/// </summary>
		public static byte[] Build(int candidateSlaveIndex)
		{
			int length = sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)candidateSlaveIndex },
				0,
				data,
				offset,
				sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(RequireConfirmRobSlave), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int candidateSlaveIndex = (int)data[offset];
			offset++;

			return new object[] { candidateSlaveIndex };
		}
	}

	/// <summary>
	/// 已经有人在抢你了
	/// </summary>
	public static class HasRobSlave
	{
		/// <summary>
		/// One-byte index payload.
		/// </summary>
		public static byte[] Build(int candidateSlaveIndex)
		{
			int length = sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			Buffer.BlockCopy(
				new byte[] { (byte)candidateSlaveIndex },
				0,
				data,
				offset,
				sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(HasRobSlave), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			int candidateSlaveIndex = (int)data[offset];
			offset++;

			return new object[] { candidateSlaveIndex };
		}
	}

	/// <summary>
	/// 抓捕奴隶成功
	/// </summary>
	public static class CaptureSlaveSucceeded
	{
		/// <summary>
		/// The UID through the ASCII helper, then a one-byte slaveIndex as the last field.
		/// </summary>
		public static byte[] Build(string slaveUID, int slaveIndex)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID) + sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
			Buffer.BlockCopy(new byte[] { (byte)slaveIndex }, 0, data, offset, sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(CaptureSlaveSucceeded), data);
		}

		/// <summary>
		/// The index byte sits right after the UID, where UnpackASCIIString leaves offset.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
			int slavIndex = (int)data[offset];
			offset += sizeof(byte);

			return new object[] { slaveUID, slavIndex };
		}
	}

	/// <summary>
	/// 抓捕奴隶失败
	/// </summary>
	public static class CaptureSlaveFailed
	{
		/// <summary>
		/// The payload is only the UID, so its length is exactly what the ASCII helper reports.
		/// </summary>
		public static byte[] Build(string slaveUID)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);

			return MessageCore.Instance.BuildWithCode(typeof(CaptureSlaveFailed), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);

			return new object[] { slaveUID };
		}
	}

	/// <summary>
	/// 抢夺奴隶成功
	/// </summary>
	public static class RobSlaveSucceeded
	{
		/// <summary>
		/// Same layout as CaptureSlaveSucceeded: UID, then index byte.
		/// </summary>
		public static byte[] Build(string slaveUID, int slaveIndex)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID) + sizeof(byte);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
			Buffer.BlockCopy(new byte[] { (byte)slaveIndex }, 0, data, offset, sizeof(byte));

			return MessageCore.Instance.BuildWithCode(typeof(RobSlaveSucceeded), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
			int slavIndex = (int)data[offset];
			offset += sizeof(byte);

			return new object[] { slaveUID, slavIndex };
		}
	}

	/// <summary>
	/// 抢夺奴隶失败
	/// </summary>
	public static class RobSlaveFailed
	{
		/// <summary>
		/// UID-only payload, as in CaptureSlaveFailed.
		/// </summary>
		public static byte[] Build(string slaveUID)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);

			return MessageCore.Instance.BuildWithCode(typeof(RobSlaveFailed), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);

			return new object[] { slaveUID };
		}
	}

	/// <summary>
	/// 请求刷新抓捕奴隶
	/// </summary>
	public static class ResetCandidateSlaves
	{
		/// <summary>
		/// Empty payload, identified only by its Type.
		/// </summary>
		public static byte[] Build()
		{
			byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(ResetCandidateSlaves), data);
		}

		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}

	/// <summary>
	/// 请求刷新可抢夺奴隶
	/// </summary>
	public static class ResetRobSlaves
	{
		/// <summary>
		/// Empty payload, identified only by its Type.
		/// </summary>
		public static byte[] Build()
		{
			byte[] data = new byte[0];

			return MessageCore.Instance.BuildWithCode(typeof(ResetRobSlaves), data);
		}

		public static object[] Unpack(byte[] data)
		{
			return new object[0];
		}
	}

	/// <summary>
	/// 征收奴隶的金钱
	/// </summary>
	public static class HarvestMoneyFromSlave
	{
		/// <summary>
		/// The UID through the ASCII helper, then money as a full 4-byte int, so negative and large
		/// amounts round-trip unchanged.
		/// </summary>
		public static byte[] Build(string slaveUID, int money)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID) + sizeof(int);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);
			Buffer.BlockCopy(new int[] { money }, 0, data, offset, sizeof(int));

			return MessageCore.Instance.BuildWithCode(typeof(HarvestMoneyFromSlave), data);
		}

		/// <summary>
		/// money is read from the offset just past the UID.
		/// </summary>
		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);
			int money = BitConverter.ToInt32(data, offset);
			offset += sizeof(int);

			return new object[] { slaveUID, money };
		}
	}
	
	/// <summary>
	/// 释放奴隶的白旗
	/// </summary>
	public static class BleedSlaveWhite
	{
		/// <summary>
		/// UID-only payload.
		/// </summary>
		public static byte[] Build(string slaveUID)
		{
			int length = MessageCore.GetASCIIStringBuildLength(slaveUID);
			byte[] data = new byte[length];
			int offset = 0;

			offset = MessageCore.BuildASCIIString(slaveUID, data, offset);

			return MessageCore.Instance.BuildWithCode(typeof(BleedSlaveWhite), data);
		}

		public static object[] Unpack(byte[] data)
		{
			int offset = 0;

			string slaveUID = MessageCore.UnpackASCIIString(data, ref offset);

			return new object[] { slaveUID };
		}
	}
}
