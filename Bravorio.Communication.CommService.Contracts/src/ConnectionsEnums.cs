/*
 * Connection kinds and quality levels. Each alias shares the value of the name above it; for
 * example, Online equals Fair, which is 8.
 */
namespace Bravorio.Communication.CommService.Contracts
{
   public enum ConnectionType
   {
      Lon = 0,
      LonDevice = Lon,
      TcpIp = 1
   }

   /// <summary>
   /// Describes the connection quality.
   /// </summary>
   
   public enum ConnectionQuality
   {
      Disconnected = 0,
      Offline = Disconnected,
      Bad = 2,
      Poor = Bad,
      Fair = 8,
      Online = Fair,
      Good = 10,
      Excellent = Good
   }
}
