/*
 * Serializable pair of a device id and an info string; it is the element type of
 * ClientInformation.ConnectedDevices.
 */
using System;

namespace Bravorio.Communication.CommService.Contracts
{
   [Serializable]
   public class DeviceDescription
   {
      public DeviceDescription(string deviceID, string info)
      {
         DeviceID = deviceID;
         Info = info;
      }

      public string DeviceID
      {
         get;
         set;
      }

      public string Info
      {
         get;
         set;
      }
   }
}
