/*
 * Calls Java methods on the current Android activity by name: one for each of three login routes,
 * and one for payment. Each call looks up the activity again through UnityPlayer. RechargeWithNum
 * builds a JSON request from the current login info and zone id, using JsonFx, and passes it to
 * the activity's "pay" method.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TencentApiWrapper {

    public static void QQLogin()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("qqLogin");
    }

    public static void WXLogin()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("wxLogin");
    }

    public static void AutoLogin()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("autoLogin");
    }

    public static void RechargeWithNum(int num)
    {
        var loginInfo = TencentCallback.Instance.CurrentLoginInfo;
        // Without login info or a positive zone id, the request is silently skipped.
        if (loginInfo == null)
            return;
        int zoneId = TencentCallback.Instance.ZoneId;
        if (zoneId <= 0)
            return;

        // Every value is sent as a string, so zoneId and num are converted with ToString.
        var param = new Dictionary<string, string> { 
            { "userId", loginInfo.userId}, 
            { "userKey", loginInfo.userKey }, 
            { "pf", loginInfo.pf },
            { "pfKey", loginInfo.pfKey }, 
            { "zoneId", zoneId.ToString() }, 
            { "saveValue", num.ToString() }, 
            { "type", loginInfo.type } 
        };

        string json = JsonFx.Json.JsonWriter.Serialize(param);
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("pay", json);
    }

}
