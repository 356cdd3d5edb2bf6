/*
 * Runs the loader GUI's application logic against a live service, a LonDriver and LON nodes read
 * from a node file, with one LoaderFixture shared by all tests of LoaderGUITests. The fixture
 * brings up the service, points the driver and the application at its TCP port and waits until the
 * device tree in DeviceContainer, keyed by interface, then family, then device, holds build dates
 * and a version descriptor. The tests read that tree, run downloads through StartDownload, and
 * drive DeviceDescriptor, DownloadObjectPanel and RessourceXMLHandler directly on the sample
 * LoaderConfig.xml. The one test that empties a shared queue restores it, since the fixture
 * outlives each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Bravorio.Common.RessourceHandlerXML;
using Bravorio.Communication.Common;
using Bravorio.Communication.LoaderGUI;
using Bravorio.Communication.LonDriverModule;
using DevExpress.XtraEditors;
using RCICompiler.Contracts;
using RCICompiler.Contracts.RCIClasses;
using Xunit;
using ClientSettings = Bravorio.Communication.CommServiceClient.Properties.Settings;
using ServiceSettings = Bravorio.Communication.CommService.Properties.Settings;

namespace Bravorio.Tests
{
    /// <summary>
    /// The service, a LonDriver on the LON stand-in's sample node file and a LoaderApplication on the
    /// sample LoaderConfig.xml, as the programs join them; ready once every device has answered.
    /// </summary>
    public sealed class LoaderFixture : IDisposable
    {
        /// <summary>
        /// Resolves to the LoaderGUI project's ProgramData folder, four levels up from the test
        /// binaries, where the sample LoaderConfig.xml lies.
        /// </summary>
        public static readonly string ProgramData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../Bravorio.Communication.LoaderGUI/ProgramData"));
        public readonly ServiceFixture Service = new ServiceFixture();
        public readonly LonDriver Driver = new LonDriver();
        internal readonly LoaderApplication App;

        public LoaderFixture()
        {
            // The node file lies beside the test binaries; PROGRAMDATA is redirected to the sample
            // folder for the rest of the test process, not just this fixture.
            Environment.SetEnvironmentVariable("BRAVORIO_LON_NODES", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nodes.txt"));
            Environment.SetEnvironmentVariable("PROGRAMDATA", ProgramData);
            Driver.StartCommunication(new IPEndPoint(IPAddress.Loopback, ServiceSettings.Default.ServerTcpPort));
            Driver.SearchDevices();
            // The client settings get the service's port before the application is constructed, so
            // the application and the driver both use the service's one port.
            ClientSettings.Default["ServerTcpPort"] = ServiceSettings.Default.ServerTcpPort;
            App = new LoaderApplication();
            // Ready means three devices, each with a build date, and at least one LME device
            // holding a version descriptor.
            WaitFor(() => Devices().Length == 3 && Devices().All(d => d.BuildDate != null) && Family("LME").Values.Any(d => d.VersionDescriptor != null));
        }

        internal LoaderDeviceNode Family(string name)
        {
            return App.DeviceContainer["LON1"]["LON1\\" + name];
        }

        internal LoaderDeviceNode[] Devices()
        {
            // Flattens the three levels of the tree: interfaces, their families, then each
            // family's devices.
            return App.DeviceContainer.Values.SelectMany(i => i.Values).SelectMany(f => f.Values).ToArray();
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, then checks once more so that a
            // timeout fails through the assert.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            Driver.StopCommunication();
            Service.Dispose();
        }
    }

    public class LoaderGUITests : IClassFixture<LoaderFixture>
    {
        private readonly LoaderFixture mFixture;

        public LoaderGUITests(LoaderFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void DeviceTreeAndVersionsComeFromTheNodes()
        {
            LoaderDeviceNode lme = mFixture.Family("LME");
            Assert.Equal(new[] { 5, 6 }, lme.Values.Select(d => d.Node).OrderBy(n => n));
            LoaderDeviceNode node5 = lme.Values.Single(d => d.Node == 5);
            Assert.Equal(1, node5.Subnet);
            Assert.Equal("1.23", node5.Version);
            Assert.Equal("LMEMain", node5.ProgramName);
            Assert.Equal("2024-03-01T10:15", node5.BuildDate);
            // the sample's newest LME firmware is 1.24, its newest CU951 firmware 2.01 as on the node
            Assert.False(node5.IsUpToDate);
            Assert.Equal("1.23", lme.Version);
            Assert.True(mFixture.Family("CU951").Values.Single().IsUpToDate);
            Assert.Equal("1.23", lme.Values.Single(d => d.Node == 6).VersionDescriptor.Version);
        }

        [Fact]
        public void DescriptorAnsweredBeforeTheBuildDateLeavesTheDevicesAsTheyAre()
        {
            DeviceDescriptor family = mFixture.App.LoaderObjectList["LME"];
            List<AppDescriptor> queue = family.DownloadObjects[0].AppDescriptorQueue;
            AppDescriptor[] chosen = queue.ToArray();
            // as before the first build date reply of the family
            queue.Clear();
            // The fixture is shared by every test in the class, so the finally block puts the
            // queue back even when the assert fails.
            try
            {
                // With the queue empty, updating the version names must keep the version the
                // family already shows.
                mFixture.App.UpdateVersionNames("UpdateMain", family);
                Assert.Equal("1.23", mFixture.Family("LME").Version);
            }
            finally
            {
                queue.AddRange(chosen);
            }
        }

        [Fact]
        public void VersionDescriptorIsSetFromItsLastPieceOnly()
        {
            var node = new LoaderDeviceNode();
            // Builds one descriptor piece: a fixed header whose third byte is the complete flag,
            // then the UTF-8 text as space-separated hex, so "{" becomes "7B".
            Func<int, string, RCIGetVersionDescriptor> piece = (complete, text) => (RCIGetVersionDescriptor)RCILibrary.GetInstance().CreateRCICommand(
                "81 00 0" + complete + " " + BitConverter.ToString(Encoding.UTF8.GetBytes(text)).Replace("-", " "));

            // The first piece is not complete, so it is accepted without setting a descriptor; the
            // second finishes the JSON {"Version":"4.56","Name":"X"}.
            Assert.True(node.ProcessVersionDescriptorMessage(piece(0, "{\"Version\":\"4.5")));
            Assert.Null(node.VersionDescriptor);
            Assert.True(node.ProcessVersionDescriptorMessage(piece(1, "6\",\"Name\":\"X\"}")));
            Assert.Equal("4.56", node.VersionDescriptor.Version);

            // A complete piece whose text is not a descriptor returns false and leaves the earlier
            // descriptor in place.
            Assert.False(node.ProcessVersionDescriptorMessage(piece(1, "no descriptor")));
            Assert.Equal("4.56", node.VersionDescriptor.Version);
        }

        [Fact]
        public void DownloadMovesItsTargetsToSuccess()
        {
            LoaderDeviceNode lme = mFixture.Family("LME");
            DownloadObject firmware = mFixture.App.LoaderObjectList["LME"].DownloadObjects.Single();
            // Targets every LME device of the fixture; the end is awaited through the node
            // statuses and the running flag.
            mFixture.App.StartDownload(firmware, lme.Values.Select(d => d.DeviceID).ToList());

            LoaderFixture.WaitFor(() => lme.Values.All(d => d.NodeStatus == NodeStatusType.nsSuccessfull) && !firmware.DownloadRunning);
            Assert.Equal(LoaderStatusType.lsFinished, firmware.LoaderStatus);
            Assert.Equal(NodeStatusType.nsSuccessfull, lme.NodeStatus);
        }

        [Fact]
        public void DownloadThatCannotBeSentLeavesTheNextAccepted()
        {
            LoaderDeviceNode cu = mFixture.Family("CU951").Values.Single();
            // A version that requires the Name Other; the CU951 node fails it at once, since the
            // asserts below run without waiting.
            var unfit = new DownloadObject { CurrentVersion = new VersionDescriptor { FileName = "x.hex" } };
            unfit.CurrentVersion.RequiredProperties.Add("Name", "Other");
            mFixture.App.StartDownload(unfit, new[] { cu.DeviceID }.ToList());
            Assert.Equal(NodeStatusType.nsFailed, cu.NodeStatus);
            Assert.False(unfit.DownloadRunning);
            // Nothing is left pending, which the test takes to mean that the next download may
            // start.
            Assert.Null(mFixture.App.DownloadInitPending);

            // no version chosen
            mFixture.App.StartDownload(new DownloadObject(), new[] { cu.DeviceID }.ToList());
            Assert.Null(mFixture.App.DownloadInitPending);
        }

        [Fact]
        public void VariantWithNoCompatibleReleaseLoadsAndLeavesNoVersionChosen()
        {
            string config = Path.Combine(LoaderFixture.ProgramData, "BRAVORIO AG", "Loader", "LoaderConfig.xml");
            string betas = Path.GetTempFileName();
            // Turning every Release into Beta leaves the sample's first variant with no compatible
            // release but with two compatible versions.
            File.WriteAllText(betas, File.ReadAllText(config).Replace("\"Release\"", "\"Beta\""));
            var lme = new DeviceDescriptor();
            lme.DeserializeFromRessourceXML(new RessourceXMLHandler(betas).ReadFromXML()[0]);
            File.Delete(betas);
            AppDescriptor beta = lme.DownloadObjects[0].ApplicationDescriptors[0];
            Assert.Null(beta.NewestCompatibleVersion);
            Assert.Equal(2, beta.CompatibleVersionHistory.Count);

            var panel = new DownloadObjectPanel();
            // Loading a download object with no compatible release chooses no current version.
            panel.SetDownloadObject(lme.DownloadObjects[0]);
            Assert.Null(lme.DownloadObjects[0].CurrentVersion);

            // as the second sub-variant, after one with a release
            var release = new DeviceDescriptor();
            release.DeserializeFromRessourceXML(new RessourceXMLHandler(config).ReadFromXML()[0]);
            beta.ApplicationIdent = "Beta";
            // A Language-filtered variant holding the release sub-variant first and the beta one
            // second.
            var variant = new AppDescriptor { ApplicationIdent = "Main", AdditionalFilter = ApplicationFilterType.Language };
            variant.InnerAppDescriptors.AddRange(new[] { release.DownloadObjects[0].ApplicationDescriptors[0], beta });
            var firmware = new DownloadObject();
            firmware.ApplicationDescriptors.Add(variant);
            panel.SetDownloadObject(firmware);
            Assert.Equal("1.24", firmware.CurrentVersion.VersionID);
            ((ComboBoxEdit)panel.Controls.Find("mComboBoxAdditionalFilter", true)[0]).SelectedIndex = 1;
            Assert.Null(firmware.CurrentVersion);
        }

        [Fact]
        public void DescriptorsReadTheSampleConfigAndWriteItBackTheSame()
        {
            string config = Path.Combine(LoaderFixture.ProgramData, "BRAVORIO AG", "Loader", "LoaderConfig.xml");
            string copy = Path.GetTempFileName();
            // Each element is deserialized into a DeviceDescriptor and serialized straight back,
            // so the rewritten file must match the sample text exactly.
            var written = new RessourceXMLHandler(config).ReadFromXML().Select(element =>
            {
                var descriptor = new DeviceDescriptor();
                descriptor.DeserializeFromRessourceXML(element);
                return descriptor.SerializeToRessourceXML();
            }).ToList();
            new RessourceXMLHandler(copy).WriteToXML(written);

            // file names are written as read, with %PROGRAMDATA% not expanded
            Assert.Equal(File.ReadAllText(config), File.ReadAllText(copy));
            File.Delete(copy);
        }
    }
}
