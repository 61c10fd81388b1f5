/*
 * Plain holder for one chat message: sender identity and progress values, the text and the send
 * time, as public fields with no checks.
 */
using System;

namespace SolriVio.Base
{
    public class ChatMsg
    {
        //发送者UID
        public string SenderUID;
        //发送者玩家名
        public string SenderName;
        //发送者等级
        public int SenderLevel;
        //发送者英雄图鉴
        public int SenderStarLevel;
        //发送者圣灵等级
        public int SenderHallowPowerLevel;
        //发送者脸谱
        public uint SenderSurface;
        //聊天内容
        public string Content;
        //发送者发送时间
        public DateTime Time;
    }
}
