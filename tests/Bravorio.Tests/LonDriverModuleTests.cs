/*
 * Checks that LoaderFactory picks the loader class from the descriptor's object type, and that
 * NewLoader's Intel HEX and flash readers turn record files into one byte buffer, or null when a
 * file is rejected. Read writes the given lines to a temporary file with the given extension,
 * hands its path to the reader and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bravorio.Common;
using Bravorio.Communication.Common;
using LonDevice = Bravorio.Communication.LonDriverModule.LonDevice;
using Bravorio.Communication.LonDriverModule;
using Xunit;

namespace Bravorio.Tests
{
    public class LonDriverModuleTests
    {
        private static BaseLonLoader Create(DownloadObjectType type)
        {
            // An empty interface-to-device map is enough here, because the loaders are only built,
            // not started.
            return LoaderFactory.CreateLoader(new Dictionary<LonInterface, List<LonDevice>>(), new LoaderDescriptor { ObjectType = (int)type });
        }

        [Fact]
        public void FactoryPicksLoaderByObjectType()
        {
            BaseLonLoader broadcast = Create(DownloadObjectType.BROADCAST);
            Assert.IsType<BroadcastLoader>(broadcast);
            Assert.IsType<LonRomLoader>(Create(DownloadObjectType.NEURONROM));
            BaseLonLoader newLoader = Assert.IsType<NewLoader>(Create(DownloadObjectType.IOlight));
            // The expected gap of two depends on the three Create calls running in this order,
            // with one loader made between the two that are compared.
            Assert.Equal(broadcast.DownloadIdent + 2, newLoader.DownloadIdent);
        }

        [Fact]
        public void IntelHexReaderJoinsContiguousRecords()
        {
            var loader = (NewLoader)Create(DownloadObjectType.IOlight);
            // The expected bytes are the data of both data records, joined in order into one run.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xAA, 0xBB },
                Read(loader.ReadIntelHexFile, ".hex", ":020000040001F9", ":0400000001020304F2", ":02000400AABB95", ":00000001FF").ToByteArray());
            // a blank line is passed over
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Read(loader.ReadIntelHexFile, ".hex", ":0400000001020304F2", "", ":00000001FF").ToByteArray());
            // a gap and a wrong checksum each reject the file
            Assert.Null(Read(loader.ReadIntelHexFile, ".hex", ":0400000001020304F2", ":02000500AABB94"));
            Assert.Null(Read(loader.ReadIntelHexFile, ".hex", ":0400000001020304F3"));
        }

        [Fact]
        public void FlashReaderFillsGapsBetweenS3Records()
        {
            var loader = (NewLoader)Create(DownloadObjectType.IOlight);
            // Four zero bytes stand between the two data records and fill the addresses that
            // neither record covers.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0, 0xAA, 0xBB },
                Read(loader.ReadFlashFile, ".flash", "S0030000FC", "S3090000010001020304EB", "S30700000108AABB8A", "S70500000000FA").ToByteArray());
            // a wrong checksum rejects the file
            Assert.Null(Read(loader.ReadFlashFile, ".flash", "S3090000010001020304EC"));
        }

        private static ByteBuffer Read(Func<string, ByteBuffer> reader, string extension, params string[] lines)
        {
            // Each reader is handed a file that has the extension of its own format.
            string file = Path.GetTempFileName() + extension;
            try
            {
                File.WriteAllLines(file, lines);
                return reader(file);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
