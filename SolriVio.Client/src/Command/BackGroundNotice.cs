using SolriVio.Base;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 广播消息
	/// </summary>
	public class BackGroundNotice
	{
		/// <summary>
		/// 构造
		/// </summary>
		public BackGroundNotice ()
		{
		}

		/// <summary>
		/// 执行
		/// </summary>
		public static void Execute (int type, string msg, int times)
		{
			// The int is cast to NoticeType without a check, so an unknown value passes through as
			// an undefined enum.
			NoticeCore.Instance.RecieveNotice ((NoticeType)type, msg, times);
		}
	}
}
