/*
 * Holds the server port name and a remoting id equal to IRemoteServer's full type name.
 */
namespace Bravorio.Communication.CommService.Contracts
{
   public class Constants
   {
      public const string cServerPortName = "RemoteServer";

      public static readonly string cServerRemotingId = typeof(IRemoteServer).FullName;
   }


}
