/*
 * Is the object that remoting clients call into. It reports the server name, builds a
 * CommServiceData snapshot from the service given through ServiceData, and forwards license and
 * interface settings to the DriverLoader instance.
 */
using Bravorio.Communication.CommService.Contracts;

namespace Bravorio.Communication.CommService
{
   class RemoteServer : System.MarshalByRefObject, IRemoteServer 
   {
      string mName;

      IRemoteControlable mServiceData;

      public RemoteServer(string name) {
         mName = name;
      }

      /// <summary>
      /// A null lease means the object never expires, so the published reference stays valid for as
      /// long as the process runs.
      /// </summary>
      public override object InitializeLifetimeService() {
         return null;
      }

      public string ServerName {
         get { return mName; }
      }

      public CommServiceData CommServiceData {
         // Each read builds a new object. If ServiceData was never set, it is built from null.
         get { return new CommServiceData(mServiceData); }
      }

      public IRemoteControlable ServiceData {
         set { mServiceData = value; }
      }

      public void SetLicenseKey(string driverName, string licenseKey) {
         DriverLoader.Instance.SetDriverLicense(driverName, licenseKey);
      }

      public void SetDriverInterface(string driverName, string driverInterface) {
         DriverLoader.Instance.SetDriverInterface(driverName, driverInterface);
      }
   }
}
