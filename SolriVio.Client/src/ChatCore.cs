/*
 * Holds the chat settings read from configuration in a single shared instance. Init must run
 * before ChatConfig is read; until then the property is null, because the private constructor sets
 * nothing.
 */
using SolriVio.Client.Config;
namespace SolriVio.Client
{
    public sealed class ChatCore
    {
        private static readonly ChatCore instance = new ChatCore();
        public static ChatCore Instance
        {
            get { return instance;}
        }

        private SolriVio.Client.Config.Chat chatConfig;
        public SolriVio.Client.Config.Chat ChatConfig { get { return chatConfig; } private set { chatConfig = value; } }

        private ChatCore()
        {
        }

        public void Init()
        {
            ChatConfig = SolriVio.Base.ConfigManager.Instance.GetConfig<SolriVio.Client.Config.Chat>();
        }
    }
}
