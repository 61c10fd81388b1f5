using System;
using SolriVio.Base;

namespace SolriVio.Client
{
	/// <summary>
	/// 新广播消息
	/// </summary>
	public class NoticeInfo
	{
		///类型
		public NoticeType Type { get; private set; }
		//消息
		public string Msg { get; private set; }
		//滚动次数
		public int ScanTimes { get; private set; }
		
		/// <summary>
		/// 构造
		/// </summary>
		public NoticeInfo (NoticeType type,  string msg, int times)
		{
			// The values are stored as given; times sets how many times the notice scrolls.
			Type = type;
			Msg = msg;
			ScanTimes = times;
		}
	}
}
