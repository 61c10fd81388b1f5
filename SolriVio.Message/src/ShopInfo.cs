/*
 * Encodes shop messages: refresh times, owned-item lists, single-item refreshes, purchase
 * requests, and empty open and reset signals. Every numeric field is a 4-byte int copied with
 * Buffer.BlockCopy from an int array. The order of values in each array literal is therefore their
 * order on the wire. Unpack reads them back with BitConverter.ToInt32 at offsets 0, 4, 8 and so
 * on. Each Build hands its buffer with the class type to MessageCore.Instance.BuildWithCode.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Message
{
    /// <summary>
    /// 刷新时间
    /// </summary>
    public static class RefreshNextRefreshTime
    {
        public static byte[] Build(int time,int shopType)
        {
            int bytesCount = 8;
            byte[] buildBytes = new byte[bytesCount];
            // time takes bytes 0 to 3 and shopType takes bytes 4 to 7.
            Buffer.BlockCopy(new int[] { time, shopType }, 0, buildBytes, 0, bytesCount);
            return MessageCore.Instance.BuildWithCode(typeof(RefreshNextRefreshTime), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int time = BitConverter.ToInt32(data, offset);
            offset += 4;
            int shopType = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { time, shopType };
        }
    }

    /// <summary>
    /// 玩家商店购买过的所有物品
    /// </summary>
    public static class ShopItemsOwned
    {
        public static byte[] Build(int shopType, int[] shopIndexes)
        {
            // The size is 4 bytes for shopType plus 4 per index. shopType 3 with indexes {5, 7}
            // gives 4 + 8 = 12 bytes, and an empty array gives just 4.
            int bytesCount = 4 * shopIndexes.Length + 4;
            byte[] buildBytes = new byte[bytesCount];
            int offset = 0;
            Buffer.BlockCopy(new int[] { shopType }, 0, buildBytes, offset, 4);
            offset += 4;
            // BlockCopy counts bytes, so the length is 4 times the number of indexes.
            Buffer.BlockCopy(shopIndexes, 0, buildBytes, offset, 4 * shopIndexes.Length);

            return MessageCore.Instance.BuildWithCode(typeof(ShopItemsOwned), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int shopType = BitConverter.ToInt32(data, offset);
            offset += 4;
            List<int> shopIndexes = new List<int>();
            // Each 4 bytes after shopType is one index, read until the payload ends. For the
            // 12-byte example the loop runs twice and yields 5 and 7.
            while (offset < data.Length)
            {
                int shopIndex = BitConverter.ToInt32(data, offset);
                offset += 4;
                shopIndexes.Add(shopIndex);
            }
            // The indexes are returned as a List<int>, not as the int[] that Build takes.
            return new object[] { shopType, shopIndexes };
        }
    }

    /// <summary>
    /// 刷新部分商品数据
    /// </summary>
    public static class RefreshShopInfos
    {
        public static byte[] Build(int shopType,int id, int shopId, int itemId,int itemAmount)
        {
            int bytesCount = 4 * 5;
            byte[] buildBytes = new byte[bytesCount];

            // The five ints are written in parameter order, 20 bytes in all. Unpack reads them
            // back in the same order at offsets 0, 4, 8, 12 and 16.
            Buffer.BlockCopy(new int[] { shopType,id,shopId, itemId, itemAmount}, 0, buildBytes, 0, 4 * 5);
           
            return MessageCore.Instance.BuildWithCode(typeof(RefreshShopInfos), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int shopType = BitConverter.ToInt32(data, offset);
            offset += 4;
            int id = BitConverter.ToInt32(data, offset);
            offset += 4;
            int shopId = BitConverter.ToInt32(data, offset);
            offset += 4;
            int itemId = BitConverter.ToInt32(data, offset);
            offset += 4;
            int itemAmount = BitConverter.ToInt32(data, offset);
            offset += 4;
            return new object[] { shopType, id, shopId, itemId, itemAmount };
        }
    }

    /// <summary>
    /// 购物请求
    /// </summary>
    public static class BuyItem
    {
        public static byte[] Build(int id, int shopType)
        {
            int bytesCount = 4 + 4;
            byte[] buildBytes = new byte[bytesCount];
            // id comes first and shopType second, and Unpack reads them in that order.
            Buffer.BlockCopy(new int[] { id,shopType }, 0, buildBytes, 0, bytesCount);

            return MessageCore.Instance.BuildWithCode(typeof(BuyItem), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;
            int id = BitConverter.ToInt32(data,offset);
            offset += 4;
            int shopType = BitConverter.ToInt32(data, offset);
            return new object[] { id, shopType };
        }
    }

    /// <summary>
    /// 刷新商品买卖数据
    /// </summary>
    public static class RefreshShopItems
    {
        public static byte[] Build(int shopType)
        {
            int bytesCount = 1 * 4;
            byte[] buildBytes = new byte[bytesCount];
            // shopType is the whole 4-byte payload.
            Buffer.BlockCopy(new int[] { shopType }, 0, buildBytes, 0, 4);
            return MessageCore.Instance.BuildWithCode(typeof(RefreshShopItems), buildBytes);
        }

        public static object[] Unpack(byte[] data)
        {
            int offset = 0;

            int shopType = BitConverter.ToInt32(data, offset);
            offset += 4;

            return new object[] { shopType };
        }
    }

    public static class OpenShop
    {
        public static byte[] Build()
        {
            // OpenShop and ResetShopInfo carry no payload, and their Unpack methods return an
            // empty array.
            return MessageCore.Instance.BuildWithCode(typeof(OpenShop), new byte[0]);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }

    public static class ResetShopInfo
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(ResetShopInfo), new byte[0]);
        }

        public static object[] Unpack(byte[] data)
        {
            return new object[] { };
        }
    }
}
