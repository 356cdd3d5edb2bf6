/*
 * Checks how RemoteCommand frames, splits and parses its byte streams, that ConfigCommand keeps
 * its XML across a round trip, and that XML-serialized loader objects survive being carried as a
 * Base64 parameter. PassThroughRcData follows the path the driver and loader GUI use:
 * XmlSerializer, then Base64, then RemoteCommand.ToStream and FromStream, then the same steps in
 * reverse.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Bravorio.Communication.Common;
using Xunit;

namespace Bravorio.Tests
{
    public class CommunicationCommonTests
    {
        [Fact]
        public void CommandsFromStreamKeepsTailOfCutMessage()
        {
            byte[] full = new RemoteCommand("Svc\\LonDriver", "Svc", RemoteCommand.CommandType.cLonBinary, new byte[] { 0x63, 0x01 }).ToStream();
            byte[] next = new RemoteCommand("Svc", "Svc\\LonDriver", RemoteCommand.CommandType.cDriverStatus, "StatusReady").ToStream();
            // Leading bytes that end in the closing tag but hold no message; the split must pass
            // over them rather than yield a command from them.
            byte[] junk = Encoding.ASCII.GetBytes("junk</RcData>");

            byte[] incomplete;
            // The buffer is the junk, one whole message and the first 20 bytes of the next, so one
            // command comes out and those 20 bytes come back as the incomplete tail.
            byte[][] commands = RemoteCommand.CommandsFromStream(junk.Concat(full).Concat(next.Take(20)).ToArray(), out incomplete);
            Assert.Equal(full, Assert.Single(commands));
            Assert.Equal(next.Take(20), incomplete);

            // The caller has to put the returned tail in front of the bytes it reads next; with
            // the rest of the second message the tail completes it and nothing is left over.
            commands = RemoteCommand.CommandsFromStream(incomplete.Concat(next.Skip(20)).ToArray(), out incomplete);
            Assert.Equal(next, Assert.Single(commands));
            Assert.Empty(incomplete);

            RemoteCommand read = RemoteCommand.FromStream(full);
            Assert.Equal("Svc\\LonDriver", read.LogicalDestination);
            Assert.Equal(RemoteCommand.CommandType.cLonBinary, read.Command);
            // The byte-array parameter reads back as space-separated hex, so { 0x63, 0x01 }
            // becomes "63 01".
            Assert.Equal("63 01", read.Parameter);
            // The constructor was given no send type, yet the parsed command reports cSingleNode.
            Assert.Equal(RemoteCommand.SendTypes.cSingleNode, read.SendType);
        }

        [Fact]
        public void FromStreamRejectsBadXml()
        {
            // An element left unclosed makes the parse return null instead of throwing.
            Assert.Null(RemoteCommand.FromStream(Encoding.ASCII.GetBytes("<RcData><mDst>x</RcData>")));
        }

        [Fact]
        public void LonInterfaceConfigurationCarriesSubnetAndNode()
        {
            RemoteCommand command = RemoteCommand.GetLonInterfaceConfigurationCommand("Svc\\LonDriver", 300, 5);
            Assert.Equal("63 01 55 00 00 00 00 00 2C 85 01 FF FF FF FF FF FF", command.Parameter);
            Assert.Equal(RemoteCommand.SendTypes.cLocal, command.SendType);
        }

        [Fact]
        public void ConfigCommandRoundTrips()
        {
            var table = new RoutingTableData { deviceList = new[] { new Device { mType = "Lon", mName = "Pump", mSubnet = "2", mNode = "5" } } };
            var stream = new MemoryStream();
            new XmlSerializer(typeof(RoutingTableData)).Serialize(stream, table);

            // The ConfigCommand is built from the raw serializer bytes, and its XML must come
            // through a second pass through ToStream and the byte constructor unchanged.
            var config = new ConfigCommand(stream.ToArray());
            string xml = config.ToXml();
            Assert.Contains("<mName>Pump</mName>", xml);
            Assert.Equal(xml, new ConfigCommand(config.ToStream()).ToXml());
        }

        [Fact]
        public void LoaderStatusAliasSurvivesDriverMessage()
        {
            // Status is written as Finished and expected back as lsFinished, so the assert holds
            // only while both names stand for the same enum value.
            var status = new LoaderStatus { Status = LoaderStatusType.Finished, Progress = 100, NeuronString = "ME931", Subnet = 2, Node = 5 };
            LoaderStatus read = PassThroughRcData(status);
            Assert.Equal(LoaderStatusType.lsFinished, read.Status);
            Assert.Equal(100, read.Progress);
            Assert.Equal("ME931", read.NeuronString);
            Assert.Equal(5, read.Node);

            var descriptor = new LoaderDescriptor { ObjectType = (int)DownloadObjectType.IOlight, ResourceName = "fw.flash", CheckMethod = (int)CheckMethodType.LON16, ViaNeuronID = true };
            descriptor.DownloadTargets.Add("Svc\\LonDriver\\LON1\\a");
            descriptor.DownloadTargets.Add("Svc\\LonDriver\\LON1\\b");
            LoaderDescriptor readDescriptor = PassThroughRcData(descriptor);
            Assert.Equal(descriptor.DownloadTargets, readDescriptor.DownloadTargets);
            Assert.Equal("fw.flash", readDescriptor.ResourceName);
            Assert.Equal((int)CheckMethodType.LON16, readDescriptor.CheckMethod);
            Assert.True(readDescriptor.ViaNeuronID);
        }

        /// <summary>
        /// Base64 of the XML in an RcData message, as the driver and the loader GUI send them.
        /// </summary>
        private static T PassThroughRcData<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var stream = new MemoryStream();
            serializer.Serialize(stream, value);
            byte[] sent = new RemoteCommand("Svc", "Svc\\LonDriver\\LonLoader", typeof(T).Name, Convert.ToBase64String(stream.ToArray())).ToStream();
            RemoteCommand received = RemoteCommand.FromStream(sent);
            return (T)serializer.Deserialize(new MemoryStream(Convert.FromBase64String(received.Parameter)));
        }
    }
}
