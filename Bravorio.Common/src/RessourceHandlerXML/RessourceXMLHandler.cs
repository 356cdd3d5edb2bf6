/*
 * Loads and saves a list of top-level elements from one XML file through XmlSerializer, caching
 * the parsed body in RessourceBody. GetAllElementsOfType reads that cache, so ReadFromXML or
 * WriteToXML must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Bravorio.Common.RessourceHandlerXML
{
    public class RessourceXMLHandler
    {
        private string FileName { get; set; }
        private BravorioBody RessourceBody { get; set; }

        public RessourceXMLHandler(string fileName)
        {
            FileName = fileName;
        }

        public List<BravorioElementType> GetAllElementsOfType(string type)
        {
            List<BravorioElementType> elementsOfType = new List<BravorioElementType>();

            // Ordinal, case-sensitive match on Type over top-level elements only; nested children
            // are not searched.
            elementsOfType.AddRange(RessourceBody.BravorioElement.Where(x => string.Equals(x.Type, type)));

            return elementsOfType;
        }

        public void WriteToXML(List<BravorioElementType> elements)
        {
            RessourceBody = new BravorioBody();
            RessourceBody.BravorioElement = elements;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(BravorioBody));
            // Creates or overwrites the file.
            StreamWriter fileStream = new StreamWriter(FileName);
            xmlSerializer.Serialize(fileStream, RessourceBody);
            fileStream.Close();
        }

        public List<BravorioElementType> ReadFromXML()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(BravorioBody));
            StreamReader fileStream = new StreamReader(FileName);
            // A DTD in the file makes the reader throw instead of being processed.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XmlReader xmlReader = XmlReader.Create(fileStream, settings);
            try
            {
                RessourceBody = (BravorioBody)xmlSerializer.Deserialize(xmlReader);
            }
            finally
            {
                xmlReader.Close();
                fileStream.Close();
            }
            // A new list, so adding or removing items does not alter the cached body; the elements
            // themselves are shared.
            return new List<BravorioElementType>(RessourceBody.BravorioElement);
        }
    }
}
