/*
 * Serializable record of one client: a name, a port, an arbitrary information object and the
 * devices connected through it. The ConnectedDevices setter copies the given sequence into a new
 * array, so later changes to the source do not show here; the getter returns the stored array
 * itself. Copy builds a new instance with the same name and port and its own copy of the device
 * array. Information is not copied and stays null in the copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Bravorio.Communication.CommService.Contracts
{
   [Serializable]
   public class ClientInformation
   {
      private string mName;
      private string mPort;
      private object mInformation;
      private DeviceDescription[] mConnectedDevices;

      public ClientInformation(string name, string port)
      {
         mName = name;
         mPort = port;
         mInformation = null;
         mConnectedDevices = new DeviceDescription[0];
      }

      public string Port
      {
         get
         {
            return mPort;
         }
         set
         {
            mPort = value;
         }
      }

      public string Name
      {
         get
         {
            return mName;
         }
         set
         {
            mName = value;
         }
      }

      public object Information
      {
         get
         {
            return mInformation;
         }
         set
         {
            mInformation = value;
         }
      }

      public IEnumerable<DeviceDescription> ConnectedDevices
      {
         get
         {
            return mConnectedDevices;
         }

         set
         {
            // Throws ArgumentNullException when given null, because ToArray is called on it.
            mConnectedDevices = value.ToArray();
         }
      }
      public override string ToString()
      {

         // Name and port separated by a tab, a space and another tab; for example, name "A" and
         // port "7" give "A", a tab, a space, a tab, then "7".
         return string.Format(CultureInfo.InvariantCulture, "{0} \t \t {1}", mName, mPort);
      }

      public ClientInformation Copy()
      {
         var retVal = new ClientInformation(mName, mPort);
         retVal.mConnectedDevices = mConnectedDevices.ToArray();
         return retVal;
      }
   }
}
