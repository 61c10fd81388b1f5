/*
 * Base client singleton: Instance creates a plain ClientCore on first use if the shared field is
 * still empty, Init is an empty hook for subclasses, and Update handles pending network work on
 * the calling thread.
 */
namespace SolriVio.Client
{
    /// <summary>
    /// 客户端系统核心类
    /// </summary>
    public class ClientCore
    {
        /// <summary>
        /// Shared with GameWorld, whose static constructor stores a GameWorld here, so Instance
        /// returns that object once the constructor has run.
        /// </summary>
        protected static ClientCore instance;

        /// <summary>
        /// 客户端核心类实例
        /// </summary>
        public static ClientCore Instance 
        {
            get
            {
                if (instance == null)
                {
                    instance = new ClientCore();
                }
                return instance;
            }
        }     

        /// <summary>
        /// 构造函数
        /// </summary>
        public ClientCore()
        {            
        }
 
        /// <summary>
        /// 初始化操作
        /// </summary>
        public virtual void Init()
        {
            
        }

        /// <summary>
        /// 更新操作
        /// </summary>
        public void Update()
        {
            //处理网络事件
            NetworkCore.Instance.PeekAllConnectionEvents();
            // In each Update, queued connection events are handled before injected messages.
            NetworkCore.Instance.ExecuteSimulateMessages();
        }
    }
}
