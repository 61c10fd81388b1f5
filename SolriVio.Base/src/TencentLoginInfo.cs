namespace SolriVio.Base
{
    //腾讯平台登陆类
    //用于存储登陆的非Certificate.Username和Certificate.Token的参数
    //命名必须符合文档要求，不能大小写交错，否则Json无法正确解析
    public class TencentLoginInfo
    {
        /// <summary>
        /// The JSON field names must match these lower-camel names exactly, so a field must not be
        /// renamed or recased.
        /// </summary>
        public string openId; //用户openid
        public string openKey; //会话密钥
        public string payToken; //支付token
        public string sessionId; //在访问平台API_V3接口时会话id
        public string sessionType; //在访问平台API_V3接口时会话类别
        public string pf; //来源
        public string pfKey; //来源密钥
        public string zoneId; //区ID
    }
}
