/*
 * Runs LonDriver and its loaders against LON interfaces and nodes described by a node file,
 * through one LonRig shared by every test in LonDriverTests. The rig writes the node file and a
 * small hex file, wires the driver to a loopback socket pair that takes the place of the service,
 * hooks the first interface into the driver by reflection, and initialises and searches it once.
 * Tests inject commands with Send, which empties the receive queue and then calls the driver's
 * ProcessData, and wait with Next for a matching command decoded by the Receive thread. Loaders
 * are either started through the driver with Load or built and started directly, with their end
 * read from StatusChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Bravorio.Common;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.LonDriverModule;
using RCICompiler.Contracts;
using RCICompiler.Contracts.RCIClasses;
using Xunit;
using LonDevice = Bravorio.Communication.LonDriverModule.LonDevice;

namespace Bravorio.Tests
{
    /// <summary>
    /// A LonDriver on the first interface of the LON stand-in, without its start-up wait: a loopback
    /// socket plays the service, commands go in through ProcessData and what the driver sends comes
    /// out of Next. The interface is initialised and searched once.
    /// </summary>
    public sealed class LonRig : IDisposable
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The version descriptor the node file gives node 6; the RCI test expects to read it back
        /// piece by piece.
        /// </summary>
        public const string Descriptor = "{\"Version\":\"1.24\",\"Name\":\"LMEMain\",\"BuildDate\":\"2024-03-02T11:00\",\"Variant\":\"A\"}";
        public static readonly string DriverID = Environment.MachineName + "\\LonDriver";
        public readonly string Hex = Path.Combine(Path.GetTempPath(), "lon-test.hex");
        public readonly LonDriver Driver = new LonDriver();
        public readonly LonInterface Lon;
        /// <summary>
        /// mListener and mService are the service's end of the loopback pair; mReceived holds the
        /// decoded commands the driver sent, filled by Receive and drained by Send and Next.
        /// </summary>
        readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
        readonly Socket mService;
        readonly BlockingCollection<RemoteCommand> mReceived = new BlockingCollection<RemoteCommand>();

        public LonRig()
        {
            string nodes = Path.Combine(Path.GetTempPath(), "lon-nodes.txt");
            // Two interfaces, the first with three nodes: LME at subnet 1, nodes 5 and 6, and
            // CU951 at subnet 2, node 7. Node 6 carries drop=1 and the descriptor.
            File.WriteAllText(nodes, "interface LON1 1 126\n" +
                "node LME 1 5 04A1B2C30001 123 LMEMain 2024-03-01T10:15\n" +
                "node LME 1 6 04A1B2C30002 124 LMEMain 2024-03-02T11:00 drop=1 " + Descriptor + "\n" +
                "node CU951 2 7 04A1B2C30003 201 CUMain 2023-11-20T08:00\n" +
                "interface LON2 3 100\n");
            // Three 16-byte data records and an end record; each data line is 43 characters plus a
            // newline, so the file is 3 × 44 + 12 = 144 bytes.
            File.WriteAllText(Hex, ":10000000000102030405060708090A0B0C0D0E0F78\n:10001000101112131415161718191A1B1C1D1E1F68\n" +
                ":10002000202122232425262728292A2B2C2D2E2F58\n:00000001FF\n");
            Environment.SetEnvironmentVariable("BRAVORIO_LON_NODES", nodes);
            mListener.Start();
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The client end goes to the driver through its private socket field, and the accepted
            // end stays with the rig.
            socket.Connect((IPEndPoint)mListener.LocalEndpoint);
            mService = mListener.AcceptSocket();
            // A background thread, so it does not keep the test process alive after the tests end.
            new Thread(Receive) { IsBackground = true }.Start();
            // Both fields are private to the driver classes, so they are set through reflection.
            typeof(BaseDriver).GetField("mSocket", Hidden).SetValue(Driver, socket);
            typeof(LonDriver).GetField("mInitializing", Hidden).SetValue(Driver, 1);
            Send("", "RequestClientInfo", "");

            BRAVORIOLonInterface.INT_Initialize();
            Lon = new LonInterface(0);
            // The driver's private message handler is bound by name to the interface's event, and
            // the interface is added to the driver's private map under its device name.
            Lon.mLonMessageReceived += (LonInterface.LonMsgReceived)Delegate.CreateDelegate(typeof(LonInterface.LonMsgReceived), Driver, "curDevice_mLonMessageReceived");
            ((Dictionary<string, LonInterface>)typeof(LonDriver).GetField("mLonInterfaces", Hidden).GetValue(Driver)).Add(Lon.DeviceName, Lon);
            // The interface is flagged as initialising before the local message; the rig waits for
            // the driver to report StatusReady after that message and again after the search.
            Lon.Initializing = true;
            Lon.SendLocalInterfaceMessage(new byte[] { 106, 1 });
            Next(x => x.Parameter == "StatusReady");
            Send(DriverID, "SearchDevices", "");
            Next(x => x.Parameter == "StatusReady");
        }

        /// <summary>
        /// Drops what the driver sent before, so that Next sees only what follows this command.
        /// </summary>
        public void Send(string destination, string command, string parameter)
        {
            // The queue is emptied before ProcessData because the driver may reply before Invoke
            // returns, and clearing it afterwards could discard that reply.
            RemoteCommand old;
            while (mReceived.TryTake(out old))
            {
            }
            // ProcessData is not public, so it is called through reflection, and Invoke wraps any
            // exception it throws.
            typeof(LonDriver).GetMethod("ProcessData", Hidden).Invoke(Driver, new object[] { new RemoteCommand(destination, Environment.MachineName, command, parameter) });
        }

        public RemoteCommand Next(Func<RemoteCommand, bool> match)
        {
            RemoteCommand command;
            // Each take waits up to 30 seconds; commands that don't match are consumed and lost,
            // and the timeout starts again with each one, so a steady flow of other commands can
            // make the wait longer.
            while (mReceived.TryTake(out command, 30000))
            {
                if (match(command))
                    return command;
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// Hands a loader descriptor for the LME nodes to the driver, starts the loader and returns
        /// every status it reports up to its end; with abort, LoaderAbort follows the first progress.
        /// </summary>
        public List<LoaderStatus> Load(string file, int compression, int check, bool abort = false)
        {
            LoaderDescriptor descriptor = new LoaderDescriptor { ObjectType = (int)DownloadObjectType.NortaRenDownload, ResourceName = file, Compression = compression, CheckMethod = check };
            // Only device IDs that contain LME become targets, which on this rig are nodes 5 and
            // 6.
            descriptor.DownloadTargets.AddRange(Lon.DeviceListByDeviceID.Keys.Where(x => x.Contains("LME")));
            MemoryStream ms = new MemoryStream();
            new XmlSerializer(typeof(LoaderDescriptor)).Serialize(ms, descriptor);
            Send(DriverID + "\\LonLoader", "LoaderDescriptor", Convert.ToBase64String(ms.ToArray()));
            // The reply's source names the loader instance; the start, the abort and the status
            // filter all use that name.
            string loader = Next(x => x.Command == "LoaderDescriptorResponse").LogicalSource;
            Send(loader, "LoaderStart", "");
            List<LoaderStatus> statuses = new List<LoaderStatus>();
            do
            {
                string status = Next(x => x.Command == "LoaderStatus" && x.LogicalSource == loader).Parameter;
                statuses.Add((LoaderStatus)new XmlSerializer(typeof(LoaderStatus)).Deserialize(new MemoryStream(Convert.FromBase64String(status))));
                // The abort is sent only once, on the first Downloading status past zero progress,
                // so it arrives while blocks are still going out.
                if (abort && statuses.Last().Status == LoaderStatusType.Downloading && statuses.Last().Progress > 0)
                {
                    Send(loader, "LoaderAbort", "");
                    abort = false;
                }
            }
            while (!string.IsNullOrEmpty(statuses.Last().NeuronString) || statuses.Last().Status < LoaderStatusType.Finished);
            return statuses;
        }

        void Receive()
        {
            // rest carries the tail of a message cut across two Receive calls into the next split.
            byte[] buffer = new byte[8192], rest = new byte[0];
            int count;
            try
            {
                while ((count = mService.Receive(buffer)) > 0)
                {
                    foreach (byte[] datagram in RemoteCommand.CommandsFromStream(rest.Concat(buffer.Take(count)).ToArray(), out rest))
                        mReceived.Add(RemoteCommand.FromStream(datagram));
                }
            }
            catch (SocketException)
            {
            }
        }

        public void Dispose()
        {
            Lon.Dispose();
            mService.Close();
            mListener.Stop();
        }
    }

    public class LonDriverTests : IClassFixture<LonRig>
    {
        readonly LonRig mRig;

        public LonDriverTests(LonRig rig)
        {
            mRig = rig;
        }

        [Fact]
        public void InitialisationAndSearchFindTheInterfaceAndTheNodesOfTheNodeFile()
        {
            Assert.Equal(1, mRig.Lon.Subnet);
            Assert.Equal(126, mRig.Lon.Node);
            // Device names combine family, subnet and node, as given in the node file lines.
            Assert.Equal(new[] { "CU951 S2 N7", "LME S1 N5", "LME S1 N6" }, mRig.Lon.DeviceListBySubnetNode.Values.Select(x => x.Name).OrderBy(x => x));
            // Devices are keyed by subnet × 256 + node: subnet 2, node 7 gives 519, the CU951
            // whose Neuron ID in the node file is 04A1B2C30003.
            Assert.Equal(new byte[] { 4, 0xA1, 0xB2, 0xC3, 0, 3 }, mRig.Lon.DeviceListBySubnetNode[2 * 256 + 7].NeuronID);
        }

        /// <summary>
        /// Node 6 drops block 1 of every download, so it asks for it again when the download closes.
        /// </summary>
        [Theory]
        [InlineData(CompressionType.None, CheckMethodType.IBM24)]
        [InlineData(CompressionType.BZip, CheckMethodType.IBM32)]
        [InlineData(CompressionType.BZip, CheckMethodType.LON16)]
        public void NewLoaderDownloadFinishesOnTwoNodesAndRecoversALostBlock(CompressionType compression, CheckMethodType check)
        {
            // Sends the rig's 144-byte hex file to both LME nodes with the given compression and
            // check method.
            List<LoaderStatus> statuses = mRig.Load(mRig.Hex, (int)compression, (int)check);

            Assert.Equal(LoaderStatusType.Finished, statuses.Last().Status);
            Assert.Equal(new[] { 5, 6 }, statuses.Where(x => x.Status == LoaderStatusType.Finished && x.NeuronString == "LME").Select(x => x.Node).OrderBy(x => x));
            // Only node 6, which drops a block, asks for recovery.
            Assert.Equal(new[] { 6 }, statuses.Where(x => x.Status == LoaderStatusType.AcceptingRecovery).Select(x => x.Node));
        }

        [Fact]
        public void NewLoaderEndsFailedForAMissingFileOrOneOfAnotherType()
        {
            Assert.Equal(LoaderStatusType.Failed, mRig.Load(mRig.Hex + ".missing", 0, 0).Last().Status);
            string other = Path.ChangeExtension(mRig.Hex, ".s19");
            File.Copy(mRig.Hex, other, true);
            // The .s19 copy has the same content as the hex file, so this failure comes from its
            // extension alone.
            Assert.Equal(LoaderStatusType.Failed, mRig.Load(other, 0, 0).Last().Status);
        }

        /// <summary>
        /// 512 blocks take the loader over 7 s, so the abort comes while they go out. The driver drops
        /// the loader as it sends its final status, so it reports ready again and passes a node's
        /// answer on at once.
        /// </summary>
        [Fact]
        public void AbortedNewLoaderDownloadEndsAbortedAndLeavesTheDriverReady()
        {
            StringBuilder hex = new StringBuilder();
            // 0x4000 bytes in 16-byte records give 1024 lines; at 32 bytes a block these are the
            // 512 blocks the summary counts.
            for (int address = 0; address < 0x4000; address += 16)
            {
                // Each record is the length 16, the address high and low bytes, type 0, then 16
                // copies of the low byte of address >> 4.
                byte[] record = new byte[] { 16, (byte)(address >> 8), (byte)address, 0 }.Concat(Enumerable.Repeat((byte)(address >> 4), 16)).ToArray();
                // The checksum is the two's complement of the byte sum: for address 0x10 the bytes
                // add up to 16 + 0 + 16 + 0 + 16 × 1 = 48, and (byte)-48 is 0xD0.
                hex.AppendFormat(":{0}{1:X2}\n", BitConverter.ToString(record).Replace("-", ""), (byte)-record.Sum(x => x));
            }
            string file = Path.Combine(Path.GetTempPath(), "lon-large.hex");
            File.WriteAllText(file, hex + ":00000001FF\n");

            Assert.Equal(LoaderStatusType.Aborted, mRig.Load(file, 0, 0, true).Last().Status);
            // Polls DriverStatus until the driver answers StatusReady, for at most five seconds
            // after the abort ends.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                mRig.Send(LonRig.DriverID, "DriverStatus", "");
                return mRig.Next(x => x.Command == "DriverStatus").Parameter == "StatusReady";
            }, 5000));
            string device = mRig.Lon.DeviceListBySubnetNode[256 + 5].ID;
            DateTime sent = DateTime.UtcNow;
            // A version request to node 5, key 1 × 256 + 5; its answer must come back within a
            // second of sending.
            mRig.Send(device, "RCICommand", RCILibrary.GetInstance().CreateRCICommand(91, true, false).SerializeToCSString());
            mRig.Next(x => x.Command == "RCICommand" && x.LogicalSource == device);
            Assert.True(DateTime.UtcNow - sent < TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// The broadcast loader is aborted during its header pause; the ROM loader programs node 5
        /// through domain-0 commands, each of which waits for its completion.
        /// </summary>
        [Fact]
        public void BroadcastLoaderEndsAbortedAndRomLoaderFinishes()
        {
            // Both loaders target node 5 alone, key 256 + 5 for subnet 1, node 5.
            Dictionary<LonInterface, List<LonDevice>> targets = new Dictionary<LonInterface, List<LonDevice>> { { mRig.Lon, new List<LonDevice> { mRig.Lon.DeviceListBySubnetNode[256 + 5] } } };
            BaseLonLoader[] loaders = { new BroadcastLoader(targets, new LoaderDescriptor { ResourceName = mRig.Hex }, 1), new LonRomLoader(targets, new LoaderDescriptor { ResourceName = mRig.Hex, ViaNeuronID = true }, 2) };
            BlockingCollection<LoaderStatusType> ends = new BlockingCollection<LoaderStatusType>();
            foreach (BaseLonLoader loader in loaders)
            {
                // Only loader-level statuses count here: an empty NeuronString and a value of
                // Finished or later.
                loader.StatusChanged += (sender, status) => { if (string.IsNullOrEmpty(status.NeuronString) && status.Status >= LoaderStatusType.Finished) ends.Add(status.Status); };
                loader.startLoad();
            }
            // The abort follows the start at once, which is what makes it arrive during the
            // broadcast loader's header pause.
            loaders[0].abortLoad();

            // The ends are sorted because the two loaders may finish in either order; the token
            // stops the wait with an OperationCanceledException after 30 seconds.
            Assert.Equal(new[] { LoaderStatusType.Finished, LoaderStatusType.Aborted }, ends.GetConsumingEnumerable(new CancellationTokenSource(30000).Token).Take(2).OrderBy(x => x).ToArray());
        }

        /// <summary>
        /// The hex file is 144 bytes: four full blocks and one of 16 bytes. The stand-in reports every
        /// broadcast with its message, so the blocks are read off their completions.
        /// </summary>
        [Fact]
        public void BroadcastLoaderSendsTheWholeFileWithItsPartialLastBlock()
        {
            List<byte> sent = new List<byte>();
            ManualResetEventSlim footer = new ManualResetEventSlim();
            // Frames that match one fixed pattern at bytes 3 and 16 to 18 carry a block whose data
            // starts at byte 21; frames with the other pattern mark the footer that ends the wait.
            LonInterface.LonMsgReceived collect = (sender, frame) =>
            {
                byte[] d = BinaryConversions.HexStringToBytes(frame.Parameter);
                if (d.Length > 18 && d[3] == 0x10 && d[16] == '>' && d[17] == 0x07 && d[18] == 0xD3)
                    sent.AddRange(d.Skip(21));
                if (d.Length > 18 && d[3] == 0x10 && d[16] == '>' && d[17] == 0x07 && d[18] == 0xD4)
                    footer.Set();
            };
            mRig.Lon.mLonMessageReceived += collect;
            // No target devices; the broadcast goes out all the same, and its bytes are compared
            // with the raw file text, 144 bytes in 32-byte blocks.
            new BroadcastLoader(new Dictionary<LonInterface, List<LonDevice>> { { mRig.Lon, new List<LonDevice>() } }, new LoaderDescriptor { ResourceName = mRig.Hex }, 3).startLoad();
            Assert.True(footer.Wait(30000));
            mRig.Lon.mLonMessageReceived -= collect;

            Assert.Equal(File.ReadAllBytes(mRig.Hex), sent);
        }

        [Fact]
        public void LoadersEndFailedForAMissingFileAndTheRomLoaderForAWrongChecksum()
        {
            string bad = Path.Combine(Path.GetTempPath(), "lon-bad.hex");
            // The rig's first data record with its checksum byte one lower, 77 instead of 78.
            File.WriteAllText(bad, ":10000000000102030405060708090A0B0C0D0E0F77\n:00000001FF\n");
            Dictionary<LonInterface, List<LonDevice>> targets = new Dictionary<LonInterface, List<LonDevice>> { { mRig.Lon, new List<LonDevice> { mRig.Lon.DeviceListBySubnetNode[256 + 5] } } };
            // Three loaders with idents 4 to 6: a broadcast and a ROM loader with a missing file,
            // and a ROM loader with the bad checksum.
            BaseLonLoader[] loaders = { new BroadcastLoader(targets, new LoaderDescriptor { ResourceName = bad + ".missing" }, 4), new LonRomLoader(targets, new LoaderDescriptor { ResourceName = bad + ".missing" }, 5), new LonRomLoader(targets, new LoaderDescriptor { ResourceName = bad }, 6) };
            BlockingCollection<LoaderStatusType> ends = new BlockingCollection<LoaderStatusType>();
            foreach (BaseLonLoader loader in loaders)
            {
                loader.StatusChanged += (sender, status) => { if (string.IsNullOrEmpty(status.NeuronString) && status.Status >= LoaderStatusType.Finished) ends.Add(status.Status); };
                loader.startLoad();
            }

            // All three end Failed, so the order in which they finish does not matter.
            Assert.Equal(new[] { LoaderStatusType.Failed, LoaderStatusType.Failed, LoaderStatusType.Failed }, ends.GetConsumingEnumerable(new CancellationTokenSource(30000).Token).Take(3).ToArray());
        }

        /// <summary>
        /// Names that hold no subnet and node: the interface itself and one the driver gives its own
        /// domain-0 replies.
        /// </summary>
        [Fact]
        public void SingleNodeCommandsToNamesWithoutSubnetAndNodeAreDropped()
        {
            foreach (string name in new[] { "", "\\Domain0 BinaryCommand" })
                Assert.Null(Record.Exception(() => mRig.Send(LonRig.DriverID + "\\" + mRig.Lon.DeviceName + name, "RCICommand", "01")));
        }

        [Fact]
        public void InterfaceReceivesAfterAFrameThatCameBeforeItsHandler()
        {
            using (LonInterface lon = new LonInterface(1))
            {
                // This first reply arrives while the interface has no handler; the pause lets it
                // come in before one is added.
                lon.SendLocalInterfaceMessage(new byte[] { 0x6A, 1 });
                Thread.Sleep(200);
                ManualResetEventSlim received = new ManualResetEventSlim();
                lon.mLonMessageReceived += (sender, frame) => received.Set();
                lon.SendLocalInterfaceMessage(new byte[] { 0x6A, 1 });
                Assert.True(received.Wait(5000));
            }
        }

        /// <summary>
        /// An analyzer answers the ID query with subnet and node zero; from its 21st answer on the
        /// driver takes it as the device 0xffff. The frames go straight to the driver's handler.
        /// </summary>
        [Fact]
        public void AnalyzerKeepsAnsweringTheSearchAsOneDevice()
        {
            using (LonInterface analyzer = new LonInterface(1))
            {
                // Marks the interface as searching, as it is during a device search.
                typeof(LonInterface).GetProperty("Searching").SetValue(analyzer, true);
                string frame = "16 1D 00 00 0F 00 00 80 00 00 00 00 00 00 00 00 21 04 A1 B2 C3 00 09 41 4E 41 00 00 00 00 00";
                // 22 identical answers, one more than the 21 the summary gives before the driver
                // files the analyzer under key 0xffff.
                for (int i = 0; i < 22; i++)
                    typeof(LonDriver).GetMethod("curDevice_mLonMessageReceived", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mRig.Driver, new object[] { analyzer, new RemoteCommand("", "", "Binary", frame) });

                Assert.Equal("ANA S0 N0", analyzer.DeviceListBySubnetNode[0xffff].Name);
            }
        }

        [Fact]
        public void RciVersionRequestsAreAnsweredWithTheNodesData()
        {
            string device = mRig.Lon.DeviceListBySubnetNode[256 + 6].ID;
            RCIGetVersion request = (RCIGetVersion)RCILibrary.GetInstance().CreateRCICommand(91, true, false);
            List<RCIGetVersion> answers = new List<RCIGetVersion>();
            // Enum.GetValues returns the functions in value order, which the asserts below take to
            // be version, program name, then build date.
            foreach (RCIGetVersion.FunctionEnum function in Enum.GetValues(typeof(RCIGetVersion.FunctionEnum)))
            {
                request.Enquiry.Function = function;
                mRig.Send(device, "RCICommand", request.SerializeToCSString());
                answers.Add((RCIGetVersion)RCILibrary.GetInstance().CreateRCICommand(mRig.Next(x => x.Command == "RCICommand" && x.LogicalSource == device).Parameter));
            }
            var version = answers[0].EnquiryAndAcknowledge.Version.VersionReleaseSubrelease;
            // The version, release and subrelease bytes are ASCII characters, which give 124 for
            // node 6, as in the node file.
            Assert.Equal("124", Encoding.ASCII.GetString(new[] { version.Version, version.Release, version.Subrelease }));
            Assert.Equal("LMEMain", answers[1].EnquiryAndAcknowledge.Version.ProgramName.ProgramName);
            Assert.Equal("2024-03-02T11:00", answers[2].EnquiryAndAcknowledge.Version.BuildDate.BuildTimeStamp);

            // The request built from 256 is answered in descriptor pieces; the loop appends their
            // UTF-8 data until a piece says Complete.
            mRig.Send(device, "RCICommand", RCILibrary.GetInstance().CreateRCICommand(256, true, false).SerializeToCSString());
            string text = string.Empty;
            RCIGetVersionDescriptor piece;
            do
            {
                piece = (RCIGetVersionDescriptor)RCILibrary.GetInstance().CreateRCICommand(mRig.Next(x => x.Command == "RCICommand" && x.LogicalSource == device).Parameter);
                text += Encoding.UTF8.GetString(piece.EnquiryAndAcknowledge.Data.ToArray());
            }
            while (!piece.EnquiryAndAcknowledge.Complete);
            Assert.Equal(LonRig.Descriptor, text);
        }
    }
}
