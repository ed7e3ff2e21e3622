/*
 * Carries message structs between two local processes over TCP on the loopback address. Each
 * message is wrapped in a TransportMessage with an id, serialized with BinaryFormatter and sent as
 * a frame: a 4-byte little-endian length followed by the payload. A reader thread started by
 * BeginReading decodes frames and hands them to handleMessageDelegate subscribers, while
 * SendMessageSync waits for an entry under its id in responsesQueue. The server listens from port
 * 13000 upwards and numbers its messages 1, 2, 3 and so on, while the client connects to a given
 * port and numbers -1, -2, -3. Read, write and timeout failures all end in Disconnect, which stops
 * the reader and raises onDisconnectDelegate.
 */
using FastFotoCore.ScanJob;
using FastFotoCore.ScanJob.Protocols;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using TWAINWorkingGroup;
using TWAINWorkingGroupToolkit;

namespace FastFotoCore.TransportClientServer
{
    public abstract class Transport
    {
        public const string connectionIp = "127.0.0.1";
        // The protocol's messages are a few hundred bytes; a length field beyond this is not a frame.
        private const int _maxMessageLength = 1024 * 1024;
        public delegate void HandleMessageDelegate(TransportMessage transportMessage);
        /// <summary>
        /// Raised on the reader thread for each decoded frame, so handlers run off the sender's
        /// thread.
        /// </summary>
        public event HandleMessageDelegate handleMessageDelegate;
        /// <summary>
        /// Set by the subclasses' connection methods. Reading or sending while it is null throws
        /// inside the caught blocks and ends in Disconnect.
        /// </summary>
        public TcpClient tcpClient { get; protected set; } = null;

        /// <summary>
        /// Static, so one lock covers every Transport instance in the process. Id assignment and
        /// the frame write happen together, and frames written from different threads never
        /// interleave on a stream.
        /// </summary>
        protected static readonly object _writeMessageSyncObject = new object();

        /// <summary>
        /// Next id to hand out. Each subclass sets the start value, and ModifyMessageId moves it
        /// one step away from zero.
        /// </summary>
        protected volatile int _messageId = 0;
        protected volatile bool _shouldThreadsStop = false;

        /// <summary>
        /// Replies keyed by the id of the message they answer. Nothing in this class adds entries;
        /// WaitAndProcessMessageResponse only polls, reads and removes them.
        /// </summary>
        public readonly ConcurrentDictionary<int, object> responsesQueue = new ConcurrentDictionary<int, object>();

        public event Action onDisconnectDelegate;

        /// <summary>
        /// Can run more than once, e.g. once from a timeout and once from the reader's catch, and
        /// each call raises onDisconnectDelegate again.
        /// </summary>
        public void Disconnect()
        {
            tcpClient?.Close();
            _shouldThreadsStop = true;
            OnDisconnectDelegate();
        }

        /// <summary>
        /// Returns as soon as the frame is written. Pass inheritedId to send under an existing id,
        /// e.g. to answer a request with the id it came with; 0 asks for a fresh id.
        /// </summary>
        public void SendMessageAsync<T>(T message, int inheritedId = 0) where T : struct
        {
            WriteMessage(message, inheritedId);
        }

        /// <summary>
        /// Blocks the calling thread until a response with the same id appears in responsesQueue or
        /// 10 seconds pass. On timeout the connection is dropped and handler is not called, and
        /// with a null handler it returns right after writing.
        /// </summary>
        public void SendMessageSync<T>(T message, Action<object> handler, int inheritedId = 0) where T : struct
        {
            int messageId = WriteMessage(message, inheritedId);
            WaitAndProcessMessageResponse(messageId, handler);
        }

        /// <summary>
        /// An open socket is not enough: a Ping must get a reply within the sync timeout. A
        /// timed-out ping also disconnects, so a false result here can leave the transport closed.
        /// </summary>
        public bool IsConnected()
        {
            bool isConnected = false;

            if(this.tcpClient != null && tcpClient.Connected)
            {
                Ping message = new Ping();
                bool pingGotResponse = false;

                SendMessageSync(message, (xObj) => 
                {
                    pingGotResponse = true;
                });

                isConnected = pingGotResponse;
            }

            return isConnected;
        }


        /// <summary>
        /// Advances _messageId after an id has been taken. The client counts down and the server
        /// counts up.
        /// </summary>
        protected abstract void ModifyMessageId();

        /// <summary>
        /// The thread keeps looping until Disconnect sets _shouldThreadsStop.
        /// </summary>
        public void BeginReading(string threadName)
        {
            Thread reading = new Thread(ReadThread);
            reading.Name = threadName;
            reading.Start();
        }
        private byte[] SerializeMessage(TransportMessage message)
        {
            byte[] bytes;

            BinaryFormatter bf = new BinaryFormatter();
            // leave room for length at the beginning
            using (var ms = new MemoryStream { Position = 4 })
            {
                // write the data
                bf.Serialize(ms, message);

                // ToArray returns the whole buffer from offset 0, including the four reserved zero
                // bytes, so the payload size is the total minus 4. For example, a 300-byte payload
                // gives a 304-byte array whose first bytes become 2C 01 00 00.
                bytes = ms.ToArray();
            }

            int dataSize = bytes.Length - 4;
            byte[] dataSizeArray = SerializeInt(dataSize);
            dataSizeArray.CopyTo(bytes, 0);

            return bytes;
        }

        private TransportMessage DeserializeMessage(byte[] bytes)
        {
            // The binder limits which types may be created while reading. An unlisted type raises
            // SerializationException, which ReadThread catches and turns into a disconnect.
            var bf = new BinaryFormatter { Binder = new MessageBinder() };

            TransportMessage transportMessage;
            using (var ms = new MemoryStream(bytes, 0, bytes.Length))
            {
                transportMessage = (TransportMessage)bf.Deserialize(ms);
            }

            return transportMessage;
        }

        /// <summary>
        /// Only the 4-byte header is awaited. The body is then read with blocking Read calls on the
        /// same stream.
        /// </summary>
        private async void ReadThread()
        {
            while (true)
            {
                try
                {
                    var stream = tcpClient.GetStream();
                    if (stream != Stream.Null)
                    {
                        byte[] bytes = new byte[4];
                        await stream.ReadAsync(bytes, 0, 4);
                        int length = DeserializeInt(bytes);
                        // A zero, negative or over-1-MiB length is taken as a broken stream rather
                        // than a frame, so the connection is dropped instead of allocating.
                        if (length > 0 && length <= _maxMessageLength)
                        {
                            int byteCount = length;
                            byte[] data = new byte[length];
                            int i = 0;
                            // Read may return fewer bytes than asked for, so the loop advances i
                            // until the whole payload has arrived.
                            while (byteCount > 0)
                            {
                                int read = stream.Read(data, i, byteCount);
                                if (read == 0)
                                    throw new EndOfStreamException("connection closed in the middle of a message");
                                byteCount -= read;
                                i += read;
                            }
                            TransportMessage message = DeserializeMessage(data);
                            Log.Debug(Log.Service.scanning, $"Received message of type: {message.message.GetType()}");
                            HandleMessage(message);
                        }
                        else
                        {
                            Log.Debug(Log.Service.scanning, "ReadThread. length {0} is not a message length. Disconnecting", length);
                            Disconnect();
                        }
                    }
                }
                catch (Exception exc)
                {
                    Log.Debug(Log.Service.scanning, "Conection lost: {0}", exc);
                    Disconnect();
                }

                // Checked only at the end of a pass, so a Disconnect anywhere in the pass ends the
                // loop.
                if (_shouldThreadsStop)
                {
                    break;
                }
            }
        }

        private int WriteMessage<T>(T message, int inheritedId = 0) where T : struct
        {
            int writtenMessageId;
            lock (_writeMessageSyncObject)
            {
                // 0 means assign a new id: the current counter is taken and then advanced, so the
                // server's first two messages get ids 1 and 2.
                if (inheritedId == 0)
                {
                    writtenMessageId  = this._messageId;
                    ModifyMessageId();
                }
                else
                {
                    writtenMessageId = inheritedId;
                }

                TransportMessage transportMessage = new TransportMessage(message, writtenMessageId);
                byte[] bytes = SerializeMessage(transportMessage);
                WriteToStream(bytes);
            }

            return writtenMessageId;
        }

        private void OnDisconnectDelegate()
        {
            if (onDisconnectDelegate == null)
            {
                return;
            }
            onDisconnectDelegate();
        }

        private void HandleMessage(TransportMessage message)
        {
            if (handleMessageDelegate == null)
            {
                return;
            }
            handleMessageDelegate(message);
        }

        /// <summary>
        /// Polls every 50 ms, so with the default 10000 ms timeout it checks about 200 times before
        /// giving up.
        /// </summary>
        private void WaitAndProcessMessageResponse(int messageNumber, Action<object> handler, int timeoutMiliseconds = 10000)
        {
            if (handler != null)
            {
                var startTime = DateTime.UtcNow;
                var currentTime = DateTime.UtcNow;

                while (!this.responsesQueue.ContainsKey(messageNumber) && (currentTime - startTime).TotalMilliseconds < timeoutMiliseconds)
                {
                    Thread.Sleep(50);
                    currentTime = DateTime.UtcNow;
                }
                if (!this.responsesQueue.ContainsKey(messageNumber))
                {
                    Log.Error(Log.Service.scanning, $"Message timeout reached for message with id: {messageNumber}");
                    this.Disconnect();
                    return;
                }


                // The handler runs on the waiting thread before the entry is removed.
                handler(this.responsesQueue[messageNumber]);
                object val;
                var success = this.responsesQueue.TryRemove(messageNumber, out val);
                if (!success)
                {
                    Log.Error(Log.Service.scanning, $"responsesQueue does not contain a message with id: {messageNumber} to remove");
                }

            }
        }

        private byte[] SerializeInt(int n)
        {
            byte[] bytes = BitConverter.GetBytes(n);

            // The wire format is little-endian. On a big-endian machine the bytes are swapped so
            // both sides agree.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// On big-endian machines this reverses byteArray in place, so the caller's buffer is
        /// changed.
        /// </summary>
        private int DeserializeInt(byte[] byteArray, int offset = 0)
        {
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(byteArray, offset, 4);
            }
            return BitConverter.ToInt32(byteArray, offset);
        }

        /// <summary>
        /// Write errors never reach the sender. They are logged and end in Disconnect.
        /// </summary>
        private void WriteToStream(byte[] msg)
        {
            try
            {
                var stream = tcpClient.GetStream();
                stream.Write(msg, 0, msg.Length);
                stream.Flush();
            }
            catch (Exception exc)
            {
                Log.Debug(Log.Service.scanning, "Conection lost: {0}", exc);
                Disconnect();
            }
        }

        /// <summary>
        /// Admits only the types the protocol sends: the envelope, the message structs and the TWAIN
        /// enums they hold. Any other type named in a frame is refused before it is created.
        /// </summary>
        private sealed class MessageBinder : SerializationBinder
        {
            private static readonly Type[] _messageTypes =
            {
                typeof(TransportMessage), typeof(Ping), typeof(Pong), typeof(CancelScan), typeof(ErrorMessage),
                typeof(ScanDone), typeof(ScanUpdate), typeof(TwainRequest), typeof(TwainResponse),
                typeof(TWAIN.STS), typeof(TWAIN.DG), typeof(TWAIN.DAT), typeof(TWAIN.MSG), typeof(TWAINCSToolkit.STS)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Matches on the full type name only and ignores assemblyName.
                Type type = Array.Find(_messageTypes, it => it.FullName == typeName);
                if (type == null)
                {
                    throw new SerializationException(string.Format("type \"{0}\" is not a transport message type", typeName));
                }
                return type;
            }
        }
    }

    public sealed class TransportClient : Transport
    {
        private int _maxPortValue = 65535;

        public TransportClient() : base()
        {
            // Client ids run -1, -2 and so on, apart from the server's positive ids.
            base._messageId = -1;
        }

        /// <summary>
        /// Returns false without trying when the port is outside 0..65535, and also when connecting
        /// throws SocketException. The TcpClient constructor connects immediately.
        /// </summary>
        public bool InitializeConnection(int port)
        {
            bool isInitialized = true;

            if (port < 0 || _maxPortValue < port)
            {
                isInitialized = false;
            }
            else
            {
                try
                {
                    tcpClient = new TcpClient(connectionIp, port);
                    Log.Debug("scanner service", $"Tcp tcpClient created {tcpClient.Connected} at port: {port}");
                }
                catch (SocketException se)
                {
                    isInitialized = false;
                    Log.Warn("scanner service", $"Could not create tcp tcpClient {se.Message} at port: {port}");
                }
            }

            return isInitialized;
        }

        protected override void ModifyMessageId()
        {
            --base._messageId;
        }
    }

    public sealed class TransportServer : Transport
    {
        private const int _initialPort = 13000;
        private TcpListener _listener = null;
        public int? listenerPort { get; private set; } = null;

        public TransportServer() : base()
        {
            this.listenerPort = null;
            // Server ids run 1, 2 and so on.
            base._messageId = 1;
        }

        /// <summary>
        /// Tries 13000, then 13001 and upwards until a listener starts, e.g. with 13000 and 13001
        /// busy it settles on 13002. listenerPort stays null until this returns.
        /// </summary>
        public void InitializeConnection()
        {
            int port = _initialPort;
            _listener = null;

            bool isCreated;
            do
            {
                try
                {
                    IPAddress localIPAddress = IPAddress.Parse(connectionIp);
                    _listener = new TcpListener(localIPAddress, port);
                    _listener.Start();
                    isCreated = true;
                }
                catch (SocketException)
                {
                    isCreated = false;
                    Log.Debug(Log.Service.scanning, "Could not create listener at port {0}. Attempting to create listener at another port {1} ", port, port + 1);
                    port++;
                }
            } while (!isCreated);

            this.listenerPort = port;
        }

        /// <summary>
        /// Blocks until the other process connects. InitializeConnection has to run first because
        /// it creates _listener.
        /// </summary>
        public void AcceptClient()
        {
            Log.Debug(Log.Service.scanning, "Waiting for a connection with scan service... at port {0}", listenerPort);

            tcpClient = _listener.AcceptTcpClient();

            Log.Debug(Log.Service.scanning, "connected with scan service... at port {0}", listenerPort);
        }

        protected override void ModifyMessageId()
        {
            ++base._messageId;
        }
    }
}
