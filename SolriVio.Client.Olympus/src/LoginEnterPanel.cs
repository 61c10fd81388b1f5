/*
 * Drives the login screen. It shows the control set that matches the distribution type, checks the
 * typed account and password against the selected server's AAA port over HTTP, and asks the game
 * server whether login is open. It then hands the account to LoginCharacter to fetch character
 * data and connect. The selected server dictionary, loginAccount and the explicit host/port
 * override are shared state read by every later step, so a server must be set through
 * SetCurrentServer before a login attempt. For DistType.Tencent and DistType.TencentLab, an
 * authorization step driven by TencentCallback takes the place of the password check.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client.Command;

namespace SolriVio.Client.Olympus
{
  public class LoginEnterPanel : MonoBehaviour
  {
    /// <summary>
    /// Minimum gap between accepted login clicks; onLoginButtonClicked compares it with the seconds
    /// since lastLoginTime.
    /// </summary>
    private const int loginInterval = 5; // seconds
    
    private GameObject goAccountLogin;
    private GameObject goExpressLogin;
    private GameObject goTencentLogin;
    
    private GameObject goServerSelect;
    
    private GameObject goTencentAuthRoot;
    private GameObject goTencentEnterRoot;
    
    private UIInput inputAccount;
    private UIInput inputPassword;
    
    private UILabel labelServer;
    private UILabel labelQQGroup;
    
    /// <summary>
    /// MinValue makes the first click pass the interval check, since the gap from it is enormous.
    /// </summary>
    private DateTime lastLoginTime = DateTime.MinValue;
    
    private DistType distType;
    private TencentAuthState tencentAuthState;
    private Dictionary<string, object> currentServer;
    private string loginAccount;
    /// <summary>
    /// When non-null, replaces the selected server's Host for the AAA request, the CheckCanLogin
    /// request and the game connection; it is taken from the account text after a colon.
    /// </summary>
    private string explicitServerHost;
    /// <summary>
    /// Only the F3 debug path sets this; when above zero it replaces the server's Port in
    /// checkCanLogin.
    /// </summary>
    private int explicitServerPort;
    public event Action OnClickServerSelect;
    public event Action<TencentAuthType> OnTencentAuthSuccess;
    
    /// <summary>
    /// Looks up every widget by name through GameObjectRef, then picks one login control set from
    /// distType. The choice is made once, here, so a SetDistType call after Awake does not change
    /// which controls show.
    /// </summary>
    private void Awake()
    {
      GameObjectRef goRef = this.GetComponent<GameObjectRef>();

      this.goAccountLogin = goRef["Account_Login"];
      this.goExpressLogin = goRef["Express_Login"];
      this.goTencentLogin = goRef["Tencent_Login"];
      
      this.goServerSelect = goRef["ServerSelect"];
      
      this.goTencentAuthRoot = goRef["TencentAuthRoot"];
      this.goTencentEnterRoot = goRef["TencentEnterRoot"];
      
      this.inputAccount = goRef["Input_Account"].GetComponent<UIInput>();
      this.inputPassword = goRef["Input_Password"].GetComponent<UIInput>();

      this.labelServer = goRef["Label_ServerName"].GetComponent<UILabel>();
      this.labelQQGroup = goRef["Label_QQGroup"].GetComponent<UILabel>();
      this.labelQQGroup.text = string.Empty;
      
      goAccountLogin.SetActive(this.distType == DistType.Lab || 
                               this.distType == DistType.CloseTest);
      goExpressLogin.SetActive(this.distType == DistType.LeiTing);
      goTencentLogin.SetActive(this.distType == DistType.Tencent ||
                               this.distType == DistType.TencentLab);
      
      if (this.distType == DistType.Lab || 
          this.distType == DistType.CloseTest)
      {
        string account = PlayerPrefs.GetString(Utils.PREFS_KEY_LOGIN_ACCOUNT);
        if (account != null && account.Length > 0)
        { this.inputAccount.value = account; }
        
        string password = PlayerPrefs.GetString(Utils.PREFS_KEY_LOGIN_PASSWORD);
        if (password != null && password.Length > 0)
        {
          // saveLoginAccount stores the password encrypted, so it is decrypted before filling the
          // field.
          password = Utils.AesDecryptStringFromBytes(password);
          this.inputPassword.value = password;
        }
      }
      else if (this.distType == DistType.LeiTing)
      { this.goServerSelect.SetActive(false); }
      else if (this.distType == DistType.Tencent ||
               this.distType == DistType.TencentLab)
      {
        // Subscribed only for these two types; OnDestroy removes it.
        TencentCallback.Instance.OnTencentLoginCallback += onTencentLoginCallback;
        
        // The state becomes Authing before the refresh, so the authorize and enter roots start
        // hidden while the automatic check runs.
        tryAutoTencentLogin();
        refreshTencentLoginControls();
      }
    }

    /// <summary>
    /// The character-login handlers are attached only while the panel is enabled and are removed in
    /// OnDisable, so a hidden panel reacts to none of them.
    /// </summary>
    private void OnEnable()
    {
      NetworkCore.Instance.OnNetworkOpen += handleOnNetworkOpen;
      LoginCharacterResult.OnExecute += handleOnLoginCharacterResult;
      LoginCharacter.Instance.OnCharacterDataUpdated += handleCharacterDataUpdated;
    }

    private void OnDisable()
    {
      NetworkCore.Instance.OnNetworkOpen -= handleOnNetworkOpen;
      LoginCharacterResult.OnExecute -= handleOnLoginCharacterResult;
      LoginCharacter.Instance.OnCharacterDataUpdated -= handleCharacterDataUpdated;
    }

    private void OnDestroy()
    {
      TencentCallback.Instance.OnTencentLoginCallback -= onTencentLoginCallback;
    }

    private void Update()
    {
      // check test enter
      if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F3))
      {
        string account;

        string[] accountParts = this.inputAccount.value.Split(':');
        account = accountParts[0];
        if (accountParts.Length >= 2)
        {
          explicitServerHost = accountParts[1];
        }
        if (accountParts.Length >= 3)
        {
          explicitServerPort = Convert.ToInt32(accountParts[2]);
        }

        if (account.Length == 0)
        { return; }
        
        this.loginAccount = account;

        // Stores the whole typed text, including any host and port suffix, not just the account
        // part.
        PlayerPrefs.SetString(Utils.PREFS_KEY_LOGIN_ACCOUNT, this.inputAccount.value);
        
        connectToGameServer();
      }
    }

    public void SetDistType(DistType distType)
    { this.distType = distType; }

    /// <summary>
    /// Stores the chosen server entry and shows its name and group label; a null or empty entry
    /// only clears the server label. For the two platform types the entry must carry ZoneId, which
    /// is pushed to TencentCallback. Without ZoneId an error box with code 1001 is shown and the
    /// entry is not stored.
    /// </summary>
    public void SetCurrentServer(Dictionary<string, object> currentServer)
    {
      if (currentServer == null || currentServer.Count == 0)
      {
        labelServer.text = string.Empty;
        return;
      }
      
      if (this.distType == DistType.Tencent ||
          this.distType == DistType.TencentLab)
      {
        if (!currentServer.ContainsKey("ZoneId"))
        {
          MessageBox.Instance.Show(string.Format("■ 登录失败({0}) ■", 1001),
            MessageBoxButtons.OK, null);
          return;
        }
        
        int zoneID = Convert.ToInt32(currentServer["ZoneId"]);
        TencentCallback.Instance.ZoneId = zoneID;
      }
      
      this.currentServer = currentServer;

      string serverName = (string)currentServer["ServerName"];
      labelServer.text = serverName;
      
      if (currentServer.ContainsKey("QQGroup"))
      {
        string qqGroup = (string)currentServer["QQGroup"];
        labelQQGroup.text = string.Format("QQ群：{0}", qqGroup);
      }
      else
      { labelQQGroup.text = string.Empty; }
      
      // Shows the update prompt as soon as a server that needs a newer client is selected.
      if (!checkClientVersion())
      { return; }
    }

    private void onClickSelectServer()
    {
      if (OnClickServerSelect != null)
      { OnClickServerSelect(); }
    }
    
    private void onClickQQAuth()
    {
      TencentApiWrapper.QQLogin();
    }
    
    private void onClickWXAuth()
    {
      TencentApiWrapper.WXLogin();
    }
    
    /// <summary>
    /// Uses the platform userId as the game account, skipping the password path and going straight
    /// to the server-status check.
    /// </summary>
    private void onClickTencentLogin()
    {
      var loginInfo = TencentCallback.Instance.CurrentLoginInfo;
      OlympusDebug.Assert(loginInfo != null);
      
      string userID = loginInfo.userId;
      if (userID == null || userID.Length == 0)
      {
        OlympusDebug.LogError("Login", "userId can't be null or empty");
        return;
      }

      loginAccount = userID;
      
      connectToGameServer();
    }
    
    private void onClickBackToTencentAuth()
    {
      tencentAuthState = TencentAuthState.WaitAuth;
      refreshTencentLoginControls();
    }
    
    private void tryAutoTencentLogin()
    {
      showLoginTips("■ 正在检查平台授权 ■");
      tencentAuthState = TencentAuthState.Authing;
      TencentApiWrapper.AutoLogin();
    }
    
    /// <summary>
    /// Maps the auth state to visible roots. Only AuthSuccess shows the enter root and the server
    /// selector; Authing hides everything; WaitAuth, AuthFailed and any other value show the
    /// authorize root.
    /// </summary>
    private void refreshTencentLoginControls()
    {
      switch (tencentAuthState)
      {
      case TencentAuthState.Authing:
        goTencentAuthRoot.SetActive(false);
        goTencentEnterRoot.SetActive(false);
        goServerSelect.SetActive(false);
        break;
      case TencentAuthState.WaitAuth:
      case TencentAuthState.AuthFailed:
      default:
        goTencentAuthRoot.SetActive(true);
        goTencentEnterRoot.SetActive(false);
        goServerSelect.SetActive(false);
        break;
      case TencentAuthState.AuthSuccess:
        goTencentAuthRoot.SetActive(false);
        goTencentEnterRoot.SetActive(true);
        goServerSelect.SetActive(true);
        break;
      }
    }
    
    /// <summary>
    /// Listeners of OnTencentAuthSuccess are raised before the state switches to AuthSuccess and
    /// the controls refresh.
    /// </summary>
    private void onTencentLoginCallback(bool success, TencentLoginInfo loginInfo)
    {
      hideLoginTips();
      
      if (!success)
      {
        this.tencentAuthState = TencentAuthState.AuthFailed;
        refreshTencentLoginControls();
        return;
      }
      
      if (this.OnTencentAuthSuccess != null)
      { this.OnTencentAuthSuccess(loginInfo.authType); }
      
      this.tencentAuthState = TencentAuthState.AuthSuccess;
      refreshTencentLoginControls();
    }

    /// <summary>
    /// Throttles clicks with the 5-second interval. A click at 10:00:00 is accepted, one at
    /// 10:00:04 is ignored and leaves lastLoginTime unchanged, and one at 10:00:06 is accepted.
    /// </summary>
    private void onLoginButtonClicked()
    {
      DateTime now = DateTime.Now;
      TimeSpan diff = now - lastLoginTime;
      if (diff.TotalSeconds <= loginInterval)
      { return; }
      
      this.lastLoginTime = now;
      startLogin();
    }
    
    private void startLogin()
    {
      if (!checkClientVersion())
      { return; }

      string account = this.inputAccount.value;
      string password = this.inputPassword.value;
      if (account.Length == 0)
      {
        NotifyCore.DisplayTextNotify("■ 没有帐号是无法进入游戏滴 ■");
        return;
      }
      
      if (password.Length == 0)
      {
        NotifyCore.DisplayTextNotify("■ 没有密码也是无法进入游戏滴 ■");
        return;
      } 
      
      // format : username[channel]:serverIP   
      string[] accountParts = account.Split(':');
      if (accountParts.Length == 2)
      {
        this.loginAccount = accountParts[0];
        this.explicitServerHost = accountParts[1];
      }
      else
      {
        this.loginAccount = account;
        this.explicitServerHost = null;
      }

      authAccountAndPassword();
    }
    
    private void authAccountAndPassword()
    {
      string serverHost = string.Empty;
      int serverAAAPort = 0;
      serverHost = (string)this.currentServer["Host"];
      serverAAAPort = (int)this.currentServer["AAAPort"];
      
      string loginPassword = this.inputPassword.value;

      // show loging tips
      showLoginTips("■ 正在验证账号 ■");

      Uri uri = new Uri(string.Format("http://{0}:{1}/{2}/{3}",
        (this.explicitServerHost != null ? this.explicitServerHost : serverHost), serverAAAPort,
        Uri.EscapeDataString(this.loginAccount), Uri.EscapeDataString(loginPassword)));
      
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
      request.Credentials = CredentialCache.DefaultCredentials;

      RequestState state = new RequestState();
      state.request = request;
      request.BeginGetResponse(new AsyncCallback(RespCallback), state);
    }

    /// <summary>
    /// Runs on the asynchronous callback: it ends the response and starts chunked reading in
    /// ReadCallBack. Any exception here, such as a connection failure or an HTTP error status, is
    /// logged and reported as server maintenance through Main.Instance.PerformOnMainUpdate.
    /// </summary>
    private void RespCallback(IAsyncResult asyncResult)
    {
      try
      {
        // State of request is asynchronous.
        RequestState state = (RequestState)asyncResult.AsyncState;
        HttpWebRequest request = state.request;
        state.response = (HttpWebResponse)request.EndGetResponse(asyncResult);
        
        // Read the response into a "state"
        state.streamResponse = state.response.GetResponseStream();
        state.streamResponse.BeginRead(state.BufferRead, 0, 1024,
          new AsyncCallback(ReadCallBack), state);
      }
      catch(Exception e)
      {
        OlympusDebug.Log("Login", e.Message);
        
        Main.Instance.PerformOnMainUpdate(() =>
        {
          hideLoginTips();
          NotifyCore.DisplayTextNotify("■ 服务器维护中，请稍后登录 ■");
        });
      }
    }

    /// <summary>
    /// Reads the body in 1024-byte chunks, decodes each chunk as ASCII, appends it to requestData
    /// and starts the next read. When EndRead returns 0 at end of stream, the whole text is parsed
    /// as JSON and handed to authResult through PerformOnMainUpdate.
    /// </summary>
    private void ReadCallBack(IAsyncResult asyncResult)
    {
      // State of request is asynchronous.
      RequestState state = (RequestState)asyncResult.AsyncState;
      Stream responseStream = state.streamResponse;
      int read = responseStream.EndRead(asyncResult);
      // Read the response into a StringBuilder
      if (read > 0)
      {
        state.requestData.Append(Encoding.ASCII.GetString(
          state.BufferRead, 0, read));
        responseStream.BeginRead(state.BufferRead, 0, 1024,
          new AsyncCallback(ReadCallBack), state);
      }
      else
      {
        if (state.requestData.Length > 0)
        {
          string result = state.requestData.ToString();
          var dic = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(result);
          
          Main.Instance.PerformOnMainUpdate(() =>
          {
            hideLoginTips();
            authResult(dic);
          });
        }
      }
    }

    /// <summary>
    /// A status of 3 means accepted: the credentials are saved and the server-status check begins.
    /// Statuses 4 and 5 show distinct error notices, and any other value shows a generic failure.
    /// </summary>
    private void authResult(Dictionary<string, object> result)
    {
      int status = Convert.ToInt32(result["status"]);
      if (status == 3)  // success
      {
        saveLoginAccount();
        
        connectToGameServer();
      }
      else if (status == 4)
      { NotifyCore.DisplayTextNotify("■ 呃啊！密码错误 ■"); }
      else if (status == 5)
      { NotifyCore.DisplayTextNotify("■ 呃啊！用户名错误 ■"); }
      else
      { NotifyCore.DisplayTextNotify("■ 登录失败 ■"); }
    }

    /// <summary>
    /// For the platform types, a ZoneId above zero set by SetCurrentServer is required; otherwise
    /// the same 1001 error box is shown.
    /// </summary>
    private void connectToGameServer()
    {
      if (this.distType == DistType.Tencent ||
          this.distType == DistType.TencentLab)
      {
        if (TencentCallback.Instance.ZoneId <= 0)
        {
          MessageBox.Instance.Show(string.Format("■ 登录失败({0}) ■", 1001),
            MessageBoxButtons.OK, null);
          return;
        } 
      }

      // save login server
      saveLoginServer();
      
      StartCoroutine(checkCanLogin());
    }

    private IEnumerator checkCanLogin()
    {
      // show loging tips
      showLoginTips("■ 正在获取服务器状态 ■");

      string host = this.explicitServerHost != null ? this.explicitServerHost : (string)this.currentServer["Host"];
      int port = (this.explicitServerPort > 0 ? this.explicitServerPort : (int)this.currentServer["Port"]);
      string url = string.Format("http://{0}:{1}/{2}", host, port, "CheckCanLogin");
      WWW www = new WWW(url);
      yield return www;

      hideLoginTips();

      if (www.error != null && www.error.Length > 0)
      {
        MessageBox.Instance.Show("■ 服务器维护中，请稍后登录 ■", MessageBoxButtons.OK, null);
      }
      else
      {
        var dicState = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(www.text);
        if (dicState.ContainsKey("Ret"))
        {
          bool state = Convert.ToBoolean(dicState["Ret"]);
          if (!state)
          {
            MessageBox.Instance.Show("■ 服务器暂未开放，请稍后登录 ■", MessageBoxButtons.OK, null);
          }
          else
          {
            // show loging tips
            showLoginTips("■ 正在获取角色列表 ■");

            LoginCharacter.Instance.enabled = true; // enabled beacuse componnet disnabled orginally，avoid cpu waste
            // Character data comes back later through OnCharacterDataUpdated, which
            // handleCharacterDataUpdated handles.
            LoginCharacter.Instance.FetchServerInfo(this.loginAccount, host, port);
          }
        }
      }
    }

    /// <summary>
    /// Keeps the account in plain text and the password encrypted, matching the decrypt in Awake.
    /// </summary>
    private void saveLoginAccount()
    {
      string account = inputAccount.value;
      string password = inputPassword.value;

      PlayerPrefs.SetString(Utils.PREFS_KEY_LOGIN_ACCOUNT, account);
      
      password = Utils.AesEncryptStringToBytes(password);
      PlayerPrefs.SetString(Utils.PREFS_KEY_LOGIN_PASSWORD, password);
    }

    /// <summary>
    /// The server name is URL-escaped before saving; nothing is saved when no server is selected.
    /// </summary>
    private void saveLoginServer()
    {
      if (this.currentServer != null)
      {
        string serverName = (string)this.currentServer["ServerName"];
        serverName = WWW.EscapeURL(serverName);
        PlayerPrefs.SetString(Utils.PREFS_KEY_LOGIN_SERVER, serverName);
      }
    }

    /// <summary>
    /// If the network is already connected, character login starts at once. Otherwise serverInfo
    /// supplies the ID, name and port, the host still comes from the explicit host or the selected
    /// server's Host, and StartConnect opens the connection.
    /// </summary>
    private void handleCharacterDataUpdated(string characterUID, Dictionary<string, object> serverInfo)
    {
      hideLoginTips();

      if (NetworkCore.Instance.IsConnected)
      {
        LoginCharacter.Instance.StartLoginCharacter();
      }
      else
      {
        if (serverInfo == null || serverInfo.Count == 0)
        {
          NotifyCore.DisplayTextNotify("■ 获取角色列表失败，请稍后重试 ■");
          return;
        }
        
        showLoginTips("■ 连接中 ■");
        string host = this.explicitServerHost != null ? this.explicitServerHost : (string)this.currentServer["Host"];
        NetworkCore.Instance.SetServer((int)serverInfo["ServerID"],
          (string)serverInfo["ServerName"],
          new string[] { host },
          (int)serverInfo["ServerPort"]);
        LoginCharacter.Instance.StartConnect();
      }
    }

    /// <summary>
    /// Runs on network open whatever success holds. A saved character UID leaves the flow to other
    /// handlers; without one the stage switches to character creation.
    /// </summary>
    private void handleOnNetworkOpen(object sender, bool success)
    {
      // if has saved data, do nothing, else create account
      if (!string.IsNullOrEmpty(LoginCharacter.Instance.LoginCharacterUID))
      { return; }
      
      GameStageManager.Instance.ChangeStage(StageTag.CreateCharacter);
    }
    
    /// <summary>
    /// On success reports the account to AppCPAWrapper; on any error code it only hides the tip.
    /// </summary>
    private void handleOnLoginCharacterResult(LoginErrorCode result)
    {
      if (result == LoginErrorCode.Success)
      {
        AppCPAWrapper.Instance.OnLogin(LoginCharacter.Instance.Account);
      }
      else
      {
        hideLoginTips();
        return;
      }
    }

    private void showLoginTips(string tip)
    {
      LoginGUIBehaviour.Instance.ShowTip(tip);
    }

    private void hideLoginTips()
    { LoginGUIBehaviour.Instance.HideTip(); }
    
    /// <summary>
    /// Returns true when there is no server, no Version key, or a client version at least equal to
    /// the server's. Otherwise it shows an update box whose OK opens UpdateURL when one is given,
    /// and returns false.
    /// </summary>
    private bool checkClientVersion()
    {
      if (this.currentServer == null)
      { return true; }
      
      // backward compatible
      if (!this.currentServer.ContainsKey("Version"))
      { return true; }
      
      string serverVersion = (string)this.currentServer["Version"];
      if (compareVersions(ClientVersion.Instance.Version, serverVersion) >= 0)
      { return true; }
      
      string updateURL = string.Empty;
      if (this.currentServer.ContainsKey("UpdateURL"))
      { updateURL = (string)this.currentServer["UpdateURL"]; }
      
      MessageBox.Instance.Show("■ 客户端更新啦 ■\n赶快去更新吧", MessageBoxButtons.OK,
      () => {
        if (updateURL.Length > 0)
        { Application.OpenURL(updateURL); }
      });
      
      return false;
    }
    
    /// <summary>
    /// Compares dotted versions part by part, padding the shorter one with "0". "1.2" against
    /// "1.10" gives -1 because 2 &lt; 10, and "1.2" against "1.2.0" gives 0. When the two parts are
    /// not both integers, plain string comparison decides, so "1.2a" against "1.2b" compares "2a"
    /// with "2b".
    /// </summary>
    private static int compareVersions(string a, string b)
    {
      string[] pa = a.Split('.');
      string[] pb = b.Split('.');
      int n = Math.Max(pa.Length, pb.Length);
      for (int i = 0; i < n; i++)
      {
        string sa = i < pa.Length ? pa[i] : "0";
        string sb = i < pb.Length ? pb[i] : "0";
        int va, vb;
        if (int.TryParse(sa, out va) && int.TryParse(sb, out vb))
        {
          if (va != vb)
          { return va.CompareTo(vb); }
        }
        else
        {
          int c = sa.CompareTo(sb);
          if (c != 0)
          { return c; }
        }
      }
      return 0;
    }
  }
}
