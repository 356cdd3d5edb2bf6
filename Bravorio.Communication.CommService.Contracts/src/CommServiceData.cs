/*
 * Serializable wrapper around one IRemoteControlable set at construction and exposed read-only;
 * IRemoteServer returns it.
 */
using System;

namespace Bravorio.Communication.CommService.Contracts
{

   [Serializable]
   public class CommServiceData
   {
      private IRemoteControlable mServiceData;

      public CommServiceData(IRemoteControlable serviceData)
      {
         mServiceData = serviceData;
      }

      public IRemoteControlable ServiceData
      {
         get
         {
            return mServiceData;
         }
      }
   }
}
