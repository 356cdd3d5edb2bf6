/*
 * List of drivers that can also be looked up by driver name, in addition to the usual integer
 * index.
 */
using System.Collections.Generic;


namespace Bravorio.Communication.CommService.Contracts
{
   public class DriverList : List<IDriver>
   {
      #region Constructors

      public DriverList()
         : base()
      {

      }

      public DriverList(int capacity)
         : base(capacity)
      {

      }

      public DriverList(IEnumerable<IDriver> collection)
         : base(collection)
      {

      }
      #endregion Constructors


      #region Indexer
      /// <summary>
      /// Linear scan that returns the first driver whose DriverName matches exactly,
      /// case-sensitive, or null if none matches. When two drivers share a name, only the first is
      /// found.
      /// </summary>
      public IDriver this[string driverName]
      {
         get
         {
            foreach (IDriver d in this)
            {
               if (d.DriverName == driverName)
               {
                  return d;
               }
            }
            return null;
         }
      }

      #endregion Indexer
   }
}
