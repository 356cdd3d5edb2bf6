/*
 * Describes a device by an ID and a name set at construction. Its connection type can be changed
 * only by this class and its subclasses. Its connection quality starts at Good and any caller may
 * overwrite it.
 */
namespace Bravorio.Communication.CommService.Contracts
{
   public class BaseDevice
   {
      #region Constructors

      public BaseDevice(string id, string name, ConnectionType connectionType)
      {
         ID = id;
         Name = name;
         ConnectionType = connectionType;
         ConnectionQuality = ConnectionQuality.Good;
      }
      #endregion Constructors


      #region Properties
      public string Name
      {
         get;
         set;
      }

      public ConnectionQuality ConnectionQuality
      {
         get;
         set;
      }

      public ConnectionType ConnectionType
      {
         get;
         protected set;
      }

      public string ID
      {
         get;
         set;
      }

      #endregion Properties
   }
}
