/*
 * Wraps one IPv4 TCP socket to a single host and port using SocketAsyncEventArgs, so connect,
 * receive and send complete on socket callback threads. Outgoing payloads are framed as two sync
 * bytes plus a 16-bit length and queued, with at most one send in flight at a time. Incoming bytes
 * pass through a small state machine that checks the sync bytes, reads the length and then the
 * rest of the frame. Connect results, received frames and closes become Event items on a queue
 * guarded by lock(this), which the owner drains on its own thread through PeekEvent.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SolriVio.Client
{
    /// <summary>
    /// 客户端与服务器的连接管理对象
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// 正在链接状态
        /// </summary>
        public const int CONNECTING = 0;
        
        /// <summary>
        /// 已经链接状态
        /// </summary>
        public const int CONNECTED = 1;

        /// <summary>
        /// 未链接状态
        /// </summary>
        public const int UNCONNECTED = 2;

        /// <summary>
        /// 链接已关闭状态
        /// </summary>
        public const int CLOSED = 3;

        /// <summary>
        /// 发送队列最大元素个数
        /// </summary>
        private const int MAX_SEND_QUEUE_COUNT = 20;

        /// <summary>
        /// DNS解析状态类
        /// </summary>
        class ResolveState
        {
            /// <summary>
            /// Carries the host name into the DNS callback as the async state; the resolved entry
            /// is stored on it once the lookup completes.
            /// </summary>
            string hostName;
            IPHostEntry resolvedIPs;

            public ResolveState(string host)
            {
                this.hostName = host;
            }
            public IPHostEntry IPs
            {
                get { return resolvedIPs; }
                set { resolvedIPs = value; }
            }

            public string host
            {
                get { return hostName; }
                set { hostName = value; }
            }
        }

        /// <summary>
        /// 异步事件类型
        /// </summary>
        struct Event
        {
            /// <summary>
            /// 异步事件类型
            /// </summary>
            public int type;

            /// <summary>
            /// 异步信息数据
            /// </summary>
            public object data;
        }


        /// <summary>
        /// 套接字对象
        /// </summary>
        System.Net.Sockets.Socket _socket;

        /// <summary>
        /// 链接事件参数集合
        /// </summary>
        SocketAsyncEventArgs _connSae;

        /// <summary>
        /// 接收事件参数集合
        /// </summary>
        SocketAsyncEventArgs _recvSae;

        /// <summary>
        /// 发送事件参数集合
        /// </summary>
        SocketAsyncEventArgs _sendSae;

        /// <summary>
        /// 主机地址
        /// </summary>
        string _host;

        /// <summary>
        /// 端口
        /// </summary>
        int _port;

        /// <summary>
        /// 链接状态
        /// </summary>
        int _status;

        /// <summary>
        /// 缓存
        /// </summary>
        byte[] _buffer;

        /// <summary>
        /// 是否正在发送
        /// </summary>
        bool _inSending;

        /// <summary>
        /// 异步事件队列
        /// </summary>
        Queue<Event> _eventQueue;

        /// <summary>
        /// 发送队列
        /// </summary>
        Queue<byte[]> _sendQueue;

        /// <summary>
        /// 发送调度回调队列
        /// </summary>
        Queue<Action> sendCallbackQueue;


        /// <summary>
        /// 链接状态
        /// </summary>
        public int Status
        {
            get { return _status; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public Connection(string host, int port)
        {
            // A new connection starts UNCONNECTED; Connect moves it to CONNECTING, OnConnectEvent
            // to CONNECTED or back to UNCONNECTED, and OnCloseEvent to CLOSED.
            _socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _status = UNCONNECTED;
            _inSending = false;

            _host = host;
            _port = port;
            _eventQueue = new Queue<Event>();
            // Holds one frame. Its 65,539 bytes exceed the largest length a signed 16-bit field
            // can announce (32,767), so ReceiveTo stays inside it.
            _buffer = new byte[1024 * 64 + 3];
            _sendQueue = new Queue<byte[]>();
            // Holds one callback per entry of _sendQueue, in the same order; Send adds to both and
            // OnSendEvent removes from both, which keeps them aligned.
            sendCallbackQueue = new Queue<Action>();
        }

        /// <summary>
        /// 连接
        /// </summary>
        public void Connect()
        {
            bool isIP;
            IPAddress ip;
            lock (this)
            {
                // A call while a connect is pending or done is ignored; UNCONNECTED and CLOSED
                // both go on.
                if (this._status == CONNECTING || this._status == CONNECTED)
                {
                    return;
                }
                this._status = CONNECTING;                
                isIP = IPAddress.TryParse(_host, out ip);
            }

            // A literal address skips DNS; a name goes through the asynchronous lookup, whose
            // callback then calls StartConnect.
            if (!isIP)
            {
                ResolveState ds = new ResolveState(_host);
                Dns.BeginGetHostEntry(ds.host,
                        new AsyncCallback(GetHostEntryCallback), ds);
            }
            else
            {                
                StartConnect(ip);
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            // Disposes the three event-arg objects and the socket, then records the close; because
            // e is null, any queued close event reports CLOSE_BY_SELF.
            if (_connSae != null)
            {
                _connSae.Dispose();
            }
            if (_recvSae != null)
            {
                _recvSae.Dispose();
            }
            if (_sendSae != null)
            {
                _sendSae.Dispose();
            }
            _socket.Close();
            OnCloseEvent(null);
        }

        /// <summary>
        /// 取出事件
        /// </summary>
        /// <param name="handler"></param>
        public void PeekEvent(Action<int, System.Object> handler)
        {            
            // Drains events in arrival order on the caller's thread; the lock covers only each
            // dequeue, so socket callbacks can keep enqueueing while the handler runs.
            while (_eventQueue.Count > 0)
            {
                Event evt;
                lock (this)
                {
                    evt = _eventQueue.Dequeue();
                }
                handler(evt.type, evt.data);
            }
        }

        /// <summary>
        /// 发送出信息
        /// </summary>
        /// <param name="message"></param>
        public void Send(byte[] message, Action todo = null)
        {
            lock (this)
            {
                if (_status != CONNECTED)
                {
                    return;
                }

                if (_sendQueue.Count >= MAX_SEND_QUEUE_COUNT)
                {
                    return;
                }

                // Frame layout: sync byte 1, sync byte 2, a 16-bit little-endian total length,
                // then the payload. A 10-byte payload gives length 14, so the receiver finds 0x0E
                // 0x00 at offsets 2 and 3.
                short bufLength = (short)message.Length;
                short length = (short)(bufLength+4);
                using (MemoryStream ms = new MemoryStream(length))
                {
                    BinaryWriter writer = new BinaryWriter(ms);
                    writer.Write(NetworkCore.SYNC_MARK_CODE1);
                    writer.Write(NetworkCore.SYNC_MARK_CODE2);
                    writer.Write(length);
                    writer.Write(message);
                    writer.Flush();
                    
                    _sendQueue.Enqueue(ms.GetBuffer());
                    sendCallbackQueue.Enqueue(todo);
                    // StartSend returns at once when a send is already in flight; the new frame
                    // waits until OnSendEvent reaches it.
                    StartSend();
                }
            }
        }

        /// <summary>
        /// 开始连接
        /// </summary>
        private void StartConnect(IPAddress ip)
        {
            bool onComplete;
            lock (this)
            {
                // Stops if the status left CONNECTING in the meantime, for example through Close
                // while DNS was resolving.
                if (this._status != CONNECTING)
                {
                    return;
                }
                if (this._connSae != null)
                {
                    this._connSae.Dispose();
                }
                this._connSae = new SocketAsyncEventArgs();
                this._connSae.RemoteEndPoint = new IPEndPoint(ip, _port);
                this._connSae.Completed += new EventHandler<SocketAsyncEventArgs>(this.HandleConnectCompleted);
                // ConnectAsync returns false when it finished synchronously; Completed is then not
                // raised, so the result is handled here. Receive and send use the same pattern.
                onComplete = this._socket.ConnectAsync(this._connSae);
            }
            if (!onComplete)
            {
                this.OnConnectEvent();
            }
        }

        /// <summary>
        /// 开始接收
        /// </summary>
        private void StartReceive()
        {
            if (_recvSae != null)
            {
                _recvSae.Dispose();
            }
            // A fresh args object has Offset and BytesTransferred at 0, so ReceiveTo(1) starts a
            // new frame at index 0 of _buffer; this is also how a bad or finished frame is
            // discarded.
            _recvSae = new SocketAsyncEventArgs();
            this._recvSae.Completed += new EventHandler<SocketAsyncEventArgs>(this.HandleReceiveCompleted);
            this.ReceiveTo(1);
        }

        /// <summary>
        /// 开始发送
        /// </summary>
        private void StartSend()
        {
            // Only one SendAsync is outstanding at a time; the head frame stays in the queue
            // (Peek) until OnSendEvent confirms and dequeues it.
            if (this._inSending)
            {
                return;
            }
            if (this._sendSae != null)
            {
                this._sendSae.Dispose();
            }
            this._inSending = true;
            this._sendSae = new SocketAsyncEventArgs();
            byte[] buffer = this._sendQueue.Peek();
            this._sendSae.SetBuffer(buffer, 0, buffer.Length);
            this._sendSae.Completed += new EventHandler<SocketAsyncEventArgs>(this.HandleSendCompleted);
            bool OnCompleted = this._socket.SendAsync(this._sendSae);
            if (!OnCompleted)
            {
                this.OnSendEvent();
            }
        }

        /// <summary>
        /// 用于接收的时候处理数据包长度
        /// </summary>
        /// <param name="length"></param>
        private void ReceiveTo(int length)
        {
            // Reads until _buffer holds length bytes in total, continuing after what this args
            // object already has. Example: after 1 byte read at offset 0, ReceiveTo(2) uses offset
            // 1, count 1; after that, ReceiveTo(4) uses offset 2, count 2.
            int offset = this._recvSae.Offset + this._recvSae.BytesTransferred;
            int count = length - offset;
            this._recvSae.SetBuffer(this._buffer, offset, count);
            if (!this._socket.ReceiveAsync(this._recvSae))
            {
                this.OnReceiveEvent();
            }
        }

        private void GetHostEntryCallback(IAsyncResult ar)
        {
            ResolveState ds = (ResolveState)ar.AsyncState;
            try
            {
                ds.IPs = Dns.EndGetHostEntry(ar);
                // Only the first resolved IPv4 address is tried, since the socket is IPv4. A failed
                // lookup throws from EndGetHostEntry.
                IPAddress ip = ds.IPs.AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                // If no IPv4 entry exists, the first address of any family is used; an empty list
                // throws here and ends in the catch below.
                this.StartConnect(ip ?? ds.IPs.AddressList[0]);
            }
            catch (Exception)
            {
                // Reported as a failed connect: the socket never connected.
                this.OnConnectEvent();
            }
        }

        /// <summary>
        /// 关闭事件处理
        /// </summary>
        private void OnCloseEvent(SocketAsyncEventArgs e)
        {
            Event evt;
            evt.type = NetworkCore.EVENT_CLOSE;
            // A null e means the close came from Close(); receive or send failures pass their args
            // and report CLOSE_BY_REMOTE.
            evt.data = (e == null) ? NetworkCore.CLOSE_BY_SELF : NetworkCore.CLOSE_BY_REMOTE;
            lock (this)
            {
                // Only an established connection reports a close, so one that never connected goes
                // to CLOSED without an event.
                if (this._status == CONNECTED)
                {
                    this._eventQueue.Enqueue(evt);
                }
                this._status = CLOSED;
            }
        }

        /// <summary>
        /// 取到链接的事件
        /// </summary>
        private void OnConnectEvent()
        {
            lock (this)
            {
                // A connect that completes after Close is ignored.
                if (this._status == CLOSED)
                {
                    return;
                }
                if (this._socket.Connected)
                {
                    this._status = CONNECTED;
                }
                else
                {
                    this._status = UNCONNECTED;
                }
                Event evt;
                evt.type = NetworkCore.EVENT_OPEN;
                // The event data is the bool success flag, read by NetworkCore's EVENT_OPEN
                // handler.
                evt.data = this._socket.Connected;
                this._eventQueue.Enqueue(evt);
                if (!this._socket.Connected)
                {
                    // The failed socket is replaced so a later Connect on this object can retry,
                    // as the status is back to UNCONNECTED.
                    this._socket.Close();
                    this._socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                if (this._socket.Connected)
                {
                    this.StartReceive();
                }
            }
        }

        /// <summary>
        /// 得到接收到的数据包的事件
        /// </summary>
        private void OnReceiveEvent()
        {
            // Zero bytes with Success means the peer closed the stream; either case ends the
            // connection as a remote close.
            if (this._recvSae.SocketError != SocketError.Success || this._recvSae.BytesTransferred <= 0)
            {
                this.OnCloseEvent(this._recvSae);
                return;
            }
            // seg is the number of frame bytes now in _buffer, counted from index 0.
            int seg = this._recvSae.Offset;
            seg += this._recvSae.BytesTransferred;
            if (seg < 1)
            {
                this.ReceiveTo(1);
                return;
            }
            if (seg == 1)
            {
                // A wrong sync byte drops what was read and resynchronises by starting over with a
                // one-byte read.
                if (this._buffer[0] != NetworkCore.SYNC_MARK_CODE1)
                {
                    this.StartReceive();
                    return;
                }
                this.ReceiveTo(2);
                return;
            }
            if (seg == 2)
            {
                if (this._buffer[1] != NetworkCore.SYNC_MARK_CODE2)
                {
                    this.StartReceive();
                    return;
                }
                this.ReceiveTo(4);
                return;
            }

            // A partial read of the length field (seg 3) continues until all four header bytes are
            // in.
            if (seg < 4)
            {
                this.ReceiveTo(4);
                return;
            }

            // The length counts the header too, so values below 4 cannot be valid and the frame is
            // dropped.
            short packLength = BitConverter.ToInt16(this._buffer, 2);
            if (packLength < 4)
            {
                this.StartReceive();
                return;
            }
            // Example: length 14 with seg 4 asks for 10 more bytes; short reads come back here
            // until seg reaches 14.
            if (seg < packLength)
            {
                this.ReceiveTo(packLength);
                return;
            }

            // The copied pack keeps the 4-byte header in front of the payload.
            byte[] pack = new byte[packLength];
            Array.Copy(this._buffer, pack, packLength);

            Event evt;
            evt.type = NetworkCore.EVENT_MESSAGE;
            evt.data = pack;
            lock (this)
            {
                // Frames arriving after the connection closed are dropped.
                if (this._status != CLOSED)
                {
                    this._eventQueue.Enqueue(evt);
                }
            }
            this.StartReceive();
        }

        /// <summary>
        /// 信息发送完成的处理
        /// </summary>
        private void OnSendEvent()
        {
            // A send error closes the connection as a remote close; the queues are left as they
            // are.
            if (this._sendSae.SocketError != SocketError.Success)
            {
                this.OnCloseEvent(this._sendSae);
                return;
            }

            lock (this)
            {
                // The sent frame is removed with its callback, and the callback runs on whichever
                // thread completed the send, with the lock held.
                this._sendQueue.Dequeue();
                Action todo = sendCallbackQueue.Dequeue();
                if (todo != null)
                    todo();
                // Sending stops when the queue is empty or the status is no longer CONNECTED;
                // clearing _inSending lets the next Send start again.
                if (this._sendQueue.Count <= 0 || this._status != CONNECTED)
                {
                    this._inSending = false;
                    return;
                }
                byte[] buffer = this._sendQueue.Peek();
                // The same args object is reused for the next frame; a synchronous completion
                // recurses into this method.
                this._sendSae.SetBuffer(buffer, 0, buffer.Length);
                if (!this._socket.SendAsync(this._sendSae))
                {
                    this.OnSendEvent();
                }
            }
        }

        private void HandleConnectCompleted(object sender, SocketAsyncEventArgs e)
        {
            this.OnConnectEvent();
        }
        

        private void HandleReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            // Completion handlers take the lock and ignore callbacks after CLOSED, so a late
            // completion does not touch disposed args.
            lock (this)
            {
                if (Status == CLOSED)
                {
                    return;
                }
                this.OnReceiveEvent();
            }
        }

        private void HandleSendCompleted(object sender, SocketAsyncEventArgs e)
        {
            lock (this)
            {
                if (Status == CLOSED)
                {
                    return;
                }
                this.OnSendEvent();
            }
        }
    }
}
