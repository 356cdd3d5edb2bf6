/*
 * Wraps a routing table of devices that is read from XML bytes and written back as XML bytes or
 * text. The constructor deserializes the whole table with XmlSerializer, and both writers
 * serialize that same held instance. A round trip therefore keeps each device's type, name, subnet
 * and node strings.
 */
using System;
using System.Linq;
using System.Text;

using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Bravorio.Communication.Common
{
    public class ConfigCommand
    {
        RoutingTableData mRoutingTableData;

        public ConfigCommand(byte[] stream)
        {
            System.Xml.Serialization.XmlSerializer mySerializer = new System.Xml.Serialization.XmlSerializer(typeof(RoutingTableData));
            // To read the data, create a MemoryStream.
            MemoryStream memStream = new MemoryStream(stream);
            // Call the Deserialize method and cast to the object type.
            mRoutingTableData = (RoutingTableData)mySerializer.Deserialize(memStream);
            
        }

        public string ToXml()
        {
            System.Xml.Serialization.XmlSerializer mySerializer =
                new System.Xml.Serialization.XmlSerializer(typeof(RoutingTableData));
            // To write to a MemoryStream
            MemoryStream memStream = new MemoryStream();
            mySerializer.Serialize(memStream, mRoutingTableData);
            // ASCII decoding turns any non-ASCII byte in the serialized output into a question
            // mark.
            return System.Text.Encoding.ASCII.GetString(memStream.ToArray());
        }

        /// <summary>
        /// Returns the raw serialized bytes, the same form the constructor accepts.
        /// </summary>
        public byte[] ToStream()
        {
            System.Xml.Serialization.XmlSerializer mySerializer =
                new System.Xml.Serialization.XmlSerializer(typeof(RoutingTableData));
            // To write to a MemoryStream
            MemoryStream memStream = new MemoryStream();
            mySerializer.Serialize(memStream, mRoutingTableData);
            return memStream.ToArray();
        }
    }

    public sealed class RoutingTableData {
        /// <summary>
        /// XmlSerializer maps these public fields to elements, so their names fix the XML layout
        /// the constructor expects.
        /// </summary>
        public Device[] deviceList;
    }

    public sealed class Device {
        public String mType;
        public String mName;
        public String mSubnet;
        public String mNode;
    }
}
