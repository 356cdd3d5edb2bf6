/*
 * Holds the update versions for one application and chooses among them, either directly or by
 * handing the work to nested descriptors when a further filter applies. When AdditionalFilter is
 * NoFilter the descriptor owns a VersionHistory and an optional NewestVersion; otherwise it holds
 * only InnerAppDescriptors and forwards calls to them. DeserializeFromRessourceXML fills these
 * lists and then calls UpdateCompatibleVersions, which derives CompatibleVersionHistory and
 * NewestCompatibleVersion. GetNewestVersionForNode tests VersionHistory with
 * VersionDescriptor.CheckCompatibility, and SerializeToRessourceXML writes the element names the
 * reader expects but not the derived compatible fields.
 */
using Bravorio.Common.RessourceHandlerXML;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Communication.LoaderGUI
{
    using Common = Bravorio.Common;

    ///<summary>The AppDescriptor is part of a filter that allows to filter update files. 
    ///Additionally the Appdescriptor holds the current (compatible) Version of a Device</summary>
    public class AppDescriptor : IBravorioXMLElement
    {
        public string ApplicationIdent { get; set; }
        public string FilterValue { get; set; }
        public ApplicationFilterType AdditionalFilter { get; set; }
        public VersionDescriptor NewestVersion { get; private set; }
        public List<VersionDescriptor> VersionHistory { get; private set; }
        public List<AppDescriptor> InnerAppDescriptors { get; private set; }
        /// <summary>
        /// Derived and not stored: it stays null until UpdateCompatibleVersions runs on this
        /// descriptor, and a filtered descriptor never sets its own copy.
        /// </summary>
        public List<VersionDescriptor> CompatibleVersionHistory { get; private set; }
        public VersionDescriptor NewestCompatibleVersion { get; private set; }

        ///<summary>Default constructor</summary>
        public AppDescriptor()
        {
            AdditionalFilter = ApplicationFilterType.NoFilter;
            VersionHistory = new List<VersionDescriptor>();
            InnerAppDescriptors = new List<AppDescriptor>();
            NewestVersion = null;
        }

        ///<summary>Returns the newest version compatible with the passed node</summary>
        public VersionDescriptor GetNewestVersionForNode(LoaderDeviceNode node)
        {
            // Returned as null when no history entry matches the node or the history is empty.
            VersionDescriptor retVal = null;
            // CheckCompatibility takes a list, so the node's single component is wrapped in one;
            // every required property of a candidate must then match this one component.
            List<Common.Version.VersionComponent> nodeComponents = new List<Common.Version.VersionComponent>() { node.VersionDescriptor };
            if (AdditionalFilter == ApplicationFilterType.NoFilter)
            {
                // Takes the first compatible entry in list order, so the result is the newest only
                // if VersionHistory is stored newest first. Beta entries are not skipped here,
                // unlike for NewestCompatibleVersion: with history [A Beta, B Release] and both
                // compatible, A is returned.
                foreach (VersionDescriptor vd in VersionHistory)
                {
                    if (vd.CheckCompatibility(nodeComponents))
                    {
                        retVal = vd;
                        break;
                    }
                }
            }
            else
            {
                // Only the first inner descriptor is consulted, and InnerAppDescriptors must not
                // be empty or the index throws.
                retVal = InnerAppDescriptors[0].GetNewestVersionForNode(node);

            }
            return retVal;
        }

        /// <summary>
        /// Recomputes CompatibleVersionHistory and NewestCompatibleVersion against the given
        /// components. An explicit NewestVersion bypasses filtering, and a filtered descriptor only
        /// passes the components down to its inner descriptors and leaves its own two fields
        /// unchanged.
        /// </summary>
        public void UpdateCompatibleVersions(List<Common.Version.VersionComponent> descriptors)
        {
            if (NewestVersion == null)
            {
                if (AdditionalFilter == ApplicationFilterType.NoFilter)
                {
                    // A new list on each call, so results from an earlier set of components are
                    // replaced rather than merged.
                    CompatibleVersionHistory = new List<VersionDescriptor>();
                    foreach (VersionDescriptor vd in VersionHistory)
                    {
                        if (vd.CheckCompatibility(descriptors))
                        {
                            CompatibleVersionHistory.Add(vd);
                        }
                    }
                    // Null if no compatible entry is a Release, including when VersionHistory
                    // is empty or the compatible list contains only Beta entries.
                    NewestCompatibleVersion = CompatibleVersionHistory.FirstOrDefault(x => x.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Release);
                }
                else
                {
                    foreach (AppDescriptor ad in InnerAppDescriptors)
                    {
                        ad.UpdateCompatibleVersions(descriptors);
                    }
                }
            }
            else
            {
                // The components are ignored here. NewestVersion is taken as given, and the
                // compatible history becomes the same list object as VersionHistory, so a change
                // to one shows in the other.
                NewestCompatibleVersion = NewestVersion;
                CompatibleVersionHistory = VersionHistory;
            }
        }


        #region IBravorioXMLElement Members

        ///<summary>Deserializes ResourceHandlerXMLStructure</summary>
        public void DeserializeFromRessourceXML(BravorioElementType bravorioElement)
        {
            ApplicationIdent = bravorioElement.Name;
            // First throws if a named child is missing, so FilterValue, AdditionalFilter and, per
            // branch, VersionHistory or InnerAppDescriptors are required; NewestVersion is the
            // only optional child.
            FilterValue = bravorioElement.BravorioElement.First(x => x.Name.Equals("FilterValue")).Value;
            ApplicationFilterType apFilterType;
            // The value is tried first as an enum name, ignoring case, and then as an integer;
            // text that is neither makes int.Parse throw. Serialization writes the name, so a
            // round trip takes the first path.
            if (!Enum.TryParse(bravorioElement.BravorioElement.First(x => x.Name.Equals("AdditionalFilter")).Value, true, out apFilterType))
            {
                apFilterType = (ApplicationFilterType)int.Parse(bravorioElement.BravorioElement.First(x => x.Name.Equals("AdditionalFilter")).Value);
            }
            this.AdditionalFilter = apFilterType;
            if (AdditionalFilter == ApplicationFilterType.NoFilter)
            {
                NewestVersion = null;
                if (bravorioElement.BravorioElement.Any(x => x.Name.Equals("NewestVersion")))
                {
                    NewestVersion = new VersionDescriptor();
                    // The NewestVersion element wraps one VersionDescriptor element, which is read
                    // as its first child; any further children are ignored.
                    NewestVersion.DeserializeFromRessourceXML(bravorioElement.BravorioElement.First(x => x.Name.Equals("NewestVersion")).BravorioElement[0]);
                }
                foreach (BravorioElementType se in bravorioElement.BravorioElement.First(x => x.Name.Equals("VersionHistory")).BravorioElement)
                {
                    VersionDescriptor newVersDesc = new VersionDescriptor();
                    newVersDesc.DeserializeFromRessourceXML(se);
                    // Entries are appended, so calling this twice on one instance duplicates the
                    // history.
                    VersionHistory.Add(newVersDesc);
                }
                // An empty list only satisfies versions with no required properties, so with no
                // NewestVersion NewestCompatibleVersion stays null unless a Release entry has none.
                UpdateCompatibleVersions(new List<Common.Version.VersionComponent>());
            }
            else
            {
                foreach (BravorioElementType se in bravorioElement.BravorioElement.First(x => x.Name.Equals("InnerAppDescriptors")).BravorioElement)
                {
                    AppDescriptor nestedAppDescritpor = new AppDescriptor();
                    nestedAppDescritpor.DeserializeFromRessourceXML(se);
                    InnerAppDescriptors.Add(nestedAppDescritpor);
                }
            }
        }

        ///<summary>Serializes current elements ResourceHandlerXMLStructure</summary>
        public BravorioElementType SerializeToRessourceXML()
        {
            BravorioElementType retVal = new BravorioElementType();
            retVal.Name = this.ApplicationIdent;
            retVal.Type = this.GetType().ToString();
            List<BravorioElementType> tmp = new List<BravorioElementType>();
            tmp.Add(new BravorioElementType()
            {
                Name = "FilterValue",
                Type = "string",
                Value = this.FilterValue.ToString()
            });
            tmp.Add(new BravorioElementType()
            {
                Name = "AdditionalFilter",
                Type = "string",
                Value = this.AdditionalFilter.ToString()
            });
            // Mirrors the reader: only the branch that matches AdditionalFilter is written.
            if (AdditionalFilter == ApplicationFilterType.NoFilter)
            {
                if (this.NewestVersion != null)
                {
                    BravorioElementType newElement = new BravorioElementType()
                    {
                        Name = "NewestVersion",
                        Type = "SingleObject"
                    };
                    tmp.Add(newElement);
                    newElement.BravorioElement = new List<BravorioElementType>() { this.NewestVersion.SerializeToRessourceXML() };
                }
                BravorioElementType histories = new BravorioElementType()
                {
                    Name = "VersionHistory",
                    Type = "Collection"
                };
                tmp.Add(histories);
                foreach (VersionDescriptor vd in this.VersionHistory)
                {
                    // Relies on BravorioElementType creating its child list itself, since this
                    // element never assigns one.
                    histories.BravorioElement.Add(vd.SerializeToRessourceXML());
                }
            }
            else
            {
                BravorioElementType innerAppDescriptors = new BravorioElementType()
                {
                    Name = "InnerAppDescriptors",
                    Type = "Collection"
                };
                tmp.Add(innerAppDescriptors);
                List<BravorioElementType> innerAppTmp = new List<BravorioElementType>();
                foreach (AppDescriptor ad in InnerAppDescriptors)
                {
                    innerAppTmp.Add(ad.SerializeToRessourceXML());
                }
                innerAppDescriptors.BravorioElement = innerAppTmp;
            }
            retVal.BravorioElement = tmp;
            return retVal;
        }
        #endregion
    }

}
