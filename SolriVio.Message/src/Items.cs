using SolriVio.Base;
using System;
using System.Collections.Generic;

namespace SolriVio.Message
{
	//全量更新物品信息
	public static class Items
	{
		//构建消息
		//	param key formatter: [itemID: int], [num: int]
		public static byte[] Build(Dictionary<int, int> item)
		{
			//计算构建长度
			int length = 0;				//总长度
			//Key * 2
			length = 8 * item.Count;

			//构建缓冲
			byte[] data = new byte[length];
			//索引
			int index = 0;

			//缓冲填值
			foreach (int id			 in  item.Keys)
			{
				// Each entry takes exactly 8 bytes, id then count, matching the 8 * Count buffer
				// size.
				int num = item[id];
				
				//id
				Buffer.BlockCopy(new int[] { id }, 0, data, index, 4);
				index += 4;
				//num
				Buffer.BlockCopy(new int[] { num }, 0, data, index, 4);
				index += 4;
			}

			//构建
			return MessageCore.Instance.BuildWithCode(typeof(Items), data);
		}
		
		//解消息
		//	return key formatter: [itemID: int], [num: int]
		public static object[] Unpack(byte[] data)
		{
			int index = 0; 				//索引
			Dictionary<int, int> item = new Dictionary<int, int>();

			// Reads 8-byte pairs until the payload ends; an empty payload gives an empty map, and
			// a repeated id throws on Add.
			while (index < data.Length)
			{
				//Key
				int id = BitConverter.ToInt32 (data, index);
				index += 4;
				int num = BitConverter.ToInt32 (data, index);
				index += 4;

				//弹出值
				item.Add(id, num);
			}

			return new object[] { item };
		}
	}
}
