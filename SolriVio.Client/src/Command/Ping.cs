/*
 * Answers a server ping by sending the message built by Reply.Build through NetworkCore.
 */
using SolriVio.Message;

namespace SolriVio.Client.Command
{
	/// <summary>
	/// 服务器请求回复ping消息
	/// </summary>
	public class Ping
	{
		public static void Execute()
		{
			NetworkCore.Instance.Send (Reply.Build ());
		}
	}
}
