/*
 * Forwards registration, login and payment events from Unity to an Android analytics SDK through
 * JNI. Awake stores this component as the static Instance, then initializes the Java class with
 * the current activity. Each On* method calls a static Java method of the same name, but only when
 * initialization got as far as creating appCpaClass.
 */
using UnityEngine;

public class AppCPAWrapper : MonoBehaviour {

    private const string appKey   = "YOUR_TALKINGDATA_APP_KEY";
    private const string channelId = "official";

    private static AppCPAWrapper instance;
    public static AppCPAWrapper Instance { get { return instance; } }

    AndroidJavaClass appCpaClass;
    AndroidJavaObject mContext;

    void Awake()
    {
        instance = this;

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        mContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Without an activity there is nothing to initialize with, so appCpaClass stays null and
        // every later event call returns at once.
        if (mContext == null) { return;}

        appCpaClass = new AndroidJavaClass("com.tendcloud.appcpa.TalkingDataAppCpa");
        if (appCpaClass == null) {return;}

        appCpaClass.CallStatic("init", mContext, appKey, channelId);

    }

    public void OnRegister(string userId)
    {
        // A null class means Awake stopped early or has not run yet, so the event is dropped.
        if (appCpaClass == null) {return; }
        appCpaClass.CallStatic("onRegister", userId);
    }

    public void OnLogin(string userId)
    {
        if (appCpaClass == null) {return;}
        appCpaClass.CallStatic("onLogin", userId);
    }

    public void OnPay(string userId, string orderId, int amount, string currency)
    {
        if (appCpaClass == null) { return; }
        appCpaClass.CallStatic("onPay", userId, orderId, amount, currency);
    }

}
