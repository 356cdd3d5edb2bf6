/*
 * Contract for a communication driver, which BaseDriver implements. DriverList finds drivers
 * through DriverName, and licence and interface settings are passed to a driver as strings.
 */
using System.Net;


namespace Bravorio.Communication.CommService.Contracts
{
   public interface IDriver
   {

      void StartCommunication(IPEndPoint ipEndPoint);
      void SearchDevices();
      void ClearDeviceList();
      void StopCommunication();
      object GetDriverInformation();
      void SetLicense(string license);
      void SetDriverInterface(string driverInterface);

      string DriverName { get; set; }

      bool IsLicensed { get; }
   }
}
