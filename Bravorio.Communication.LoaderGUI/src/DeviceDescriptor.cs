/*
 * Groups the download objects of one device under the device's name and converts them to and from
 * the resource XML structure. A DownloadObjects collection element holds one child per object, in
 * list order, and each DownloadObject reads and writes its own child.
 */
using Bravorio.Common.RessourceHandlerXML;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Communication.LoaderGUI
{
    ///<summary>The device descriptor describes all downloads for a specific device (enabled vs disabled is decided elsewhere)</summary>
    public class DeviceDescriptor : IBravorioXMLElement
    {
        public string DeviceName { get; set; }

        public List<DownloadObject> DownloadObjects { get; private set; }

        public DeviceDescriptor()
            : base()
        {
            DownloadObjects = new List<DownloadObject>();
        }

        #region IBravorioXMLElement Members

        public void DeserializeFromRessourceXML(BravorioElementType bravorioElement)
        {
            DeviceName = bravorioElement.Name;
            // The DownloadObjects child is required, since First throws when it is missing. Read
            // objects are appended, so a second call on the same instance adds duplicates.
            foreach (BravorioElementType se in bravorioElement.BravorioElement.First(x => x.Name.Equals("DownloadObjects")).BravorioElement)
            {
                DownloadObject obj = new DownloadObject();
                obj.DeserializeFromRessourceXML(se);
                DownloadObjects.Add(obj);
            }
        }

        public BravorioElementType SerializeToRessourceXML()
        {
            BravorioElementType retVal = new BravorioElementType();
            retVal.Name = this.DeviceName;
            retVal.Type = this.GetType().ToString();
            List<BravorioElementType> tmp = new List<BravorioElementType>();

            BravorioElementType objs = new BravorioElementType()
            {
                Name = "DownloadObjects",
                Type = "Collection"
            };
            tmp.Add(objs);
            List<BravorioElementType> inner = new List<BravorioElementType>();
            foreach (DownloadObject obj in this.DownloadObjects)
            {
                inner.Add(obj.SerializeToRessourceXML());
            }
            // Only the device name and its objects are written; nothing else of the device is
            // stored.
            objs.BravorioElement = inner;
            retVal.BravorioElement = tmp;
            return retVal;
        }

        #endregion
    }

}
