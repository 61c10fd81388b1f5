/*
 * Takes login and payment results from the native SDK as JSON strings, parses them, and raises the
 * login or pay event with a success flag and the parsed data. Awake stores the single instance and
 * subscribes to the game's character-login result. When that result is Success, the stored login
 * info and ZoneId go to the server. A successful loginCallBack must therefore come before a
 * successful character login.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Client.Olympus;
using SolriVio.Message;

/// <summary>
/// Receives SDK results that the Java side sends by method name, so the callback names must not
/// change.
/// </summary>
public class TencentCallback : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is null until the component has woken.
    /// </summary>
    private static TencentCallback instance = null;
    public static TencentCallback Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Assigned only by a successful loginCallBack. A later failed login returns before assigning,
    /// so the previous value stays.
    /// </summary>
    private TencentLoginInfo loginInfo;
    public TencentLoginInfo CurrentLoginInfo
    {
        get { return loginInfo; }
    }

    /// <summary>
    /// Sent to the server as a decimal string with the login report. It is 0 unless set before the
    /// character login succeeds.
    /// </summary>
    public int ZoneId
    {
        get;
        set;
    }

    public delegate void TencentLoginCallback(bool success, TencentLoginInfo loginInfo);
    public event TencentLoginCallback OnTencentLoginCallback;

    public delegate void TencentPayCallback(bool success, TencentPayResult payResult);
    public event TencentPayCallback OnTencentPayCallback;

    private void Awake()
    {
        // Only one instance is expected; a second Awake would replace the static Instance.
        OlympusDebug.Assert(instance == null);
        instance = this;
        // Hooks the static character-login event so the credentials report goes out only after
        // game login.
        SolriVio.Client.Command.LoginCharacterResult.OnExecute += handleLoginCharacterResult;
    }

    /// <summary>
    /// Any status other than "1" reports failure with null info. A missing key throws
    /// KeyNotFoundException instead of reporting.
    /// </summary>
    private void loginCallBack(string ret)
    {
        Dictionary<string, string> data;
        try
        {
            // If parsing fails, the error is logged and no event is raised, so subscribers get
            // neither success nor failure.
            data = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(ret);
        }
        catch (Exception e)
        {
            OlympusDebug.LogError("TencentLogin", String.Format("Invalid login result format, see console for more infomation\n{0}", e.Message));
            return;
        }

        var status = data["status"];
        if (status.Equals("1") == false)
        {
            if (OnTencentLoginCallback != null)
            {
                OnTencentLoginCallback(false, null);
            }
            return;
        }

        // authType is 1 only when type is exactly "1"; any other value, for example "2" or "0",
        // maps to 0.
        loginInfo = new TencentLoginInfo
        {
            userId = data["userId"],
            userKey = data["userKey"],
            openKey = data["openKey"],
            payToken = data["payToken"],
            pf = data["pf"],
            pfKey = data["pfKey"],
            sessionId = data["sessionId"],
            sessionType = data["sessionType"],
            status = data["status"],
            type = data["type"],
            authType = (TencentAuthType)(data["type"].Equals("1") ? 1 : 0),
            memo = data["memo"]
        };

        if (OnTencentLoginCallback != null)
        {
            OnTencentLoginCallback(true, loginInfo);
        }
    }

    private void payCallBack(string ret)
    {
        Dictionary<string, object> data;
        try
        {
            // Values are kept as objects so the numeric fields below can be read with
            // Convert.ToInt32, whether the JSON holds numbers or numeric strings.
            data = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(ret);
        }
        catch (Exception e)
        {
            OlympusDebug.LogError("TencentPay", String.Format("Invalid pay result format, see console for more infomation\n{0}", e.Message));
            return;
        }

        // A missing key throws KeyNotFoundException here. For example, resultCode 0 with payState
        // 1 is reported as a failure with a null result.
        int resultCode = Convert.ToInt32(data["resultCode"]);
        int payState = Convert.ToInt32(data["payState"]);
        // Success requires both resultCode and payState to be 0.
        if (resultCode != 0 || payState != 0)
        {
            if (OnTencentPayCallback != null)
            {
                OnTencentPayCallback(false, null);
            }
            return;
        }

        int payChannel = Convert.ToInt32(data["payChannel"]);
        int provideState = Convert.ToInt32(data["provideState"]);
        int saveNum = Convert.ToInt32(data["saveNum"]);
        // A value that is not a string, such as a number, becomes null through the as cast.
        string resultMsg = data["resultMsg"] as string;
        string extendInfo = data["extendInfo"] as string;
        var payResult = new TencentPayResult
        {
            resultCode = resultCode,
            payChannel = payChannel,
            payState = payState,
            provideState = provideState,
            saveNum = saveNum,
            resultMsg = resultMsg,
            extendInfo = extendInfo,
        };

        if (OnTencentPayCallback != null)
        {
            OnTencentPayCallback(true, payResult);
        }
    }

    /// <summary>
    /// After the game login succeeds, sends the Tencent credentials and zone to the server.
    /// loginInfo must be set by then, or this throws.
    /// </summary>
    private void handleLoginCharacterResult(LoginErrorCode result)
    {
        if (result != LoginErrorCode.Success)
            return;

        // The report includes neither openKey, status, type nor memo from loginInfo; ZoneId is
        // converted to a string at send time.
        var req = ReportTencentLoginInfo.Build(
            loginInfo.userId,
            loginInfo.userKey,
            loginInfo.payToken,
            loginInfo.sessionId,
            loginInfo.sessionType,
            loginInfo.pf,
            loginInfo.pfKey,
            ZoneId.ToString());

        NetworkCore.Instance.Send(req, null);
    }
}
