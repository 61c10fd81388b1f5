/// <summary>
/// A plain field holder for login data. RechargeWithNum copies userId, userKey, pf, pfKey and type
/// from it.
/// </summary>
public class TencentLoginInfo{
	public string userId ;
	public string userKey ;
	public string openKey ;
	public string payToken ;
	public string pf ;
	public string pfKey ;
	public string sessionId ;
	public string sessionType ;
	public string status ;
	public string type ;
	public TencentAuthType authType;
	public string memo ;
}
