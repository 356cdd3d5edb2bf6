/*
 * Describes one downloadable object of a device: its type, compression, check method and the
 * application descriptors that hold its update versions, plus runtime state for a running
 * download. GetNewestVersionForNode picks one AppDescriptor from AppDescriptorQueue using
 * ApplicationFilter and the node's program name or version, then lets that descriptor choose the
 * version. Deserialization fills only ApplicationDescriptors, the queue that selection reads is a
 * separate list, and the runtime fields are neither read from nor written to XML.
 */
using Bravorio.Communication.Common;
using Bravorio.Common.RessourceHandlerXML;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Communication.LoaderGUI
{
    ///<summary>Describes one object, holds possible update files (good if "one" is missing, the whole object is set to not available)</summary>
    public class DownloadObject : IBravorioXMLElement
    {

        public string ObjectID { get; set; }
        public DownloadObjectType ObjectType { get; set; }
        public CompressionType Compression { get; set; }
        public CheckMethodType CheckMethod { get; set; }
        public ApplicationFilterType ApplicationFilter { get; set; }
        public List<AppDescriptor> ApplicationDescriptors { get; private set; }
        /// <summary>
        /// This and Progress, DownloadRunning and IsInitialized are not part of the XML, so a
        /// deserialized object keeps the constructor defaults, with LoaderStatus at Error.
        /// </summary>
        public LoaderStatusType LoaderStatus { get; set; }
        public int Progress { get; set; }
        public bool DownloadRunning { get; set; }
        /// <summary>
        /// GetNewestVersionForNode reads this list, not ApplicationDescriptors. It starts empty and
        /// must hold at least one entry before that call, which reads index 0.
        /// </summary>
        public List<AppDescriptor> AppDescriptorQueue { get; private set; }
        public VersionDescriptor CurrentVersion { get; set; }
        public bool IsInitialized { get; set; }

        public DownloadObject()
        {
            ApplicationFilter = ApplicationFilterType.NoFilter;
            ApplicationDescriptors = new List<AppDescriptor>();
            AppDescriptorQueue = new List<AppDescriptor>();
            this.CurrentVersion = null;
            LoaderStatus = LoaderStatusType.Error;
            Progress = 0;
            DownloadRunning = false;
            IsInitialized = false;
        }

        ///<summary>Returns the newest compatible update file for the passed NodeDescriptor</summary>
        public VersionDescriptor GetNewestVersionForNode(LoaderDeviceNode node)
        {
            // The first queued descriptor is the fallback when the filter is NoFilter or when no
            // entry matches.
            AppDescriptor tmpDescr = AppDescriptorQueue[0];
            switch (ApplicationFilter)
            {
                case ApplicationFilterType.ProgramName:
                    // Picks the first entry whose FilterValue occurs in the program name,
                    // case-sensitive. Example: program name "CTRL_X2" with FilterValues "PUMP"
                    // then "CTRL" selects the second entry.
                    if (AppDescriptorQueue.Any(x => node.ProgramName.Contains(x.FilterValue)))
                    {
                        tmpDescr = AppDescriptorQueue.First(x => node.ProgramName.Contains(x.FilterValue));
                    }
                    break;
                case ApplicationFilterType.VersionIsM:
                    // Only the first letter matters, and case is ignored. Version "m2.1" selects
                    // the entry whose FilterValue is "true" in any case, and version "2.1" selects
                    // the one with "false".
                    if (node.Version.ToUpper().StartsWith("M"))
                    {
                        if (AppDescriptorQueue.Any(x => x.FilterValue.ToUpper().Equals("TRUE")))
                        {
                            tmpDescr = AppDescriptorQueue.First(x => x.FilterValue.ToUpper().Equals("TRUE"));
                        }
                    }
                    else
                    {
                        if (AppDescriptorQueue.Any(x => x.FilterValue.ToUpper().Equals("FALSE")))
                        {
                            tmpDescr = AppDescriptorQueue.First(x => x.FilterValue.ToUpper().Equals("FALSE"));
                        }
                    }
                    break;
                default:
                    break;

            }
            // The chosen descriptor decides the version and may forward to its own inner
            // descriptors; null comes back if nothing there is compatible.
            return tmpDescr.GetNewestVersionForNode(node);

        }

        #region IBravorioXMLElement Members

        public void DeserializeFromRessourceXML(BravorioElementType bravorioElement)
        {
            ObjectID = bravorioElement.Name;
            DownloadObjectType objType;
            // Each enum accepts a case-insensitive name or an integer, and anything else makes
            // int.Parse throw. All four enum children and ApplicationDescriptors must exist, or
            // First throws.
            if (!Enum.TryParse(bravorioElement.BravorioElement.First(x => x.Name.Equals("ObjectType")).Value, true, out objType))
            {
                objType = (DownloadObjectType)int.Parse(bravorioElement.BravorioElement.First(x => x.Name.Equals("ObjectType")).Value);
            }
            this.ObjectType = objType;
            CompressionType comp;
            if (!Enum.TryParse(bravorioElement.BravorioElement.First(x => x.Name.Equals("Compression")).Value, true, out comp))
            {
                comp = (CompressionType)int.Parse(bravorioElement.BravorioElement.First(x => x.Name.Equals("Compression")).Value);
            }
            this.Compression = comp;
            CheckMethodType checkMet;
            if (!Enum.TryParse(bravorioElement.BravorioElement.First(x => x.Name.Equals("CheckMethod")).Value, true, out checkMet))
            {
                checkMet = (CheckMethodType)int.Parse(bravorioElement.BravorioElement.First(x => x.Name.Equals("CheckMethod")).Value);
            }
            this.CheckMethod = checkMet;
            ApplicationFilterType apFilterType;
            if (!Enum.TryParse(bravorioElement.BravorioElement.First(x => x.Name.Equals("ApplicationFilter")).Value, true, out apFilterType))
            {
                apFilterType = (ApplicationFilterType)int.Parse(bravorioElement.BravorioElement.First(x => x.Name.Equals("ApplicationFilter")).Value);
            }
            this.ApplicationFilter = apFilterType;

            foreach (BravorioElementType se in bravorioElement.BravorioElement.First(x => x.Name.Equals("ApplicationDescriptors")).BravorioElement)
            {
                AppDescriptor app = new AppDescriptor();
                app.DeserializeFromRessourceXML(se);
                ApplicationDescriptors.Add(app);
            }
        }

        ///<summary>Serialize current object to the logical XML structure</summary>
        public BravorioElementType SerializeToRessourceXML()
        {
            BravorioElementType retVal = new BravorioElementType();
            retVal.Name = this.ObjectID;
            retVal.Type = this.GetType().ToString();
            List<BravorioElementType> tmp = new List<BravorioElementType>();
            // Enums are written by name, which the reader's TryParse accepts on the way back.
            tmp.Add(new BravorioElementType()
            {
                Name = "ObjectType",
                Type = "string",
                Value = ObjectType.ToString()
            });
            tmp.Add(new BravorioElementType()
            {
                Name = "Compression",
                Type = "string",
                Value = Compression.ToString()
            });
            tmp.Add(new BravorioElementType()
            {
                Name = "CheckMethod",
                Type = "string",
                Value = CheckMethod.ToString()
            });
            tmp.Add(new BravorioElementType()
            {
                Name = "ApplicationFilter",
                Type = "string",
                Value = ApplicationFilter.ToString()
            });

            BravorioElementType appDescr = new BravorioElementType()
            {
                Name = "ApplicationDescriptors",
                Type = "Collection"
            };
            tmp.Add(appDescr);
            List<BravorioElementType> inner = new List<BravorioElementType>();
            foreach (AppDescriptor ad in this.ApplicationDescriptors)
            {
                inner.Add(ad.SerializeToRessourceXML());
            }
            appDescr.BravorioElement = inner;
            retVal.BravorioElement = tmp;
            return retVal;
        }

        #endregion
    }

}
