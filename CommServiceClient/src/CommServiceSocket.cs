/*
 * Keeps a TCP connection to the communication service at the address and port from the application
 * settings, and turns the bytes it receives into RemoteCommand objects. ConnectToCommService
 * starts one background thread that loops: connect, receive until the service closes the
 * connection or a socket error occurs, close, report Disconnected if the service had accepted the
 * client, wait a second, then try again. Incoming commands start with a handshake. The service's
 * RequestClientInfo sets CommServiceName and ClientID and is answered, and ConnectionAccepted
 * marks the client as connected. Device-list commands raise their own events, and every other
 * command goes to OnReceive. Send uses whatever socket the thread last stored, so commands sent
 * while no connection exists are dropped.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Bravorio.Common;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommServiceClient.Contracts;
using Bravorio.Communication.CommServiceClient.Properties;
using log4net;

namespace Bravorio.Communication.CommServiceClient
{
    /// <summary>
    /// TCP client of the communication service at the address and port of the settings. It keeps
    /// trying while the service is down and connects again when the connection is lost. Events are
    /// raised on the receiving thread.
    /// </summary>
    public class CommServiceSocket : ICommServiceClientSocket
    {
        private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Milliseconds that Thread.Sleep waits after an attempt fails or a connection ends, before
        /// the next attempt.
        /// </summary>
        private const int cRetryInterval = 1000;

        private readonly string mClientName;
        /// <summary>
        /// Written by the connection thread and read by Send on callers' threads. It is null before
        /// the first connection and between connections.
        /// </summary>
        private Socket mSocket;
        private Thread mConnectionThread;
        /// <summary>
        /// True only from the service's ConnectionAccepted until that connection is lost.
        /// Disconnected is therefore raised once per accepted connection and never for attempts
        /// that failed to connect.
        /// </summary>
        private bool mConnected;

        public CommServiceSocket(string clientName)
        {
            mClientName = clientName;
        }

        public string CommServiceName { get; private set; }

        public string ClientID { get; private set; }

        public event EventHandler<MessageReceivedEventArgs> OnReceive;

        public event EventHandler<ValueChangedEventArgs<ConnectionState>> ConnectionChanged;

        public event EventHandler<ValueChangedEventArgs<string>> DeviceListRequestReceived;

        public event EventHandler<ValueChangedEventArgs<DeviceInfo.DeviceInfoDataTable>> DeviceListReceived;

        public void ConnectToCommService()
        {
            // A second call finds the thread and does nothing, so one object runs at most one
            // connection loop. Being a background thread, it does not keep the process alive.
            if (mConnectionThread == null)
            {
                mConnectionThread = new Thread(ConnectionThreadMethod) { IsBackground = true, Name = mClientName };
                mConnectionThread.Start();
            }
        }

        public void Send(RemoteCommand command)
        {
            // Copied to a local so that the connection thread clearing mSocket cannot change it
            // between the null check and the send. A socket closed in the meantime throws
            // ObjectDisposedException, which is caught below.
            Socket socket = mSocket;
            if (socket == null)
            {
                return;
            }
            try
            {
                // Locking the socket keeps sends from several threads from interleaving their
                // bytes in the stream.
                lock (socket)
                {
                    socket.Send(command.ToStream());
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                // A failed send is only logged, and the caller is not told.
                if (sLog.IsDebugEnabled)
                {
                    sLog.DebugFormat("{0}: sending failed: {1}", mClientName, ex.Message);
                }
            }
        }

        public void SetRoutingTable(RoutingTable.RoutingTableDataTable routingTable)
        {
            // Addressed by the name the service gave in its RequestClientInfo. Before that
            // handshake, CommServiceName and ClientID are still null.
            Send(new RemoteCommand(CommServiceName, ClientID, RemoteCommand.CommandType.cRoutingTable, ToBase64Xml(routingTable)));
        }

        public void RequestConnectedDevices()
        {
            Send(new RemoteCommand(CommServiceName, ClientID, RemoteCommand.CommandType.cGetConnectedDevices, string.Empty));
        }

        public void SendConnectedDevices(DeviceInfo.DeviceInfoDataTable deviceList, string destination)
        {
            // The destination is the requesting client's ID, as DeviceListRequestReceived delivers
            // it.
            Send(new RemoteCommand(destination, ClientID, RemoteCommand.CommandType.cGetConnectedDevicesAnswer, ToBase64Xml(deviceList)));
        }

        /// <summary>
        /// Process reads this back with FromBase64String and then ReadXml.
        /// </summary>
        private static string ToBase64Xml(System.Data.DataTable table)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                table.WriteXml(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        private void ConnectionThreadMethod()
        {
            while (true)
            {
                // A new socket is made for each attempt, because a closed socket cannot be reused.
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    socket.Connect(IPAddress.Parse(Settings.Default.ServerIPAddress), Settings.Default.ServerTcpPort);
                    // Published only after Connect succeeds, so Send never writes to a socket that
                    // is still connecting.
                    mSocket = socket;
                    Receive(socket);
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                }
                socket.Close();
                mSocket = null;
                if (mConnected)
                {
                    mConnected = false;
                    Raise(ConnectionChanged, new ValueChangedEventArgs<ConnectionState>(ConnectionState.Disconnected));
                }
                Thread.Sleep(cRetryInterval);
            }
        }

        private void Receive(Socket socket)
        {
            // incomplete holds the bytes that CommandsFromStream leaves over from one read, to be
            // put in front of the next read.
            byte[] buffer = new byte[CommunicationConstants.cBufferSize];
            byte[] incomplete = new byte[0];
            int count;
            // Receive returns 0 when the service closes the connection, which ends the loop. A
            // reset connection throws SocketException instead.
            while ((count = socket.Receive(buffer)) > 0)
            {
                // For example, 10 bytes left over plus 50 newly read gives 60 bytes to split, so a
                // command cut across two reads is joined again.
                byte[] data = incomplete.Concat(buffer.Take(count)).ToArray();
                foreach (byte[] datagram in RemoteCommand.CommandsFromStream(data, out incomplete))
                {
                    RemoteCommand command = RemoteCommand.FromStream(datagram);
                    if (command != null)
                    {
                        Process(command);
                    }
                }
            }
        }

        private void Process(RemoteCommand command)
        {
            switch (command.Command)
            {
                case RemoteCommand.CommandType.cRequestClientInfo:
                    // ClientID is the service name, a backslash, then the client name. A service
                    // CS and a client Viewer give CS\Viewer.
                    CommServiceName = command.LogicalSource;
                    ClientID = string.Format("{0}\\{1}", CommServiceName, mClientName);
                    Send(new RemoteCommand(CommServiceName, ClientID, RemoteCommand.CommandType.cAnswerClientInfo, string.Empty));
                    break;
                case RemoteCommand.CommandType.cConnectionAccepted:
                    mConnected = true;
                    Raise(ConnectionChanged, new ValueChangedEventArgs<ConnectionState>(ConnectionState.Connected));
                    break;
                case RemoteCommand.CommandType.cConnectionRejected:
                    // After a rejection the socket stays open with mConnected false. The loop only
                    // moves on when the service closes the connection.
                    if (sLog.IsErrorEnabled)
                    {
                        sLog.ErrorFormat("The client name '{0}' is in use.", ClientID);
                    }
                    break;
                case RemoteCommand.CommandType.cGetConnectedDevices:
                    Raise(DeviceListRequestReceived, new ValueChangedEventArgs<string>(command.LogicalSource));
                    break;
                case RemoteCommand.CommandType.cGetConnectedDevicesAnswer:
                    DeviceInfo.DeviceInfoDataTable deviceList = new DeviceInfo.DeviceInfoDataTable();
                    deviceList.ReadXml(new MemoryStream(Convert.FromBase64String(command.Parameter)));
                    Raise(DeviceListReceived, new ValueChangedEventArgs<DeviceInfo.DeviceInfoDataTable>(deviceList));
                    break;
                default:
                    // Every command not matched above, ordinary data included, goes to OnReceive.
                    Raise(OnReceive, new MessageReceivedEventArgs(command));
                    break;
            }
        }

        /// <summary>
        /// Handlers run synchronously on the connection thread, so a slow handler holds up
        /// receiving. An exception from a handler is not caught by the loop, which catches only
        /// socket and disposal errors.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
