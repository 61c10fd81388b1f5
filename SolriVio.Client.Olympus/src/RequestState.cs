/*
 * Holds the state of one asynchronous HTTP read: the request, its response and stream, a fixed
 * 1024-byte read buffer, and a builder that gathers the received text. Abort cancels the request
 * and closes the response and stream, skipping any that are still null.
 */
using System.IO;
using System.Text;
using System.Net;

namespace SolriVio.Client.Olympus
{
	public class RequestState
	{
		public const int BUFFER_SIZE = 1024;
		public StringBuilder requestData; // 检索到的HTML页
		public byte[] BufferRead; // 检索此缓冲区中的数据
		public string targetName; // 需要显示的设备的名称
		public HttpWebRequest request; // WebRequest的对象,用于处理HTTP请求
		public HttpWebResponse response; // WebResponse的对象,响应请求
		public Stream streamResponse; // 读取响应
		// 构造函数
		public RequestState()
		{
			BufferRead = new byte[BUFFER_SIZE];
			requestData = new StringBuilder("");
			targetName = string.Empty;
			request = null;
			streamResponse = null;
		}
		// 类清理
		public void Abort()
		{
			if (request != null)
				request.Abort();
			if (response != null)
				response.Close();
			if (streamResponse != null)
				streamResponse.Close();
		}
	}
}
