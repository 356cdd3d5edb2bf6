/*
 * Runs a TCP server that makes each client name itself and then forwards the RcData messages
 * clients send to other clients. The accept thread adds every connection to mClients and starts a
 * receive thread for it. Receive threads split the incoming bytes into datagrams and pass each one
 * through ProcessCommand and Route to Send. Every datagram received or sent goes into
 * mLogEventQueue, which one log thread writes to the command log. StopServer ends all of these
 * threads by clearing mRunning, stopping the listener, closing the sockets and waking the log
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.CommService.Properties;
using log4net;

namespace Bravorio.Communication.CommService {
   /// <summary>
   /// The communication service: a TCP server whose clients (drivers and applications) exchange
   /// RcData messages. Each client names itself in answer to RequestClientInfo; messages are routed
   /// by the client ID that prefixes their destination, after the sender's aliases are replaced.
   /// </summary>
   public class Service : ServiceBase, IRemoteControlable {
      private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// One connection; ID stays null until the client has answered RequestClientInfo.
      /// </summary>
      private class Client {
         public Socket Socket;
         public string ID;
         /// <summary>
         /// Empty until the client sends a RoutingTable command, so until then Route replaces none
         /// of its aliases and sends it no message addressed to the service name.
         /// </summary>
         public RoutingTable.RoutingTableDataTable Routes = new RoutingTable.RoutingTableDataTable();
         public DeviceDescription[] Devices = new DeviceDescription[0];
      }

      /// <summary>
      /// Serves as the source of the service's own commands, and as the destination that Route
      /// handles as a broadcast.
      /// </summary>
      private readonly string mServiceName = Environment.MachineName;
      /// <summary>
      /// Every thread that reads or changes this list holds its lock. RegisteredClients copies the
      /// list, so callers can loop over clients outside the lock.
      /// </summary>
      private readonly List<Client> mClients = new List<Client>();
      private readonly LogEventQueue mLogEventQueue = new LogEventQueue();
      private TcpListener mListener;
      private CommandLogger mCommandLogger;
      private volatile bool mRunning;
      /// <summary>
      /// Changed with Interlocked because every client's receive thread counts packets and sends at
      /// the same time.
      /// </summary>
      private long mTransmittedPackets;
      private long mReceivedPackets;
      private DateTime mServiceStartTime;

      public Service() {
         ServiceName = "BravorioCommService";
      }

      /// <summary>
      /// A null lease keeps the Remoting object alive for as long as the process runs.
      /// </summary>
      public override object InitializeLifetimeService() {
         return null;
      }

      protected override void OnStart(string[] args) {
         StartServer();
         // LonDriver waits 10 s in its start, so the drivers start beside the service.
         new Thread(StartDrivers) { IsBackground = true }.Start();
      }

      protected override void OnStop() {
         // The drivers are stopped before StopServer closes the client sockets.
         DriverLoader.Instance.StopAll();
         StopServer();
      }

      internal void StartServer() {
         mServiceStartTime = DateTime.Now;
         mCommandLogger = new CommandLogger(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommandLog"), false);
         mRunning = true;
         // The log thread and mCommandLogger exist before the listener starts, so no datagram is
         // queued before anything can drain the queue.
         new Thread(LogThreadMethod) { IsBackground = true }.Start();
         mListener = new TcpListener(IPAddress.Parse(Settings.Default.ServerIPAddress), Settings.Default.ServerTcpPort);
         mListener.Start();
         new Thread(AcceptThreadMethod) { IsBackground = true }.Start();
      }

      internal void StopServer() {
         mRunning = false;
         // Stopping the listener makes a pending AcceptSocket throw, and the accept thread then
         // returns.
         mListener.Stop();
         lock (mClients) {
            foreach (Client client in mClients) {
               // Closing a socket ends the blocked Receive of that client's thread.
               client.Socket.Close();
            }
            mClients.Clear();
         }
         // Wakes the log thread from WaitOne. It drains the queue, sees mRunning is false and
         // stops the command logger.
         mLogEventQueue.DataAvailable.Set();
      }

      private static void StartDrivers() {
         DriverLoader.Instance.LoadAll();
         DriverLoader.Instance.StartAll();
      }

      private void LogThreadMethod() {
         while (mRunning) {
            mLogEventQueue.DataAvailable.WaitOne();
            byte[] logEvent;
            while ((logEvent = mLogEventQueue.Dequeue()) != null) {
               mCommandLogger.AddCommand(logEvent);
            }
         }
         mCommandLogger.StopCmdLogger();
      }

      private void AcceptThreadMethod() {
         while (mRunning) {
            Socket socket;
            try {
               socket = mListener.AcceptSocket();
            } catch (SocketException) {
               return;
            } catch (ObjectDisposedException) {
               return;
            }
            // ID stays null, so ProcessCommand ignores this client until it answers
            // RequestClientInfo.
            Client client = new Client { Socket = socket };
            lock (mClients) {
               mClients.Add(client);
            }
            new Thread(() => ReceiveThreadMethod(client)) { IsBackground = true }.Start();
            // The destination is empty. The LogicalSource of the client's answer becomes its ID in
            // Register.
            Send(client, new RemoteCommand(string.Empty, mServiceName, RemoteCommand.CommandType.cRequestClientInfo, string.Empty));
         }
      }

      private void ReceiveThreadMethod(Client client) {
         byte[] buffer = new byte[CommunicationConstants.cBufferSize];
         // Holds the bytes CommandsFromStream hands back as incomplete, which are put in front of
         // the next read, so a datagram split across two reads is still parsed whole.
         byte[] incomplete = new byte[0];
         try {
            int count;
            // Receive returns 0 when the peer closes the connection, which ends the loop.
            while ((count = client.Socket.Receive(buffer)) > 0) {
               byte[] data = incomplete.Concat(buffer.Take(count)).ToArray();
               foreach (byte[] datagram in RemoteCommand.CommandsFromStream(data, out incomplete)) {
                  Interlocked.Increment(ref mReceivedPackets);
                  // Each datagram is queued for the log before it is parsed, so the log also holds
                  // datagrams that FromStream turns into null, which are skipped.
                  mLogEventQueue.Enqueue(datagram);
                  RemoteCommand command = RemoteCommand.FromStream(datagram);
                  try {
                     if (command != null) {
                        ProcessCommand(client, command);
                     }
                  } catch (Exception ex) when (ex is FormatException || ex is System.Xml.XmlException || ex is InvalidOperationException) {
                     // a bad table in one message must not end the client's connection
                     if (sLog.IsErrorEnabled) {
                        sLog.ErrorFormat("Message '{0}' from '{1}' not processed: {2}", command.Command, client.ID, ex.Message);
                     }
                  }
               }
            }
         } catch (SocketException) {
         } catch (ObjectDisposedException) {
         }
         // Runs however the loop ends: on a closed connection, a socket error or a socket closed
         // by StopServer or Register.
         lock (mClients) {
            mClients.Remove(client);
         }
         client.Socket.Close();
      }

      private void ProcessCommand(Client sender, RemoteCommand command) {
         // A client without an ID can only register. Any other command from it is dropped.
         if (sender.ID == null) {
            if (command.Command == RemoteCommand.CommandType.cAnswerClientInfo) {
               Register(sender, command.LogicalSource);
            }
            return;
         }
         switch (command.Command) {
            case RemoteCommand.CommandType.cRoutingTable:
               // Parameter holds base64-encoded table XML. The new table replaces the old one
               // whole, and the command is not routed on.
               RoutingTable.RoutingTableDataTable routes = new RoutingTable.RoutingTableDataTable();
               routes.ReadXml(new MemoryStream(Convert.FromBase64String(command.Parameter)));
               sender.Routes = routes;
               return;
            case RemoteCommand.CommandType.cGetConnectedDevices:
               // A copy goes to each other registered client, with the destination set to that
               // client's ID. The request itself is not routed.
               foreach (Client client in RegisteredClients().Where(c => c != sender)) {
                  Send(client, new RemoteCommand(client.ID, command.LogicalSource, command.Command, command.Parameter, command.SendType, command.SubSegment));
               }
               return;
            case RemoteCommand.CommandType.cGetConnectedDevicesAnswer:
               DeviceInfo.DeviceInfoDataTable devices = new DeviceInfo.DeviceInfoDataTable();
               devices.ReadXml(new MemoryStream(Convert.FromBase64String(command.Parameter)));
               // The device list is kept for ClientInformationList, and the break then lets the
               // answer be routed like any other message.
               sender.Devices = devices.Select(row => new DeviceDescription(row.DeviceID, row.Info)).ToArray();
               break;
         }
         Route(sender, command);
      }

      private void Register(Client client, string id) {
         lock (mClients) {
            // The check and the assignment happen under the lock, so two clients cannot take the
            // same ID at once. This client's own ID is still null, so it never matches itself.
            if (!string.IsNullOrEmpty(id) && !mClients.Any(c => id.Equals(c.ID))) {
               client.ID = id;
            }
         }
         // A client is rejected if its ID is null, empty or already taken. Closing its socket ends
         // its receive thread, which removes it from mClients.
         if (client.ID == null) {
            Send(client, new RemoteCommand(id, mServiceName, RemoteCommand.CommandType.cConnectionRejected, string.Empty));
            client.Socket.Close();
         } else {
            Send(client, new RemoteCommand(id, mServiceName, RemoteCommand.CommandType.cConnectionAccepted, string.Empty));
         }
      }

      /// <summary>
      /// Replaces an alias of the sender's routing table at the start of the destination, then
      /// delivers to the client whose ID prefixes the destination; a message to the service name goes
      /// to every client whose routing table holds a prefix of the source.
      /// </summary>
      private void Route(Client sender, RemoteCommand command) {
         string destination = command.LogicalDestination ?? string.Empty;
         // Only the first matching alias is used. Example: with Alias "Lon" and DeviceID
         // "host\LonDriver", the destination "Lon\Dev1" becomes "host\LonDriver\Dev1".
         foreach (RoutingTable.RoutingTableRow row in sender.Routes) {
            if (!string.IsNullOrEmpty(row.Alias) && IsPrefix(row.Alias, destination)) {
               destination = row.DeviceID + destination.Substring(row.Alias.Length);
               command.LogicalDestination = destination;
               break;
            }
         }
         IEnumerable<Client> targets;
         if (destination.Equals(mServiceName)) {
            // Goes to every registered client that has a routing row whose DeviceID is a prefix of
            // the source, and that can include the sender.
            targets = RegisteredClients().Where(c => c.Routes.Any(row => IsPrefix(row.DeviceID, command.LogicalSource)));
         } else {
            // The longest matching ID wins. For "host\LonDriver\Dev1", both "host" and
            // "host\LonDriver" match, and only "host\LonDriver" gets the message. If no ID
            // matches, the message is dropped.
            targets = RegisteredClients().Where(c => IsPrefix(c.ID, destination)).OrderByDescending(c => c.ID.Length).Take(1);
         }
         foreach (Client client in targets) {
            Send(client, command);
         }
      }

      private static bool IsPrefix(string prefix, string id) {
         // A match must end at a backslash. "host\Lon" matches "host\Lon" and "host\Lon\7" but not
         // "host\LonDriver", and an empty prefix matches nothing.
         return !string.IsNullOrEmpty(prefix) && id != null && (id.Equals(prefix) || id.StartsWith(prefix + "\\"));
      }

      private Client[] RegisteredClients() {
         lock (mClients) {
            // Returns a copy, so callers can enumerate it while other threads add or remove
            // clients.
            return mClients.Where(c => c.ID != null).ToArray();
         }
      }

      private void Send(Client client, RemoteCommand command) {
         byte[] stream = command.ToStream();
         try {
            // Locking on the client keeps two threads from writing to one socket at the same time,
            // so two streams never interleave.
            lock (client) {
               client.Socket.Send(stream);
            }
            // A packet is counted and logged only after a successful send. A failed send is logged
            // at debug level and the packet is lost.
            Interlocked.Increment(ref mTransmittedPackets);
            mLogEventQueue.Enqueue(stream);
         } catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException) {
            if (sLog.IsDebugEnabled) {
               sLog.DebugFormat("Sending to '{0}' failed: {1}", client.ID, ex.Message);
            }
         }
      }

      #region IRemoteControlable

      public int CommServicePort {
         get { return Settings.Default.ServerTcpPort; }
      }

      public string RemoteServerPort {
         get { return Settings.Default.RemotePort.ToString(); }
      }

      public long TransmittedPackets {
         get { return Interlocked.Read(ref mTransmittedPackets); }
      }

      public long ReceivedPackets {
         get { return Interlocked.Read(ref mReceivedPackets); }
      }

      public string RemoteServerName {
         get { return Settings.Default.RemoteServerName; }
      }

      public ClientInformation[] ClientInformationList {
         get {
            // Port is the client's remote port. The driver information is looked up by the last
            // part of the ID after its last backslash, for example "LonDriver" for
            // "host\LonDriver", or by the whole ID if it has no backslash.
            return RegisteredClients().Select(c => new ClientInformation(c.ID, ((IPEndPoint)c.Socket.RemoteEndPoint).Port.ToString()) {
               ConnectedDevices = c.Devices,
               Information = DriverLoader.Instance.GetDriverInformation(c.ID.Substring(c.ID.LastIndexOf('\\') + 1))
            }).ToArray();
         }
      }

      public DateTime ServiceStartTime {
         get { return mServiceStartTime; }
      }

      public bool IsLicensed {
         get { return DriverLoader.Instance.IsLicensed(CommunicationConstants.cLonDriverName); }
      }

      public void SearchDevices() {
         // Each loaded driver is asked to search for devices, one after another on the caller's
         // thread.
         foreach (IDriver driver in DriverLoader.Instance.DriverList) {
            driver.SearchDevices();
         }
      }

      #endregion
   }
}
