/*
 * Single scene instance, reached through Instance once Awake has run, that copies the OS, device
 * identifier and device model strings from Unity's SystemInfo in Start. The three properties stay
 * null until Start has run.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SystemInfoCollector : MonoBehaviour
    {
        private static SystemInfoCollector instance = null;
        public static SystemInfoCollector Instance
        {
            get
            {
                return instance;
            }
        }

        public string OSVersion { get; private set; }
        public string MacAddress { get; private set; }
        public string Platform { get; private set; }

        void Awake()
        {
            // Only one collector is expected; any later one would replace the static reference.
            OlympusDebug.Assert(null == instance);
            instance = this;
        }

        // Use this for initialization
        void Start()
        {
            OSVersion = SystemInfo.operatingSystem;
            // This property holds the device unique identifier.
            MacAddress = SystemInfo.deviceUniqueIdentifier;
            Platform = SystemInfo.deviceModel;
        }
    }
}
