using System;
using Bravorio.Common;
using Bravorio.Communication.Common;

namespace Bravorio.Communication.CommServiceClient.Contracts
{
    /// <summary>
    /// State of a client's connection to the communication service.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected = 0,
        Connected = 1,
        csConnected = Connected
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(RemoteCommand remoteCommand)
        {
            RemoteCommand = remoteCommand;
        }

        public RemoteCommand RemoteCommand { get; private set; }
    }

    /// <summary>
    /// A client of the communication service: it names itself when the service asks, then sends and
    /// receives RcData messages.
    /// </summary>
    public interface ICommServiceClientSocket
    {
        /// <summary>
        /// The service's name, learnt from its RequestClientInfo.
        /// </summary>
        string CommServiceName { get; }

        /// <summary>
        /// This client's ID: the service's name and the client's name.
        /// </summary>
        string ClientID { get; }

        event EventHandler<MessageReceivedEventArgs> OnReceive;

        event EventHandler<ValueChangedEventArgs<ConnectionState>> ConnectionChanged;

        /// <summary>
        /// Carries the ID of the client that asks for this client's devices.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<string>> DeviceListRequestReceived;

        event EventHandler<ValueChangedEventArgs<DeviceInfo.DeviceInfoDataTable>> DeviceListReceived;

        void ConnectToCommService();

        void Send(RemoteCommand command);

        void SetRoutingTable(RoutingTable.RoutingTableDataTable routingTable);

        void RequestConnectedDevices();

        void SendConnectedDevices(DeviceInfo.DeviceInfoDataTable deviceList, string destination);
    }
}
