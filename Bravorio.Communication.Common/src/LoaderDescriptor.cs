/*
 * Describes one loader job as a class that XmlSerializer reads and writes, with each property
 * stored as an element of the same name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Bravorio.Communication.Common
{
  [Serializable]
  public class LoaderDescriptor
  {
    /// <summary>
    /// Starts the target list empty so items can be added at once; ResourceName stays null.
    /// </summary>
    public LoaderDescriptor()
    {
      this.DownloadTargets = new List<string>();
      this.Compression = 0;
      this.ViaNeuronID = false;
      this.CheckMethod = 0;
    }

    /// <summary>
    /// Each target is written as its own repeated element, with no wrapping element around the
    /// list.
    /// </summary>
    [XmlElement("DownloadTargets")]
    public List<string> DownloadTargets { get; set; }

    [XmlElement("ObjectType")]
    public int ObjectType { get; set; }

    [XmlElement("ResourceType")]
    public int ResourceType { get; set; }

    [XmlElement("ResourceName")]
    public string ResourceName { get; set; }

    [XmlElement("Compression")]
    public int Compression { get; set; }

    [XmlElement("ViaNeuronID")]
    public bool ViaNeuronID { get; set; }

    [XmlElement("CheckMethod")]
    public int CheckMethod { get; set; }
  }
}// namespace
