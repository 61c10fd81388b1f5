// Stand-in for the Unity engine's bridge to the phone's Java side (plain stand-in, not the Java SDKs). A sign-in
// call (qqLogin, wxLogin, autoLogin) answers on the engine's thread, as the Java side would, by sending
// loginCallBack to the object that holds the TencentCallback script, with a test account made here (TESTUSER0001,
// or the environment's SOLRIVIO_TEST_ACCOUNT, so that two Players sign in as two phones would); autoLogin
// answers failure until a sign-in happened in this run. pay always answers unpaid. Every other call
// (reporting, init) does nothing.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private const string CallbackClass = "TencentCallback";
        private static string signedInType;

        internal readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        /// <summary>Static fields read are objects of the Java side (the current activity).</summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object value = typeof(FieldType) == typeof(AndroidJavaObject) ? new AndroidJavaObject(className + "." + fieldName) : null;
            return (FieldType)value;
        }

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "qqLogin":
                    SignIn("2");
                    break;
                case "wxLogin":
                    SignIn("1");
                    break;
                case "autoLogin":
                    if (signedInType == null)
                    {
                        Answer("loginCallBack", new Dictionary<string, string> { { "status", "0" } });
                    }
                    else
                    {
                        SignIn(signedInType);
                    }
                    break;
                case "pay":
                    Answer("payCallBack", new Dictionary<string, object>
                    {
                        { "resultCode", -1 }, { "payState", 1 }, { "payChannel", 0 }, { "provideState", 0 },
                        { "saveNum", 0 }, { "resultMsg", "not paid" }, { "extendInfo", "" },
                    });
                    break;
            }
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        private static void SignIn(string type)
        {
            signedInType = type;
            Answer("loginCallBack", new Dictionary<string, string>
            {
                { "status", "1" }, { "userId", System.Environment.GetEnvironmentVariable("SOLRIVIO_TEST_ACCOUNT") ?? "TESTUSER0001" }, { "userKey", "test-user-key" }, { "openKey", "test-open-key" },
                { "payToken", "test-pay-token" }, { "pf", "desktop" }, { "pfKey", "test-pf-key" }, { "sessionId", "openid" },
                { "sessionType", "kp_actoken" }, { "type", type }, { "memo", "test account" },
            });
        }

        /// <summary>UnitySendMessage: at the end of the frame, to the object holding the callback script.</summary>
        private static void Answer(string method, object data)
        {
            string json = JsonSerializer.Serialize(data);
            Engine.Post(() =>
            {
                foreach (GameObject go in Engine.SceneObjects.ToArray())
                {
                    if (go.GetComponent(CallbackClass) != null)
                    {
                        go.SendMessage(method, json);
                        return;
                    }
                }
                Debug.LogWarning("No object holds " + CallbackClass + " for " + method);
            });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
