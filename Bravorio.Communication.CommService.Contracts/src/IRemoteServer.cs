/*
 * Server contract that exposes its name and service data and passes licence keys and interface
 * settings to a driver chosen by name.
 */
namespace Bravorio.Communication.CommService.Contracts
{
   public interface IRemoteServer
   {
      string ServerName { get; }

      CommServiceData CommServiceData { get; }

      void SetLicenseKey(string driverName, string licenseKey);

      void SetDriverInterface(string driverName, string driverInterface);

   }
}
