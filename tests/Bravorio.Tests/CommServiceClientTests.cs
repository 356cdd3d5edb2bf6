/*
 * Checks the comm service client against the service that ServiceFixture runs. Two clients
 * connect, and one asks for the device list, which each client answers from its
 * DeviceListRequestReceived handler. A command then goes from one client to the other. Each
 * socket's events are queued in arrival order and taken with a timeout, so the assertions follow
 * the order in which the events come. A name that a raw connection already holds gets no connected
 * event.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Bravorio.Common;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommServiceClient;
using Bravorio.Communication.CommServiceClient.Contracts;
using Xunit;
using ClientSettings = Bravorio.Communication.CommServiceClient.Properties.Settings;
using ServiceSettings = Bravorio.Communication.CommService.Properties.Settings;

namespace Bravorio.Tests
{
    public class CommServiceClientTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// Prefix of every client ID; a client named "ClientApp" gets the ID Svc + "\ClientApp", as
        /// the first test asserts.
        /// </summary>
        private static readonly string Svc = RawClient.ServiceName;

        public CommServiceClientTests(ServiceFixture fixture)
        {
            // The settings are static, so this runs again for each test instance, which xUnit
            // builds per test. It points every socket at the fixture's port.
            ClientSettings.Default["ServerTcpPort"] = ServiceSettings.Default.ServerTcpPort;
        }

        /// <summary>
        /// All handlers are attached before ConnectToCommService, so events raised while connecting
        /// still reach the queue. A device list request is answered with a one-row table of the
        /// socket's own ID, handing the event's value back.
        /// </summary>
        private static CommServiceSocket Connect(string name, BlockingCollection<object> events)
        {
            var socket = new CommServiceSocket(name);
            socket.ConnectionChanged += (s, e) => events.Add(e.Value);
            socket.OnReceive += (s, e) => events.Add(e.RemoteCommand);
            socket.DeviceListReceived += (s, e) => events.Add(e.Value);
            socket.DeviceListRequestReceived += (s, e) => socket.SendConnectedDevices(Table(socket.ClientID), e.Value);
            socket.ConnectToCommService();
            return socket;
        }

        private static DeviceInfo.DeviceInfoDataTable Table(string id)
        {
            var table = new DeviceInfo.DeviceInfoDataTable();
            table.AddDeviceInfoRow(id, "info of " + id);
            return table;
        }

        private static object Next(BlockingCollection<object> events)
        {
            object item;
            // Fails the test if no event arrives within 5 seconds, instead of blocking forever.
            Assert.True(events.TryTake(out item, 5000), "nothing arrived");
            return item;
        }

        [Fact]
        public void ClientConnectsListsDevicesAndReceivesRoutedMessages()
        {
            var appEvents = new BlockingCollection<object>();
            var toolEvents = new BlockingCollection<object>();
            CommServiceSocket app = Connect("ClientApp", appEvents);
            Assert.Equal(ConnectionState.csConnected, Next(appEvents));
            Assert.Equal(Svc, app.CommServiceName);
            Assert.Equal(Svc + "\\ClientApp", app.ClientID);

            CommServiceSocket tool = Connect("ClientTool", toolEvents);
            Assert.Equal(ConnectionState.Connected, Next(toolEvents));

            // Both sockets answer the request with their own row, so the list is filtered to the
            // one row ending in ClientTool.
            app.RequestConnectedDevices();
            var list = (DeviceInfo.DeviceInfoDataTable)Next(appEvents);
            Assert.Equal(Svc + "\\ClientTool", list.Single(row => row.DeviceID.EndsWith("ClientTool")).DeviceID);

            // The destination is the app's ID with one more part appended; the test expects it to
            // reach the app unchanged, with the tool as logical source.
            tool.Send(new RemoteCommand(app.ClientID + "\\Part", tool.ClientID, "Binary", "0A"));
            var received = (RemoteCommand)Next(appEvents);
            Assert.Equal("0A", received.Parameter);
            Assert.Equal(tool.ClientID, received.LogicalSource);
        }

        [Fact]
        public void RejectedNameDoesNotReportConnected()
        {
            // The raw connection holds the name for the whole check, so the second Connect uses a
            // name already taken.
            using (RawClient.Connect(Svc + "\\Taken"))
            {
                var events = new BlockingCollection<object>();
                Connect("Taken", events);
                object item;
                // No event at all within 1.5 s, so not even a connected state is reported for the
                // duplicate name.
                Assert.False(events.TryTake(out item, 1500));
            }
        }
    }
}
