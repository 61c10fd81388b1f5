/*
 * Singleton that owns one Connection per configured host and uses the first to connect as the
 * current link. SetServer installs the host list, AssureConnect starts connections to each host in
 * parallel, and PeekAllConnectionEvents, called from ClientCore.Update, feeds each connection's
 * events to HanldeNetworkEvent. The first successful open closes the others and raises
 * OnNetworkOpen, only a close of the current link raises OnNetworkClose, and received frames go to
 * CommandCore. SimulateReceivedMessage and ExecuteSimulateMessages let code inject frames that
 * take the same path into CommandCore.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace SolriVio.Client
{
    public class NetworkCore
    {
        /// <summary>
        /// The two sync bytes that open every frame, written by Connection.Send and checked when
        /// receiving.
        /// </summary>
        public const char SYNC_MARK_CODE1 = 'S';
        public const char SYNC_MARK_CODE2 = 'M';
        /// <summary>
        /// 打开事件
        /// </summary>
        public const int EVENT_OPEN = 0;
        /// <summary>
        /// 消息事件
        /// </summary>
        public const int EVENT_MESSAGE = 1;
        /// <summary>
        /// 关闭事件
        /// </summary>
        public const int EVENT_CLOSE = 2;

        /// <summary>
        /// 被服务器端关闭连接;
        /// </summary>
        public const int CLOSE_BY_REMOTE = 0;
        /// <summary>
        /// 自己关闭
        /// </summary>
        public const int CLOSE_BY_SELF = 1;

        /// <summary>
        /// 打开网络连接的事件的委托类型
        /// </summary>
        public delegate void NetworkOpenEvent(Connection conn, bool success);

        /// <summary>
        /// 关闭网络连接事件的委托类
        /// </summary>
        public delegate void NetworkCloseEvent(Connection conn, bool byRemote);

        /// <summary>
        /// Host list and shared port from SetServer; Hosts[i] belongs to allConns[i].
        /// </summary>
        struct ServerInfo
        {
            internal int ID;
            internal string Name;
            internal string[] Hosts;
            internal int Port;
        }

        /// <summary>
        /// One slot per host, null until AssureConnect fills it or after the slot is closed and
        /// cleared.
        /// </summary>
        Connection[] allConns;
        Connection currentConn;
        ServerInfo serverInfo;

        Queue simulateMessages;

        /// <summary>
        /// 网络连接打开事件
        /// </summary>
        public event NetworkOpenEvent OnNetworkOpen;

        /// <summary>
        /// 网络连接关闭事件
        /// </summary>
        public event NetworkCloseEvent OnNetworkClose;

        /// <summary>
        /// 网络核心类实例
        /// </summary>
        public static NetworkCore Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public NetworkCore()
        {
            allConns = new Connection[0];
            currentConn = null;
            simulateMessages = new Queue(100);
            // The synchronized wrapper lets single Enqueue and Dequeue calls come from different
            // threads.
            simulateMessages = Queue.Synchronized(simulateMessages);
        }


        /// <summary>
        /// 设置服务器
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="hosts"></param>
        /// <param name="port"></param>
        public void SetServer(int id, string name, string[] hosts, int port)
        {
            serverInfo.ID = id;
            serverInfo.Name = name;
            serverInfo.Hosts = hosts;
            serverInfo.Port = port;
            // Old connections are closed and then dropped with the old array, so their close
            // events are never pumped.
            foreach (Connection conns in allConns)
            {
                if (conns != null)
                {
                    conns.Close();
                }
            }
            allConns = new Connection[hosts.Length];
            currentConn = null;
        }

        /// <summary>
        /// 确保连接
        /// </summary>
        public void AssureConnect()
        {
            if (IsConnected)
            {
                return;
            }
            for (int i = 0; i < allConns.Length; i++)
            {
                Connection conn = allConns[i];
                string host = serverInfo.Hosts[i];

                // Empty or closed slots get a new Connection; slots already connecting or
                // connected are left alone, and the rest retry Connect.
                if (conn == null || conn.Status == Connection.CLOSED)
                {
                    conn = new Connection(host, serverInfo.Port);
                    allConns[i] = conn;
                }
                if (conn.Status == Connection.CONNECTED || conn.Status == Connection.CONNECTING)
                {
                    continue;
                }
                conn.Connect();
            }
        }

        public void CloseAConnection()
        {
            // Closes only the first slot; if it is current, its close event is pumped later and
            // raises OnNetworkClose with byRemote false.
            if (allConns.Length > 0 && allConns[0] != null)
                allConns[0].Close();
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void CloseConnection()
        {
            for (int i = 0; i < allConns.Length; i++)
            {
                if (allConns[i] == null)
                {
                    continue;
                }
                // Slots are cleared right after Close, so their queued close events are not pumped
                // and OnNetworkClose is not raised from here.
                allConns[i].Close();
                allConns[i] = null;
            }
            currentConn = null;
        }

        /// <summary>
        /// 发送信息到网络上
        /// </summary>
        /// <param name="message"></param>
        public void Send(byte[] message, Action todo = null)
        {
            if (currentConn == null || currentConn.Status != Connection.CONNECTED)
            {
                return;
            }
            currentConn.Send(message, todo);
        }

        /// <summary>
        /// 是否已经链接
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return (this.currentConn != null && this.currentConn.Status == Connection.CONNECTED);
            }
        }

        /// <summary>
        /// 处理所有线路的异步事件
        /// </summary>
        public void PeekAllConnectionEvents()
        {
            foreach (Connection curConn in allConns)
            {
                if (curConn == null)
                {
                    continue;
                }
                // The lambda passes the source connection along; handlers may close and clear
                // other slots during the loop.
                curConn.PeekEvent((int type, object data) => { HanldeNetworkEvent(curConn, type, data); });                
            }
        }

        /// <summary>
        /// 执行模拟包信息
        /// </summary>
        public void ExecuteSimulateMessages()
        {
            // Runs injected frames on the calling thread, in the order they were queued.
            while (simulateMessages.Count > 0)
            {
                byte[] msgBuffer = simulateMessages.Dequeue() as byte[];
                CommandCore.Instance.ExecuteCommandFromMessage(msgBuffer);
            }
        }


        /// <summary>
        /// 模拟接收到网上来的包
        /// </summary>
        /// <param name="message"></param>
        public void SimulateReceivedMessage(byte[] message)
        {
            // Four zero bytes take the place of the sync bytes and length, so injected buffers
            // match received frames. A 6-byte message becomes a 10-byte buffer with the message at
            // offsets 4 to 9.
            byte[] containHeadMsg = new byte[message.Length + 4];
            Buffer.BlockCopy(message, 0, containHeadMsg, 4, message.Length);
            simulateMessages.Enqueue(containHeadMsg);
        }


        private void HanldeNetworkEvent(Connection conn, int type, object data)
        {
            switch (type)
            {
                case EVENT_OPEN:
                    {
                        // Once a current connection exists, later open events are ignored.
                        if (this.currentConn != null)
                        {
                            return;
                        }
                        if ((bool)data)
                        {
                            // The first successful open wins; every other slot is closed and
                            // cleared.
                            this.currentConn = conn;
                            for (int i = 0; i < allConns.Length; i++)
                            {
                                if (allConns[i] == currentConn)
                                {
                                    continue;
                                }
                                if (allConns[i] == null)
                                {
                                    continue;
                                }
                                allConns[i].Close();
                                allConns[i] = null;
                            }
                        }
                        else
                        {
                            // A failed open closes and clears its slot; OnNetworkOpen fires only
                            // when no slot is left, with a null connection and false. With three
                            // hosts, the first two failures return early and the third raises the
                            // event.
                            for (int i = 0; i < allConns.Length; i++)
                            {
                                if (allConns[i] == conn)
                                {
                                    allConns[i].Close();
                                    allConns[i] = null;
                                }
                            }
                            for (int i = 0; i < allConns.Length; i++)
                            {
                                if (allConns[i] != null)
                                {
                                    return;
                                }
                            }
                        }
                        if (OnNetworkOpen != null)
                        {
                            OnNetworkOpen(this.currentConn, (bool)data);
                        }
                        break;
                    }
                case EVENT_CLOSE:
                    {
                        // Closes of connections other than the current one are ignored.
                        if (conn != currentConn)
                        {
                            return;
                        }
                        currentConn = null;
                        if (OnNetworkClose != null)
                        {
                            // CLOSE_BY_REMOTE maps to true, CLOSE_BY_SELF to false.
                            OnNetworkClose(conn, ((int)data == CLOSE_BY_REMOTE));
                        }
                        break;
                    }
                case EVENT_MESSAGE:
                    {
                        // data is the whole frame, header included.
                        CommandCore.Instance.ExecuteCommandFromMessage((byte[])data);
                        break;
                    }
            }
        }

        /// <summary>
        /// Created eagerly when the class is initialised; Instance returns this object.
        /// </summary>
        static NetworkCore _instance = new NetworkCore();
    }
}
