/*
 * Holds a loader's reported state, progress and subnet/node address for XML serialization; Status
 * is written under the element name LoaderStatus.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Bravorio.Communication.Common
{
  [Serializable]
  public class LoaderStatus
  {
    public LoaderStatus()
    {
    }

    [XmlElement("LoaderStatus")]
    public LoaderStatusType Status { get; set; }

    [XmlElement("Progress")]
    public int Progress { get; set; }

    [XmlElement("NeuronString")]
    public string NeuronString { get; set; }

    [XmlElement("Subnet")]
    public int Subnet { get; set; }

    [XmlElement("Node")]
    public int Node { get; set; }
  }
} // namespace
