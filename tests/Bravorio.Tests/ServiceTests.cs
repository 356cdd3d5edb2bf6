/*
 * Integration tests that drive the communication service over real loopback sockets and through
 * Remoting. ServiceFixture writes a free port into Settings.Default before it starts one Service
 * per test class, then publishes a RemoteServer that wraps that service. RawClient reads the same
 * setting to connect, so the fixture must exist before any client is created. RawClient keeps
 * partial frames between socket reads and queues whole commands, so each Receive returns one
 * command in arrival order. The tests cover the name handshake, routing, device-list answers seen
 * through Remoting, the command logger's rollover and failure handling, and that Main binds
 * Remoting to loopback only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceProcess;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommService;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.CommService.Properties;
using Xunit;

namespace Bravorio.Tests
{
    /// <summary>
    /// The communication service on a free loopback port, shared by the tests of one class, with its
    /// RemoteServer published by Remoting on another free port, as the service's Main does.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public readonly Service Service = new Service();
        /// <summary>
        /// The Remoting port is probed when the field initialises, before the constructor body runs
        /// and before the server port is chosen.
        /// </summary>
        public readonly int RemotePort = FreePort();
        private readonly TcpChannel mChannel;
        private readonly RemoteServer mRemoteServer = new RemoteServer("TestServer");

        public ServiceFixture()
        {
            // The port has to be in Settings before StartServer reads it, and RawClient connects
            // through the same setting, so clients reach this instance.
            Settings.Default["ServerTcpPort"] = FreePort();
            Service.StartServer();
            mChannel = new TcpChannel(RemotePort);
            // The second argument is ensureSecurity, turned off for this channel.
            ChannelServices.RegisterChannel(mChannel, false);
            // ServiceData is set before Marshal so that the first remote call already sees the
            // running service.
            mRemoteServer.ServiceData = Service;
            // Published under Constants.cServerRemotingId, the same URI the device-list test
            // builds for its proxy.
            RemotingServices.Marshal(mRemoteServer, Constants.cServerRemotingId);
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port, and stopping the
        /// listener releases it so the caller can bind it next.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Teardown runs in the reverse order of setup: the published object is disconnected, then
        /// the channel is unregistered so its port closes, and the server stops last.
        /// </summary>
        public void Dispose()
        {
            RemotingServices.Disconnect(mRemoteServer);
            ChannelServices.UnregisterChannel(mChannel);
            Service.StopServer();
        }
    }

    /// <summary>
    /// A raw TCP peer of the service that frames messages with RemoteCommand as the drivers do.
    /// </summary>
    public sealed class RawClient : IDisposable
    {
        /// <summary>
        /// The machine name serves as the service's own logical name and as the prefix of every
        /// client name the tests register, for example the machine name followed by a backslash and
        /// a client name.
        /// </summary>
        public static readonly string ServiceName = Environment.MachineName;
        private readonly Socket mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        private readonly Queue<RemoteCommand> mReceived = new Queue<RemoteCommand>();
        /// <summary>
        /// Holds the trailing bytes of a frame that was split across reads; it starts empty.
        /// </summary>
        private byte[] mIncomplete = new byte[0];

        public RawClient()
        {
            // The 5000 ms timeout makes a missing reply throw a SocketException instead of hanging
            // the test.
            mSocket.ReceiveTimeout = 5000;
            mSocket.Connect(IPAddress.Loopback, Settings.Default.ServerTcpPort);
        }

        /// <summary>
        /// Completes the handshake. The first Receive consumes the service's request for client
        /// info, the answer registers the given name, and the accept reply is asserted, so the
        /// returned client is ready for routing.
        /// </summary>
        public static RawClient Connect(string name)
        {
            var client = new RawClient();
            client.Receive();
            client.Send(ServiceName, name, RemoteCommand.CommandType.cAnswerClientInfo);
            Assert.Equal(RemoteCommand.CommandType.cConnectionAccepted, client.Receive().Command);
            return client;
        }

        public void Send(string destination, string source, string command, string parameter = "")
        {
            mSocket.Send(new RemoteCommand(destination, source, command, parameter).ToStream());
        }

        /// <summary>
        /// Reads until at least one whole command is queued, and a read of zero bytes means the
        /// peer closed. Each read is appended to the leftover bytes, whole datagrams are split off,
        /// and the remainder goes back into mIncomplete. Commands beyond the first from one read
        /// stay queued for later calls.
        /// </summary>
        public RemoteCommand Receive()
        {
            var buffer = new byte[4096];
            while (mReceived.Count == 0)
            {
                int count = mSocket.Receive(buffer);
                Assert.True(count > 0, "connection closed");
                foreach (byte[] datagram in RemoteCommand.CommandsFromStream(mIncomplete.Concat(buffer.Take(count)).ToArray(), out mIncomplete))
                {
                    mReceived.Enqueue(RemoteCommand.FromStream(datagram));
                }
            }
            return mReceived.Dequeue();
        }

        public void Dispose()
        {
            mSocket.Close();
        }
    }

    /// <summary>
    /// One ServiceFixture is shared by every test in the class, so each test registers different
    /// client names to avoid clashing registrations on the same server.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture mFixture;
        private static readonly string Svc = RawClient.ServiceName;

        public ServiceTests(ServiceFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Serialises a typed table as XML and base64-encodes it, which is the parameter form used
        /// here for routing tables and device lists.
        /// </summary>
        private static string ToBase64(System.Data.DataTable table)
        {
            var ms = new MemoryStream();
            table.WriteXml(ms);
            return Convert.ToBase64String(ms.ToArray());
        }

        [Fact]
        public void ClientIsAskedForItsNameAndAcceptedOnceOnly()
        {
            using (var first = new RawClient())
            using (var second = new RawClient())
            {
                RemoteCommand request = first.Receive();
                Assert.Equal(RemoteCommand.CommandType.cRequestClientInfo, request.Command);
                Assert.Equal(Svc, request.LogicalSource);
                // The service's request comes from its own name and carries an empty destination.
                Assert.Equal(string.Empty, request.LogicalDestination);

                first.Send(Svc, Svc + "\\Same", RemoteCommand.CommandType.cAnswerClientInfo);
                Assert.Equal(RemoteCommand.CommandType.cConnectionAccepted, first.Receive().Command);

                // Consumes the second client's own info request before it answers with a name that
                // is already taken.
                second.Receive();
                second.Send(Svc, Svc + "\\Same", RemoteCommand.CommandType.cAnswerClientInfo);
                // The rejection comes while the first client with that name is still connected.
                Assert.Equal(RemoteCommand.CommandType.cConnectionRejected, second.Receive().Command);
            }
        }

        [Fact]
        public void MessagesAreRoutedByIdAliasAndServiceName()
        {
            using (var driver = RawClient.Connect(Svc + "\\Drv"))
            using (var app = RawClient.Connect(Svc + "\\App"))
            {
                // to a device below another client's ID
                app.Send(Svc + "\\Drv\\Dev1", Svc + "\\App", "Binary", "01 02");
                RemoteCommand received = driver.Receive();
                Assert.Equal(Svc + "\\Drv\\Dev1", received.LogicalDestination);
                Assert.Equal(Svc + "\\App", received.LogicalSource);
                Assert.Equal("01 02", received.Parameter);

                // a table that cannot be read is dropped, and the connection stays
                app.Send(Svc, Svc + "\\App", RemoteCommand.CommandType.cRoutingTable, string.Empty);

                // The table gives Drv no alias and gives Drv\Loader the alias LoaderInterface.
                var table = new RoutingTable.RoutingTableDataTable();
                table.AddRoutingTableRow(Svc + "\\Drv", string.Empty);
                table.AddRoutingTableRow(Svc + "\\Drv\\Loader", "LoaderInterface");
                app.Send(Svc, Svc + "\\App", RemoteCommand.CommandType.cRoutingTable, ToBase64(table));

                // an alias of the sender's table is replaced
                app.Send("LoaderInterface\\ID_1", Svc + "\\App", "LoaderStart");
                // The alias prefix is replaced by the row's ID and the trailing \ID_1 is kept.
                Assert.Equal(Svc + "\\Drv\\Loader\\ID_1", driver.Receive().LogicalDestination);

                // a message to the service name reaches the client that registered the source's prefix
                driver.Send(Svc, Svc + "\\Drv\\Dev1", "RCICommand", "00");
                received = app.Receive();
                Assert.Equal(Svc + "\\Drv\\Dev1", received.LogicalSource);
                Assert.Equal("RCICommand", received.Command);
            }
        }

        [Fact]
        public void DeviceListRequestIsAnsweredAndSeenByRemoting()
        {
            using (var driver = RawClient.Connect(Svc + "\\ListDrv"))
            using (var app = RawClient.Connect(Svc + "\\ListApp"))
            {
                app.Send(Svc, Svc + "\\ListApp", RemoteCommand.CommandType.cGetConnectedDevices);
                // A request sent to the service name reaches the driver.
                RemoteCommand request = driver.Receive();
                Assert.Equal(RemoteCommand.CommandType.cGetConnectedDevices, request.Command);

                var devices = new DeviceInfo.DeviceInfoDataTable();
                devices.AddDeviceInfoRow(Svc + "\\ListDrv\\Dev7", "ConnectionQuality: Good");
                // The answer is addressed back to the request's source.
                driver.Send(request.LogicalSource, Svc + "\\ListDrv", RemoteCommand.CommandType.cGetConnectedDevicesAnswer, ToBase64(devices));
                Assert.Equal(RemoteCommand.CommandType.cGetConnectedDevicesAnswer, app.Receive().Command);

                // GetObject only builds a proxy to the fixture's Remoting port; nothing goes over
                // the wire until a member is used.
                var remote = (IRemoteServer)Activator.GetObject(typeof(IRemoteServer), string.Format("tcp://127.0.0.1:{0}/{1}", mFixture.RemotePort, Constants.cServerRemotingId));
                Assert.Equal("TestServer", remote.ServerName);
                ClientInformation info = remote.CommServiceData.ServiceData.ClientInformationList.Single(c => c.Name == Svc + "\\ListDrv");
                Assert.Equal(Svc + "\\ListDrv\\Dev7", info.ConnectedDevices.Single().DeviceID);
                // This test alone sends four packets: both name answers, the request and the
                // answer. The check uses >= because other tests on the shared fixture add more.
                Assert.True(remote.CommServiceData.ServiceData.ReceivedPackets >= 4);
            }
        }

        [Fact]
        public void CommandLoggerRollsOverAtMaxFileSize()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cmdlog-" + Guid.NewGuid().ToString("N"));
            // Settings.Default is shared by the whole process, so the old size is saved here and
            // restored in finally.
            object oldSize = Settings.Default["MaxFileSize"];
            // A limit of 100 with 60-byte commands leaves one line per file, as the assertions
            // check.
            Settings.Default["MaxFileSize"] = 100L;
            try
            {
                var logger = new CommandLogger(folder, false);
                for (int i = 0; i < 3; i++)
                {
                    logger.AddCommand(System.Text.Encoding.ASCII.GetBytes(new string((char)('a' + i), 60)));
                }
                logger.StopCmdLogger();
                string log = Path.Combine(folder, Settings.Default.LogFileName);
                // each file holds one "entry;command" line, the oldest in the lowest backup
                Assert.EndsWith(";" + new string('c', 60), File.ReadAllLines(log).Single());
                Assert.EndsWith(";" + new string('b', 60), File.ReadAllLines(log + ".3").Single());
                Assert.EndsWith(";" + new string('a', 60), File.ReadAllLines(log + ".2").Single());
            }
            finally
            {
                Settings.Default["MaxFileSize"] = oldSize;
                // Recursive delete removes the log and its backups.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CommandLoggerWhoseFileCannotBeOpenedDropsCommands()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cmdlog-" + Guid.NewGuid().ToString("N"));
            // a folder in the log file's place
            Directory.CreateDirectory(Path.Combine(folder, Settings.Default.LogFileName));
            try
            {
                var logger = new CommandLogger(folder, false);
                logger.AddCommand(System.Text.Encoding.ASCII.GetBytes("dropped"));
                logger.StopCmdLogger();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }

    /// <summary>
    /// The service's Main as mono-service runs it, with its own RemoteServer published by Remoting.
    /// </summary>
    public class ServiceMainTests
    {
        [Fact]
        public void RemotingAcceptsConnectionsFromThisMachineOnly()
        {
            object oldPort = Settings.Default["RemotePort"];
            int port = ServiceFixture.FreePort();
            Settings.Default["RemotePort"] = port;
            IPEndPoint[] listeners = null;
            // mono-service runs the service through this hook of ServiceBase.Run
            FieldInfo hook = typeof(ServiceBase).GetField("RunService", BindingFlags.NonPublic | BindingFlags.Static);
            // Instead of running the service, the delegate records the active TCP listeners on the
            // chosen port at the moment Main hands over control.
            Action<ServiceBase[]> run = services => listeners = IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveTcpListeners().Where(e => e.Port == port).ToArray();
            // CreateDelegate converts the Action into the field's own delegate type, with the
            // closure as its target.
            hook.SetValue(null, Delegate.CreateDelegate(hook.FieldType, run.Target, run.Method));
            try
            {
                // Runs Main in-process, and with the hook set, ServiceBase.Run returns once the
                // listeners have been recorded.
                typeof(Service).Assembly.EntryPoint.Invoke(null, null);
            }
            finally
            {
                // Clearing the hook keeps later ServiceBase.Run calls in this process from being
                // redirected.
                hook.SetValue(null, null);
                Settings.Default["RemotePort"] = oldPort;
            }
            Assert.NotEmpty(listeners);
            // Every listener on the port must have a loopback address, so a binding to any address
            // would fail here.
            Assert.All(listeners, e => Assert.True(IPAddress.IsLoopback(e.Address), e.ToString()));
        }
    }
}
