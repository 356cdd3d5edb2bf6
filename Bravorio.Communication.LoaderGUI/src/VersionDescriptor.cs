using Bravorio.Common.RessourceHandlerXML;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Communication.LoaderGUI
{
    using Common = Bravorio.Common;

    ///<summary>Describes the indivudial properties and the required filter properties for an update file</summary>
    public class VersionDescriptor : IBravorioXMLElement
    {
        /// <summary>
        /// Every entry must be matched by some component for the version to count as compatible; an
        /// empty dictionary matches anything.
        /// </summary>
        public Dictionary<string, string> RequiredProperties = new Dictionary<string, string>();
        public string VersionID { get; set; }
        public string BuildDate { get; set; }
        private string VersionDescription { get; set; }
        public string FileName { get; set; }
        public ReleaseTypeEnum ReleaseKind { get; set; }

        ///<summary>Default constructor</summary>
        public VersionDescriptor()
            : base()
        {
        }

        ///<summary>Takes a list of Descriptors and checks if the VersionDescriptor is compatible (all hashmap elements need to be covered)</summary>
        public bool CheckCompatibility(List<Common.Version.VersionComponent> descriptors)
        {
            bool retVal = true;
            // The non-short-circuit & still stops the loop once retVal is false, because it is
            // re-evaluated each pass.
            for (int i = 0; i < RequiredProperties.Count & retVal; i++)
            {
                // Values are compared with case-sensitive string Equals against GetProperty of
                // each non-null component; with no components, any requirement fails.
                retVal &= descriptors.Any(desc => desc != null && RequiredProperties.ElementAt(i).Value.Equals(desc.GetProperty(RequiredProperties.ElementAt(i).Key)));
            }
            return retVal;
        }

        #region IBravorioXMLElement Members

        ///<summary>Deserializes from the storage XML File</summary>
        public void DeserializeFromRessourceXML(BravorioElementType bravorioElement)
        {
            this.VersionID = bravorioElement.Name;
            // Default used when ReleaseKind is missing or cannot be parsed; parsing here is
            // case-sensitive.
            this.ReleaseKind = ReleaseTypeEnum.Release;
            BuildDate = bravorioElement.BravorioElement.First(x => x.Name.Equals("BuildDate")).Value;
            VersionDescription = bravorioElement.BravorioElement.First(x => x.Name.Equals("VersionDescription")).Value;
            FileName = bravorioElement.BravorioElement.First(x => x.Name.Equals("FileName")).Value;
            if (bravorioElement.BravorioElement.Any(x => x.Name.Equals("ReleaseKind")))
            {
                ReleaseTypeEnum releaseTypeEnum;
                if (Enum.TryParse<ReleaseTypeEnum>(bravorioElement.BravorioElement.First(x => x.Name.Equals("ReleaseKind")).Value, out releaseTypeEnum))
                {
                    this.ReleaseKind = releaseTypeEnum;
                }
            }
            if (bravorioElement.BravorioElement.Any(x => x.Name.Equals("RequiredProperties")))
            {
                foreach (BravorioElementType se in bravorioElement.BravorioElement.First(x => x.Name.Equals("RequiredProperties")).BravorioElement)
                {
                    // Add throws on a duplicate property name.
                    RequiredProperties.Add(se.Name, se.Value);
                }
            }
            // Environment variables are expanded for the file check below, so a path like
            // %APPDATA%\x.bin resolves; FileName keeps them, so they are saved back as read.
            string fileName = Environment.ExpandEnvironmentVariables(FileName);

            //Workaround: Read the creation date from the update file. Warning: No guarantee that this timestamp is preserved by TFS etc.!
            if (string.IsNullOrEmpty(BuildDate) && System.IO.File.Exists(fileName))
            {
                // Used only when no build date is stored; the time is formatted with the current
                // culture.
                BuildDate = System.IO.File.GetLastWriteTime(fileName).ToString();
            }
        }

        ///<summary>Serializes to the storage XML file</summary>
        public BravorioElementType SerializeToRessourceXML()
        {
            BravorioElementType retVal = new BravorioElementType();
            retVal.Name = VersionID;
            retVal.Type = this.GetType().ToString();
            List<BravorioElementType> tmp = new List<BravorioElementType>();
            tmp.Add(new BravorioElementType() { Name = "BuildDate", Type = "string", Value = BuildDate.ToString() });
            tmp.Add(new BravorioElementType() { Name = "VersionDescription", Type = "string", Value = VersionDescription });
            // Writes the path as read, with its environment variables not expanded.
            tmp.Add(new BravorioElementType() { Name = "FileName", Type = "string", Value = FileName.ToString() });
            tmp.Add(new BravorioElementType() { Name = "ReleaseKind", Type = "string", Value = ReleaseKind.ToString() });

            BravorioElementType props = new BravorioElementType() { Name = "RequiredProperties", Type = "collection", Value = string.Empty };
            foreach (string key in RequiredProperties.Keys)
            {
                props.BravorioElement.Add(new BravorioElementType() { Name = key, Type = "string", Value = RequiredProperties[key] });
            }
            tmp.Add(props);
            retVal.BravorioElement = tmp;
            return retVal;
        }

        #endregion

        ///<summary>Returns the version description, if file specified - read file</summary>
        public string GetVersionDescription()
        {
            string retVal = "Version: " + this.VersionID +
                            Environment.NewLine + "BuildDate: " + BuildDate + Environment.NewLine + Environment.NewLine;
            if (!string.IsNullOrEmpty(VersionDescription))
            {
                // A value starting with the @File: prefix names a file whose text is appended; a
                // missing file makes ReadAllText throw.
                if (VersionDescription.StartsWith("@File:"))
                {
                    string fileName = VersionDescription.Substring("@File:".Length);
                    fileName = Environment.ExpandEnvironmentVariables(fileName);
                    retVal += Environment.NewLine + System.IO.File.ReadAllText(fileName);
                }
                else
                {
                    retVal += Environment.NewLine + VersionDescription;
                }
            }
            return retVal;
        }

        public enum ReleaseTypeEnum
        {
            Release,
            Beta
        }
    }
}
