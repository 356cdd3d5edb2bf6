namespace Bravorio.Communication.CommService.Contracts
{
   /// <summary>
   /// Transport a device is reached over.
   /// </summary>
   public enum ConnectionType
   {
      Lon = 0,
      TcpIp = 1
   }

   /// <summary>
   /// Describes the connection quality.
   /// </summary>
   
   public enum ConnectionQuality
   {
      Disconnected = 0,
      Bad = 2,
      Fair = 8,
      Good = 10
   }
}
