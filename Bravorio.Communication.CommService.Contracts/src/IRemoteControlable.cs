/*
 * Read-only view of the communication service's ports, packet counters, clients, start time and
 * licence state, plus one call to start a device search.
 */
using System;

namespace Bravorio.Communication.CommService.Contracts
{
   public interface IRemoteControlable
   {

      int CommServicePort { get; }

      string RemoteServerPort { get; }

      long TransmittedPackets { get; }

      long ReceivedPackets { get; }

      string RemoteServerName { get; }

      ClientInformation[] ClientInformationList { get; }

      DateTime ServiceStartTime { get; }

      bool IsLicensed { get; }

      void SearchDevices();
   }

}
