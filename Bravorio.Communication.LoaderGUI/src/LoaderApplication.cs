using Bravorio.Common;
using Bravorio.Common.RessourceHandlerXML;
using Bravorio.Common.Version;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommServiceClient;
using Bravorio.Communication.CommServiceClient.Contracts;
using RCICompiler.Contracts;
using RCICompiler.Contracts.RCIClasses;
using RCICompiler.Contracts.Structure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using ObjectType = Bravorio.Communication.Common.DownloadObjectType;
using ResourceType = Bravorio.Communication.Common.DownloadResourceType;

namespace Bravorio.Communication.LoaderGUI
{
    /// <summary>
    /// Its handlers are called from the connection's events. No locking is used, so the shared maps
    /// and download slots are only consistent if those events are not raised concurrently.
    /// </summary>
    internal class LoaderApplication
    {
        /// <summary>
        /// Der CommServiceClient.
        /// </summary>
        ICommServiceClientSocket mCommServiceConnection;


        /// <summary>
        /// Top-level interface nodes, keyed by the third backslash token of the device ID. Only new
        /// keys are added, so an interface reported twice is created once.
        /// </summary>
        private Dictionary<string, LoaderDeviceNode> InterfaceList = new Dictionary<string,LoaderDeviceNode>();
        /// <summary>
        /// Family nodes, keyed by "interface\family". The interface part keeps one family on two
        /// interfaces as two separate nodes.
        /// </summary>
        private Dictionary<string, LoaderDeviceNode> DeviceFamilyList = new Dictionary<string, LoaderDeviceNode>();
        /// <summary>
        /// Interface and device nodes, keyed by the full device ID. It filters duplicates in
        /// DeviceListReceived, lets RCI replies find their node, and supplies the subnet and node
        /// for sorting download targets.
        /// </summary>
        private Dictionary<string, LoaderDeviceNode> DeviceEntriesList = new Dictionary<string, LoaderDeviceNode>();
        /// <summary>
        /// Root of the tree. Its children are the interface nodes keyed by interface name, and
        /// every DeviceListChanged event passes this node.
        /// </summary>
        public LoaderDeviceNode DeviceContainer = new LoaderDeviceNode();

        /// <summary>
        /// The only download whose LoaderDescriptor has been sent but whose
        /// LoaderDescriptorResponse has not yet arrived. While it is set, StartDownload ignores new
        /// requests. The response handler moves it into PendingDownloads and clears it.
        /// </summary>
        public DownloadDescriptor DownloadInitPending;
        /// <summary>
        /// The download that has received LoaderStart, or null. It is assigned only when the
        /// previous one has finished or none was running, so this class starts one download at a
        /// time.
        /// </summary>
        public DownloadDescriptor CurrentDownload;
        /// <summary>
        /// Descriptor of the family selected in the UI, set by SelectedDevicesChanged. It is null
        /// when the selected name has no entry in the configuration.
        /// </summary>
        public DeviceDescriptor CurrentDescriptor;

        /// <summary>
        /// DeviceDescriptors read from the configuration file, keyed by DeviceName. They are looked
        /// up with a node's DeviceName, which for device nodes is the family part of the ID.
        /// </summary>
        public Dictionary<string, DeviceDescriptor> LoaderObjectList = new Dictionary<string, DeviceDescriptor>();
        /// <summary>
        /// Downloads that have had a descriptor response, keyed by the response's LogicalSource.
        /// Later LoaderStart, LoaderStatus and LoaderAbort messages use that key as the address.
        /// </summary>
        public Dictionary<string, DownloadDescriptor> PendingDownloads = new Dictionary<string, DownloadDescriptor>();

        /// <summary>
        /// Set from DriverStatus replies, and back to ready when the last pending download ends.
        /// </summary>
        public DriverStatusType DriverStatus { get; set; }

        private const string cClientName = "LoaderApplication";
        /// <summary>
        /// Command number passed to CreateRCICommand; the result is cast to RCIGetVersion.
        /// </summary>
        private const int cRciVersionStandard = 91;
        /// <summary>
        /// Command number passed to CreateRCICommand; the result is cast to
        /// RCIGetVersionDescriptor.
        /// </summary>
        private const int cRciVersionDescriptor = 256;

        #region LoaderApplication()
        /// <summary>
        /// Handlers are attached and descriptors loaded before the connection is opened. That way,
        /// connection changes and version replies find their handlers and a filled
        /// LoaderObjectList.
        /// </summary>
        public LoaderApplication()
        {
            mCommServiceConnection = new CommServiceSocket(cClientName);
            mCommServiceConnection.OnReceive += OnMessageReceive;
            mCommServiceConnection.ConnectionChanged += OnConnectionChanged;

            mCommServiceConnection.DeviceListRequestReceived += DeviceListRequestReceived;
            mCommServiceConnection.DeviceListReceived += DeviceListReceived;

            CreateDefaultDescriptors();
            // Die Verbindung zum Kommunikations-Dienst aufbauen
            mCommServiceConnection.ConnectToCommService();
            DriverStatus = DriverStatusType.dsInitializing;
        } 
        #endregion

        #region DeviceListReceived()
        /// <summary>
        /// Device IDs are split on backslashes: three tokens mean an interface, four mean a device
        /// under an interface. Rows are skipped if they lack "LonDriver", contain "LonLoader" or
        /// "StdLonInterface", or are already in DeviceEntriesList, so repeated lists add only new
        /// devices.
        /// </summary>
        void DeviceListReceived(object sender, ValueChangedEventArgs<Bravorio.Communication.Common.DeviceInfo.DeviceInfoDataTable> e)
        {
            // Reset on each call. It is then set only when a new interface is added, so it
            // reflects the last interface added during this call.
            bool usingStdLon = false;
            bool isController = false;
            foreach (Bravorio.Communication.Common.DeviceInfo.DeviceInfoRow entry in e.Value)
            {
                String deviceId = entry.DeviceID;
                if (deviceId.Contains("LonDriver") && !deviceId.Contains("LonLoader") && !DeviceEntriesList.ContainsKey(deviceId) && !deviceId.Contains("StdLonInterface"))
                {
                    String[] tokens = deviceId.Split('\\');
                    if (tokens.Length == 3)
                    {
                        if (!InterfaceList.ContainsKey(tokens[2]))
                        {
                            byte subnetOffset = 0, nodeOffset = 0;

                            // The Info text is split on spaces: token 1 is parsed as subnet and
                            // token 3 as node. For "x 254 y 1" this gives subnet 254 and node 1. A
                            // token that fails to parse leaves 0, and Info needs at least four
                            // tokens.
                            String[] lonBoardDescription = entry.Info.Split(' ');
                            byte.TryParse(lonBoardDescription[1], out subnetOffset);
                            byte.TryParse(lonBoardDescription[3], out nodeOffset);

                            LoaderDeviceNode newInterface = new LoaderDeviceNode() { DeviceID = deviceId, DeviceName = tokens[2], Subnet = subnetOffset, Node = nodeOffset };
                            InterfaceList.Add(tokens[2], newInterface);
                            DeviceContainer.Add(tokens[2], newInterface);
                            DeviceEntriesList.Add(deviceId, newInterface);

                            // Only subnet 254 with node 1 sets the flag. Any other new interface
                            // clears it again.
                            if (subnetOffset == 254 && nodeOffset == 1)
                                usingStdLon = true;
                            else
                                usingStdLon = false;
                        }
                    }
                    else if (tokens.Length == 4)
                    {
                        // Parses the last path token, the family name followed by 'S' subnet and
                        // 'N' node. The family name ends one character before the 'S', and the
                        // subnet digits end one character before the 'N'. For "ABC_S12_N7" this
                        // gives family "ABC", subnet 12 and node 7. A token without 'S' makes
                        // subnetIndex -1 and Substring throws.
                        int nodeIndex = tokens[3].LastIndexOf('N');
                        int subnetIndex = tokens[3].LastIndexOf('S');
                        String familyId = tokens[3].Substring(0, subnetIndex - 1);
                        byte nodeID = 0, subnetID = 0;
                        byte.TryParse(tokens[3].Substring(nodeIndex + 1), out nodeID);
                        // For "ABC_S12_N7", S is at index 4 and N at index 8. The substring starts
                        // at 5 with length 8 - 4 - 2 = 2, which gives "12". The node part is
                        // everything after index 8, which gives "7".
                        byte.TryParse(tokens[3].Substring(subnetIndex + 1, nodeIndex - subnetIndex - 2), out subnetID);

                        String deviceFamilyString = tokens[2] + "\\" + familyId;
                        // The interface node must already be in DeviceContainer, either from an
                        // earlier row of this list or from an earlier list.
                        LoaderDeviceNode interfaceNode = DeviceContainer[tokens[2]];
                        LoaderDeviceNode deviceFamily;
                        if (!DeviceFamilyList.ContainsKey(deviceFamilyString))
                        {
                            LoaderDeviceNode newDeviceFamilyEntry = new LoaderDeviceNode() { DeviceID = deviceFamilyString, DeviceName = familyId, Parent = interfaceNode };
                            DeviceFamilyList.Add(deviceFamilyString, newDeviceFamilyEntry);
                            interfaceNode.Add(deviceFamilyString, newDeviceFamilyEntry);
                        }

                        // The controller check runs only when usingStdLon is false, that is, when
                        // the last interface added in this call was not the 254/1 one, or when
                        // none was added.
                        if (!usingStdLon)
                        {
                            if (deviceFamilyString.Contains("ME931") || deviceFamilyString.Contains("CU951"))
                                isController = true;
                        }

                        deviceFamily = interfaceNode[deviceFamilyString];
                        LoaderDeviceNode newDeviceEntry = new LoaderDeviceNode() { DeviceID = deviceId, DeviceName = familyId, Subnet = subnetID, Node = nodeID, Parent = deviceFamily };
                        deviceFamily.Add(deviceId, newDeviceEntry);
                        // Add cannot meet a duplicate here, because the filter above skips IDs
                        // already in DeviceEntriesList.
                        DeviceEntriesList.Add(deviceId, newDeviceEntry);
                        // Sends the four queries. Their replies come back later as RCICommand
                        // messages and fill in this node in OnMessageReceive.
                        requestVersion(deviceId);
                    }
                }
            }
            // Fired once for the whole list, not once per row.
            FireDeviceListChangedEvent();

            if (isController)
                FireWarningEvent("Attention: your LON Interface is not configured as Control Room, you will not be able to update control units (ME931/CU951)!");
        }
        #endregion
                
        #region OnConnectionChanged()
        /// <summary>
        /// Runs on every connection state change, but only the connected state sets up routing and
        /// asks the driver for its status.
        /// </summary>
        void OnConnectionChanged(object sender, ValueChangedEventArgs<ConnectionState> e)
        {
            if (e.Value == ConnectionState.csConnected)
            {
                String routingEntry = String.Format(CultureInfo.InvariantCulture, "{0}\\{1}", mCommServiceConnection.CommServiceName, "LonDriver");
                RoutingTable.RoutingTableDataTable tbl = new RoutingTable.RoutingTableDataTable();
                // The first row routes the driver address, with an empty second field. The second
                // row maps the driver's loader address to the name "LoaderInterface", which
                // StartDownload uses as the target of LoaderDescriptor.
                tbl.AddRoutingTableRow(routingEntry, String.Empty);
                tbl.AddRoutingTableRow(String.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", mCommServiceConnection.CommServiceName, "LonDriver", "LonLoader"), "LoaderInterface");
                mCommServiceConnection.SetRoutingTable(tbl);

                // The reply arrives as a "DriverStatus" command. A StatusReady reply then triggers
                // RefreshDevicesList.
                RemoteCommand cmd = new RemoteCommand(routingEntry, mCommServiceConnection.ClientID, "DriverStatus", String.Empty, "SingleNode", "");
                mCommServiceConnection.Send(cmd);
            }

            FireCSStatusChangedEvent(e.Value);
        }
        #endregion

        #region DeviceListRequestReceived()
        /// <summary>
        /// Answers another client's device list request with one row describing this client, sent
        /// back to the requester named in e.Value.
        /// </summary>
        void DeviceListRequestReceived(object sender, ValueChangedEventArgs<String> e)
        {
            Bravorio.Communication.Common.DeviceInfo.DeviceInfoDataTable deviceList = new Bravorio.Communication.Common.DeviceInfo.DeviceInfoDataTable();
            deviceList.AddDeviceInfoRow(mCommServiceConnection.ClientID, "Loader 2.0, for BravorioDevices");
            mCommServiceConnection.SendConnectedDevices(deviceList, e.Value);
        } 
        #endregion

        /// <summary>
        /// Sleeps ten seconds on the calling thread and returns. It is queued on the thread pool
        /// when the last pending download ends.
        /// </summary>
        public void RefreshTimeOut(object param)
        {
            Thread.Sleep(10000);
        }

        #region OnMessageReceive()
        /// <summary>
        /// Dispatches on the Command string. The RCICommand test is a separate if, but command
        /// names differ, so at most one branch runs for a message.
        /// </summary>
        void OnMessageReceive(object sender, MessageReceivedEventArgs e)
        {

            RemoteCommand receivedCommand = e.RemoteCommand;
            if (receivedCommand.Command == "LoaderDescriptorResponse")
            {
                // Expects DownloadInitPending to have been set by StartDownload. A second response
                // from the same LogicalSource while the first is still pending would make Add
                // throw.
                PendingDownloads.Add(receivedCommand.LogicalSource, DownloadInitPending);
                DownloadInitPending.Descriptor.DownloadRunning = true;
                // If nothing is running, this download starts at once. It is marked downloading,
                // its targets (except for LocalNortaRenDownload) and its family node are set to
                // downloading, and LoaderStart goes to the responding address. Otherwise it waits
                // until a LoaderStatus message ends the current one.
                if (CurrentDownload == null)
                {
                    CurrentDownload = DownloadInitPending;
                    CurrentDownload.Status = DownloadDescriptorStatusType.ddsDownloading;
                    if (CurrentDownload.Descriptor.ObjectType != ObjectType.LocalNortaRenDownload)
                        CurrentDownload.DownloadTargets.ForEach(x => { x.NodeStatus = NodeStatusType.nsDownloading; });
                    // Only the first target's parent is updated, so all targets are expected to
                    // share one family.
                    CurrentDownload.DownloadTargets[0].Parent.NodeStatus = NodeStatusType.nsDownloading;
                    FireDeviceListChangedEvent();
                    RemoteCommand cmd = new RemoteCommand(receivedCommand.LogicalSource, mCommServiceConnection.ClientID, "LoaderStart", String.Empty, "SingleNode", "");
                    mCommServiceConnection.Send(cmd);
                }
                else
                {
                    DownloadInitPending.Status = DownloadDescriptorStatusType.ddsWaitingForOtherDownloads;
                }
                // Cleared here so that StartDownload accepts the next request.
                DownloadInitPending = null;
            }
            else if (receivedCommand.Command == "DriverStatus")
            {
                switch (receivedCommand.Parameter)
                {
                    case "StatusInitializing":
                        DriverStatus = DriverStatusType.dsInitializing;
                        break;
                    case "StatusSearching":
                        DriverStatus = DriverStatusType.dsSearching;
                        break;
                    case "StatusReady":
                        DriverStatus = DriverStatusType.dsReady;
                        // A ready driver causes the whole tree to be cleared and requested again.
                        RefreshDevicesList();
                        break;
                    case "StatusDownloading":
                        DriverStatus = DriverStatusType.dsDownloading;
                        break;
                    default:
                        DriverStatus = DriverStatusType.dsUnknown;
                        break;
                }
                // Raised with connected so that listeners read the new DriverStatus, even though
                // the connection itself has not changed.
                FireCSStatusChangedEvent(ConnectionState.csConnected);
            }
            else if (receivedCommand.Command == "LoaderStatus")
            {
                LoaderStatus status;
                // The parameter is a Base64 string of an XML-serialized LoaderStatus.
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(receivedCommand.Parameter)))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(LoaderStatus));
                    status = (LoaderStatus)ser.Deserialize(stream);

                    // A status from an address not in PendingDownloads makes this indexer throw.
                    DownloadDescriptor desc = PendingDownloads[receivedCommand.LogicalSource];

                    // An empty NeuronString means the status covers the whole download. Otherwise
                    // it addresses one target by subnet and node, handled in the else branch.
                    if (String.IsNullOrEmpty(status.NeuronString))
                    {
                        desc.Descriptor.LoaderStatus = status.Status;
                        // Aborted, finished and failed end the download. Every other status keeps
                        // it running.
                        desc.Descriptor.DownloadRunning = !(status.Status == LoaderStatusType.lsAborted || status.Status == LoaderStatusType.lsFinished || status.Status == LoaderStatusType.lsFailed);
                        desc.Descriptor.Progress = status.Progress;
                        switch (status.Status)
                        {
                            case LoaderStatusType.lsWaiting:
                            case LoaderStatusType.lsInitializing:
                                // For NortaRenDownload, every target follows the phase. For the
                                // other types, only the family node of the first target does.
                                if (desc.Descriptor.ObjectType == ObjectType.NortaRenDownload)
                                    desc.DownloadTargets.ForEach(x => { x.NodeStatus = NodeStatusType.nsSetUpDownload; });
                                desc.DownloadTargets[0].Parent.NodeStatus = NodeStatusType.nsSetUpDownload;
                                FireDeviceListChangedEvent();
                                break;
                            case LoaderStatusType.lsDownloading:
                                // Node states change only at progress 0, so the tree is redrawn
                                // once at the start and not on each progress step.
                                if (status.Progress == 0)
                                {
                                    if (desc.Descriptor.ObjectType != ObjectType.LocalNortaRenDownload)
                                        desc.DownloadTargets.ForEach(x => { x.NodeStatus = NodeStatusType.nsDownloading; });
                                    desc.DownloadTargets[0].Parent.NodeStatus = NodeStatusType.nsDownloading;
                                    FireDeviceListChangedEvent();
                                }
                                break;
                            case LoaderStatusType.lsProgrammingFlash:
                                if (desc.Descriptor.ObjectType == ObjectType.NortaRenDownload)
                                    desc.DownloadTargets.ForEach(x => { x.NodeStatus = NodeStatusType.nsProgrammingFlash; });
                                desc.DownloadTargets[0].Parent.NodeStatus = NodeStatusType.nsProgrammingFlash;
                                FireDeviceListChangedEvent();
                                break;
                            case LoaderStatusType.lsFinished:
                                if (desc.Descriptor.ObjectType == ObjectType.NortaRenDownload)
                                    desc.DownloadTargets.ForEach(x => { x.NodeStatus = NodeStatusType.nsSuccessfull; });
                                desc.DownloadTargets[0].Parent.NodeStatus = NodeStatusType.nsSuccessfull;
                                FireDeviceListChangedEvent();
                                break;
                            default:
                                break;
                        }

                        if (!desc.Descriptor.DownloadRunning)
                        {
                            desc.Status = DownloadDescriptorStatusType.ddsFinished;
                            // Only an abort resets targets and family to idle. Finished and failed
                            // keep the states already set.
                            if (status.Status == LoaderStatusType.lsAborted)
                            {
                                desc.DownloadTargets.ForEach(x => { x.NodeStatus = NodeStatusType.nsIdle; });
                                desc.DownloadTargets[0].Parent.NodeStatus = NodeStatusType.nsIdle;
                            }
                            PendingDownloads.Remove(receivedCommand.LogicalSource);

                            if (PendingDownloads.Count > 0)
                            {
                                // Takes the first key the dictionary enumerates. LoaderStart is
                                // sent only if that download is not already marked downloading, so
                                // no download is started twice.
                                String newLogicalAddress = (new List<string>(PendingDownloads.Keys))[0];
                                CurrentDownload = PendingDownloads[newLogicalAddress];

                                if (CurrentDownload.Status != DownloadDescriptorStatusType.ddsDownloading)
                                {
                                    CurrentDownload.Status = DownloadDescriptorStatusType.ddsDownloading;
                                    if (CurrentDownload.Descriptor.ObjectType != ObjectType.LocalNortaRenDownload)
                                        CurrentDownload.DownloadTargets.ForEach(x => { x.NodeStatus = NodeStatusType.nsDownloading; });
                                    CurrentDownload.DownloadTargets[0].Parent.NodeStatus = NodeStatusType.nsDownloading;
                                    RemoteCommand nextDownloadCommand = new RemoteCommand(newLogicalAddress, mCommServiceConnection.ClientID, "LoaderStart", String.Empty, "SingleNode", "");
                                    mCommServiceConnection.Send(nextDownloadCommand);
                                }
                            }
                            else
                            {
                                // Nothing is left, so the driver is shown as ready again.
                                CurrentDownload = null;
                                DriverStatus = DriverStatusType.dsReady;
                                FireCSStatusChangedEvent(ConnectionState.csConnected);
                                ThreadPool.QueueUserWorkItem(RefreshTimeOut);
                            }
                            FireDeviceListChangedEvent();
                        }
                    }
                    else
                    {
                        // For LocalNortaRenDownload, the per-node messages also carry the overall
                        // status and progress.
                        if (desc.Descriptor.ObjectType == ObjectType.LocalNortaRenDownload)
                        {
                            desc.Descriptor.LoaderStatus = status.Status;
                            desc.Descriptor.Progress = status.Progress;
                        }
                        if (status.Status == LoaderStatusType.lsInitializing)
                        {
                            // First throws if no target has the reported subnet and node. The same
                            // holds for each branch below.
                            desc.DownloadTargets.First(x => x.Subnet == status.Subnet && x.Node == status.Node).NodeStatus = NodeStatusType.nsSetUpDownload;
                            FireDeviceListChangedEvent();
                        }
                        else if (status.Status == LoaderStatusType.lsWaitingForDownload)
                        {
                            desc.DownloadTargets.First(x => x.Subnet == status.Subnet && x.Node == status.Node).NodeStatus = NodeStatusType.nsWaitingForDownload;
                            FireDeviceListChangedEvent();
                        }
                        else if (status.Status == LoaderStatusType.lsDownloading)
                        {
                            desc.DownloadTargets.First(x => x.Subnet == status.Subnet && x.Node == status.Node).NodeStatus = NodeStatusType.nsDownloading;
                            FireDeviceListChangedEvent();
                        }
                        else if (status.Status == LoaderStatusType.lsPullingBlocks)
                        {
                            // The loader's block-pulling phase is shown as nsRepeatingBlocks.
                            desc.DownloadTargets.First(x => x.Subnet == status.Subnet && x.Node == status.Node).NodeStatus = NodeStatusType.nsRepeatingBlocks;
                            FireDeviceListChangedEvent();
                        }
                        else if (status.Status == LoaderStatusType.lsProgrammingFlash)
                        {
                            desc.DownloadTargets.First(x => x.Subnet == status.Subnet && x.Node == status.Node).NodeStatus = NodeStatusType.nsProgrammingFlash;
                            FireDeviceListChangedEvent();
                        }
                        else if (status.Status == LoaderStatusType.lsFinished)
                        {
                            desc.DownloadTargets.First(x => x.Subnet == status.Subnet && x.Node == status.Node).NodeStatus = NodeStatusType.nsSuccessfull;
                            FireDeviceListChangedEvent();
                        }
                        else if (status.Status == LoaderStatusType.lsFailed)
                        {
                            desc.DownloadTargets.First(x => x.Subnet == status.Subnet && x.Node == status.Node).NodeStatus = NodeStatusType.nsFailed;
                            FireDeviceListChangedEvent();
                        }
                    }
                    // Raised for every LoaderStatus message, whole-download or per-node.
                    FireLoaderProgressChangedEvent(desc.Descriptor);
                }
            }

            if (receivedCommand.Command == "RCICommand")
            {
                // Replies from devices missing from DeviceEntriesList are parsed but ignored, for
                // example after RefreshDevicesList has cleared the maps.
                RCICommandBase cmdObj = RCILibrary.GetInstance().CreateRCICommand(receivedCommand.Parameter);

                if (DeviceEntriesList.ContainsKey(receivedCommand.LogicalSource))
                {
                    LoaderDeviceNode node = DeviceEntriesList[receivedCommand.LogicalSource];

                    if (cmdObj is RCIGetVersion)
                    {
                        RCIGetVersion versionReply = (RCIGetVersion)cmdObj;
                        RCIGetVersion.FunctionEnum func = versionReply.EnquiryAndAcknowledge.Function;
                        switch (func)
                        {
                            case RCIGetVersion.FunctionEnum.VersionEnquiry:
                                // Each of the three bytes is one ASCII character. Bytes '1', '2'
                                // and '3' give "1.23".
                                node.Version = string.Format(
                                    "{0}.{1}{2}",
                                    new String(Encoding.ASCII.GetChars(new byte[] { versionReply.EnquiryAndAcknowledge.Version.VersionReleaseSubrelease.Version })),
                                    new String(Encoding.ASCII.GetChars(new byte[] { versionReply.EnquiryAndAcknowledge.Version.VersionReleaseSubrelease.Release })),
                                    new String(Encoding.ASCII.GetChars(new byte[] { versionReply.EnquiryAndAcknowledge.Version.VersionReleaseSubrelease.Subrelease })));
                                // node.DeviceName holds the family id, which is the key into the
                                // configured descriptors.
                                if (LoaderObjectList.ContainsKey(node.DeviceName))
                                {

                                    DeviceDescriptor desc = LoaderObjectList[node.DeviceName];
                                    foreach (DownloadObject dlo in desc.DownloadObjects)
                                    {
                                        // Here only objects with an empty queue and a None or
                                        // VersionIsM filter are resolved, since those choices need
                                        // at most the version. The build date reply resolves all
                                        // objects.
                                        if (dlo.AppDescriptorQueue.Count == 0)
                                        {
                                            if (dlo.ApplicationFilter == ApplicationFilterType.None || dlo.ApplicationFilter == ApplicationFilterType.VersionIsM)
                                            {
                                                AppDescriptor appDesc = selectDefaultAppByFilter(dlo.ApplicationFilter, node, dlo.ApplicationDescriptors);
                                                dlo.AppDescriptorQueue.Add(appDesc);
                                                // The version to offer is the newest compatible
                                                // version of the last app descriptor in the queue.
                                                dlo.CurrentVersion = dlo.AppDescriptorQueue[dlo.AppDescriptorQueue.Count - 1].NewestCompatibleVersion;
                                                if (desc.DownloadObjects[0].CurrentVersion != null)
                                                {
                                                    // Marking the first object as initialized makes the
                                                    // build date branch skip its re-selection for this
                                                    // family.
                                                    node.IsUpToDate = desc.DownloadObjects[0].CurrentVersion.VersionID.Equals(node.Version);
                                                    desc.DownloadObjects[0].IsInitialized = true;
                                                }

                                            }
                                        }
                                    }
                                    if (desc.DownloadObjects[0].CurrentVersion != null)
                                        node.IsUpToDate = desc.DownloadObjects[0].CurrentVersion.VersionID.Equals(node.Version);
                                }

                                // The family node takes over version and up-to-date state only
                                // when every device in it reports the same non-empty version. Its
                                // parent, the interface, is then up to date only if all its
                                // families are.
                                if (node.Parent.Values.All(x => !String.IsNullOrEmpty(x.Version) && x.Version.Equals(node.Version)))
                                {
                                    node.Parent.Version = node.Version;
                                    node.Parent.IsUpToDate = node.IsUpToDate;
                                    node.Parent.Parent.IsUpToDate = node.Parent.Parent.Values.All(x => x.IsUpToDate);
                                }
                                break;
                            case RCIGetVersion.FunctionEnum.ProgramNameEnquiry:
                                node.ProgramName = versionReply.EnquiryAndAcknowledge.Version.ProgramName.ProgramName;

                                // Same rule for program name: the family name is set only when no
                                // device is empty or different.
                                if (!node.Parent.Values.Any(x => String.IsNullOrEmpty(x.ProgramName) || !x.ProgramName.Equals(node.ProgramName)))
                                    node.Parent.ProgramName = node.ProgramName;
                                break;
                            case RCIGetVersion.FunctionEnum.BuildDateEnquiry:
                                node.BuildDate = versionReply.EnquiryAndAcknowledge.Version.BuildDate.BuildTimeStamp;
                                if (LoaderObjectList.ContainsKey(node.DeviceName))
                                {
                                    DeviceDescriptor desc = LoaderObjectList[node.DeviceName];
                                    foreach (DownloadObject dlo in desc.DownloadObjects)
                                    {
                                        // The test is on the first download object for every loop
                                        // pass, so either all objects are re-selected or none.
                                        if (!desc.DownloadObjects[0].IsInitialized)
                                        {
                                            // Cleared first, so repeated build date replies do not
                                            // grow the queue.
                                            dlo.AppDescriptorQueue.Clear();
                                            AppDescriptor appDesc = selectDefaultAppByFilter(dlo.ApplicationFilter, node, dlo.ApplicationDescriptors);
                                            dlo.AppDescriptorQueue.Add(appDesc);
                                            // A second level is queued from the chosen
                                            // descriptor's inner list when it names an additional
                                            // filter. The last entry then decides CurrentVersion.
                                            if (appDesc.AdditionalFilter != ApplicationFilterType.None)
                                                dlo.AppDescriptorQueue.Add(selectDefaultAppByFilter(appDesc.AdditionalFilter, node, appDesc.InnerAppDescriptors));
                                            dlo.CurrentVersion = dlo.AppDescriptorQueue[dlo.AppDescriptorQueue.Count - 1].NewestCompatibleVersion;
                                        }
                                    }
                                    // A family with no newest compatible version has no CurrentVersion.
                                    if (desc.DownloadObjects[0].CurrentVersion != null)
                                        node.IsUpToDate = desc.DownloadObjects[0].CurrentVersion.VersionID.Equals(node.Version);
                                }


                                // Same all-devices-agree rule as for the version, applied to the
                                // build date.
                                if (node.Parent.Values.All(x => !String.IsNullOrEmpty(x.BuildDate) && x.BuildDate.Equals(node.BuildDate)))
                                {
                                    node.Parent.BuildDate = node.BuildDate;
                                    node.Parent.IsUpToDate = node.IsUpToDate;
                                    node.Parent.Parent.IsUpToDate = node.Parent.Parent.Values.All(x => x.IsUpToDate);
                                }
                                break;
                            default:
                                break;
                        }
                        FireDeviceListChangedEvent();
                    }
                    else if (cmdObj is RCIGetVersionDescriptor)
                    {
                        RCIGetVersionDescriptor descriptorReply = (RCIGetVersionDescriptor)cmdObj;
                        // Replies of three bytes or fewer are ignored.
                        if (descriptorReply.BinaryLength > 3)
                        {
                            // When the node reports the message as not complete, the else branch
                            // asks the same device again. The exchange repeats until it returns
                            // true or a short reply arrives.
                            if (node.ProcessVersionDescriptorMessage(descriptorReply))
                            {
                                if (node.VersionDescriptor != null)
                                {
                                    if (node.Parent.VersionDescriptor == null)
                                        node.Parent.VersionDescriptor = new VersionComponent();

                                    VersionComponent fam = node.Parent.VersionDescriptor;
                                    // The family descriptor holds one sub-component per device,
                                    // named by device ID. A repeated reply replaces the component
                                    // rather than adding a second one.
                                    SubVersionComponent subComponent = fam.GetSubComponent(node.DeviceID);
                                    if (subComponent == null)
                                    {
                                        subComponent = new SubVersionComponent() { Name = node.DeviceID };
                                        fam.Components.Add(subComponent);
                                    }
                                    subComponent.Component = node.VersionDescriptor;
                                    // Uses the first configured descriptor whose key ends with the
                                    // family name. First throws if there is none.
                                    UpdateVersionNames("UpdateMain", LoaderObjectList.First(x => x.Key.EndsWith(node.DeviceName)).Value);
                                }
                            }
                            else
                            {
                                RCIGetVersionDescriptor cmd = (RCIGetVersionDescriptor)RCILibrary.GetInstance().CreateRCICommand(cRciVersionDescriptor, true, false);
                                RemoteCommand descriptorCmd = new RemoteCommand(receivedCommand.LogicalSource, mCommServiceConnection.ClientID, "RCICommand", cmd.SerializeToCSString(), "SingleNode", "");
                                mCommServiceConnection.Send(descriptorCmd);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Events

        #region LoaderProgressChanged Event
        public event EventHandler<DownloadObject> LoaderProgressChanged;

        /// <summary>
        /// Handlers receive the download object itself, so they read its progress and running state
        /// directly.
        /// </summary>
        public void FireLoaderProgressChangedEvent(DownloadObject download)
        {
            if (LoaderProgressChanged != null)
                LoaderProgressChanged(this, download);
        }
        #endregion
        #region DeviceDescriptorChanged Event
        public event EventHandler<DeviceDescriptor> DeviceDescriptorChanged;

        /// <summary>
        /// Only called from SelectedDevicesChanged after CurrentDescriptor has been checked for
        /// null.
        /// </summary>
        public void FireDeviceDescriptorChangedEvent()
        {
            if (DeviceDescriptorChanged != null)
                DeviceDescriptorChanged(this, CurrentDescriptor);
        }
        #endregion
        #region ComponentSelectionChanged Event
        public event EventHandler<DeviceDescriptor> ComponentSelectionChanged;

        /// <summary>
        /// Raised only when the selected descriptor object differs from the previous one.
        /// </summary>
        public void FireComponentSelectionChangedEvent()
        {
            if (ComponentSelectionChanged != null)
                ComponentSelectionChanged(this, CurrentDescriptor);
        }
        #endregion
        #region DeviceListChanged Event
        /// <summary>
        /// Der Event zur Änderung der Geräteliste.
        /// </summary>
        public event EventHandler<LoaderDeviceNode> DeviceListChanged;

        /// <summary>
        /// Methode zum Auslösen des Events DeviceListChanged.
        /// </summary>
        public void FireDeviceListChangedEvent()
        {
            // Always passes the root node, so listeners redraw the whole tree.
            if (DeviceListChanged != null)
                DeviceListChanged(this, DeviceContainer);
        }
        #endregion
        #region CSStatusChanged Event
        public event EventHandler<ConnectionState> CSStatusChanged;

        public void FireCSStatusChangedEvent(ConnectionState status)
        {
            // Raised both for real connection changes and after driver status updates.
            if (CSStatusChanged != null)
                CSStatusChanged(this, status);
        }
        #endregion
        #region WarningEvents
        public event EventHandler<string> WarningEvent;

        public void FireWarningEvent(string message)
        {
            // Used for the controller warning at the end of DeviceListReceived.
            if (WarningEvent != null)
                WarningEvent(this, message);
        }
        #endregion

        #endregion

        /// <summary>
        /// Vergleicht zwei DeviceIDs anhand ihrer zuerst Sub- und dann Nodenummer.
        /// </summary>
        /// <param name="device1">ein String mit der ersten DeviceID.</param>
        /// <param name="device2">ein String mit der zweiten DeviceID.</param>
        /// <returns>Ein negativer Wert, wenn sich das erste Gerät auf der niedrigeren
        /// Subnetzwerknummer befindet. Befinden sich die Geräte auf der
        /// gleichen Subnetadresse wird nach der Nodenummer sortiert. Sind Subnet
        /// und Node gleich, so ergibt sich 0.</returns>
        private int CompareDevicesBySubnet(string device1, string device2)
        {
            // Byte values are promoted to int before subtracting, so the result can be negative.
            // Subnets 3 and 5 give -2. Both IDs must be in DeviceEntriesList.
            if (DeviceEntriesList[device1].Subnet != DeviceEntriesList[device2].Subnet)
                return DeviceEntriesList[device1].Subnet - DeviceEntriesList[device2].Subnet;
            return DeviceEntriesList[device1].Node - DeviceEntriesList[device2].Node;
        }

        /// <summary>
        /// Ignored while another download is still waiting for its descriptor response, or when no
        /// device or no version is given; an ignored download is only reported back unchanged.
        /// </summary>
        public void StartDownload(DownloadObject download, List<string> deviceList)
        {
            // All three conditions must hold. The else branch at the end only reports the download
            // back unchanged.
            if (DownloadInitPending == null && deviceList.Count > 0 && download.CurrentVersion != null)
            {
                DownloadDescriptor newDescriptor = new DownloadDescriptor();
                DownloadInitPending = newDescriptor;
                DownloadInitPending.Status = DownloadDescriptorStatusType.ddsInitializing;

                newDescriptor.Descriptor = download;
                LoaderDescriptor lod = new LoaderDescriptor();
                lod.ObjectType = (int)download.ObjectType;
                lod.ResourceType = (int)ResourceType.ResourceFileSystem;
                lod.ResourceName = Environment.ExpandEnvironmentVariables(download.CurrentVersion.FileName);
                lod.CheckMethod = (int)download.CheckMethod;
                lod.Compression = (int)download.Compression;
                lod.ViaNeuronID = false;

                // A single entry is expanded to all device IDs of a family when it is a family
                // key, and is otherwise taken as a device ID. In a longer list, IDs not in
                // DeviceEntriesList are dropped silently.
                if (deviceList.Count == 1)
                {
                    if (DeviceFamilyList.ContainsKey(deviceList[0]))
                        lod.DownloadTargets.AddRange(DeviceFamilyList[deviceList[0]].Keys);
                    else
                        lod.DownloadTargets.Add(deviceList[0]);
                }
                else
                {
                    foreach (String target in deviceList)
                    {
                        if (DeviceEntriesList.ContainsKey(target))
                            lod.DownloadTargets.Add(target);
                    }
                }
                // Targets are sent ordered by subnet, then node.
                lod.DownloadTargets.Sort(CompareDevicesBySubnet);

                List<String> failedDevices = new List<String>();
                foreach (String target in lod.DownloadTargets)
                {
                    // Devices whose version descriptor is not compatible are marked failed and
                    // removed from the descriptor before sending. If every device fails, nothing
                    // is sent and the next request is accepted.
                    if (download.CurrentVersion.CheckCompatibility(new List<VersionComponent> { DeviceEntriesList[target].VersionDescriptor }))
                    {
                        newDescriptor.DownloadTargets.Add(DeviceEntriesList[target]);
                        DeviceEntriesList[target].NodeStatus = NodeStatusType.nsWaitingForDownload;
                        // The family node is also marked as waiting, so the tree shows the family
                        // as queued.
                        DeviceEntriesList[target].Parent.NodeStatus = NodeStatusType.nsWaitingForDownload;
                    }
                    else
                    {
                        DeviceEntriesList[target].NodeStatus = NodeStatusType.nsFailed;
                        failedDevices.Add(target);
                    }
                }
                // Removal happens after the loop, because the list cannot be changed while it is
                // being enumerated.
                foreach (String device in failedDevices)
                    lod.DownloadTargets.Remove(device);

                // Running only if at least one target passed the compatibility check.
                download.DownloadRunning = lod.DownloadTargets.Count > 0;
                // Both events are raised before anything is sent, so the UI shows waiting or
                // failed targets at once.
                FireLoaderProgressChangedEvent(download);
                FireDeviceListChangedEvent();
                if (!download.DownloadRunning)
                {
                    // Cleared so that the next request is accepted, since no response will come
                    // for this one.
                    DownloadInitPending = null;
                    return;
                }


                using (MemoryStream stream = new MemoryStream())
                {
                    XmlSerializer ser = new XmlSerializer(typeof(LoaderDescriptor));
                    ser.Serialize(stream, lod);

                    // Sent to "LoaderInterface", the name set in the routing table on connect. The
                    // answer is the LoaderDescriptorResponse handled in OnMessageReceive.
                    RemoteCommand loaderDescriptorCmd = new RemoteCommand("LoaderInterface", mCommServiceConnection.ClientID, "LoaderDescriptor", Convert.ToBase64String(stream.ToArray()), "SingleNode", "");
                    mCommServiceConnection.Send(loaderDescriptorCmd);
                }
            }
            else
            {
                // Reported back, so that the panel that asked shows no download running.
                FireLoaderProgressChangedEvent(download);
            }
        }

        /// <summary>
        /// Only downloads already in PendingDownloads can be aborted, so a download still waiting
        /// for its descriptor response is left alone. The loader reports the end as an aborted
        /// LoaderStatus, which resets the nodes to idle.
        /// </summary>
        public void AbortDownload(DownloadObject download)
        {
            if (PendingDownloads.Values.Any(x => x.Descriptor.Equals(download)))
            {
                String logicalAddress = PendingDownloads.Keys.First(x => PendingDownloads[x].Descriptor.Equals(download));
                RemoteCommand loaderAbort = new RemoteCommand(logicalAddress, mCommServiceConnection.ClientID, "LoaderAbort", String.Empty, "SingleNode", "");
                mCommServiceConnection.Send(loaderAbort);
            }
        }

        /// <summary>
        /// Shows the given component's version data on each device of a family and sums it up on
        /// the family node. It works on deviceFamily if given, else on CurrentDescriptor, and does
        /// nothing if both are null.
        /// </summary>
        internal void UpdateVersionNames(String componentName, DeviceDescriptor deviceFamily = null)
        {
            if (CurrentDescriptor != null || deviceFamily != null)
            {
                DeviceDescriptor descriptor = deviceFamily != null ? deviceFamily : CurrentDescriptor;
                // Takes the first family key ending with "\" plus the device name. When the same
                // family exists on several interfaces, only that first family node is updated.
                LoaderDeviceNode familyNode = DeviceFamilyList.First(x => x.Key.EndsWith("\\" + descriptor.DeviceName)).Value;

                if (familyNode.VersionDescriptor != null)
                {
                    //Alles auf null setzen
                    String commonVersion = null;
                    String commonProgramName = null;
                    String commonBuildDate = null;



                    foreach (LoaderDeviceNode node in familyNode.Values)
                    {
                        if (node.VersionDescriptor != null)
                        {
                            // A device descriptor with no sub-component of that name is used as a
                            // whole.
                            SubVersionComponent subCom = node.VersionDescriptor.GetSubComponent(componentName);
                            VersionComponent component;
                            if (subCom == null)
                                component = node.VersionDescriptor;
                            else
                                component = subCom.Component;


                            node.Version = component.Version;
                            node.ProgramName = component.Name + " " + component.Variant;
                            node.BuildDate = component.BuildDate;

                            if (commonVersion == null)
                            {
                                commonVersion = node.Version;
                                commonProgramName = node.ProgramName;
                                commonBuildDate = node.BuildDate;
                            }
                            else
                            {
                                commonVersion = node.Version.Equals(commonVersion) ? commonVersion : String.Empty;
                                commonProgramName = node.ProgramName.Equals(commonProgramName) ? commonProgramName : String.Empty;
                                commonBuildDate = node.BuildDate.Equals(commonBuildDate) ? commonBuildDate : String.Empty;
                            }


                            // The download object whose ObjectID equals the component name is
                            // preferred, with the first object as fallback.
                            DownloadObject downloadObject = descriptor.DownloadObjects[0];
                            if (descriptor.DownloadObjects.Any(x => x.ObjectID.Equals(componentName)))
                                downloadObject = descriptor.DownloadObjects.First(x => x.ObjectID.Equals(componentName));
                            // No application is chosen before a build date reply of the family, so
                            // there is no newest version to compare with yet.
                            if (downloadObject.AppDescriptorQueue.Count > 0)
                                node.IsUpToDate = node.Version.Equals(downloadObject.GetNewestVersionForNode(node)?.VersionID);
                            // Family and interface flags are recomputed after each device, so they
                            // are correct when the loop ends.
                            node.Parent.IsUpToDate = node.Parent.Values.All(x => x.IsUpToDate);
                            node.Parent.Parent.IsUpToDate = node.Parent.Parent.Values.All(x => x.IsUpToDate);
                        }
                    }
                    // Written after the loop, so the family shows a value only where all devices
                    // with a descriptor agree.
                    familyNode.Version = commonVersion;
                    familyNode.ProgramName = commonProgramName;
                    familyNode.BuildDate = commonBuildDate;
                    FireDeviceListChangedEvent();
                }
            }
        }

        /// <summary>
        /// Sets the selected descriptor and recomputes which versions fit the selected devices or
        /// families. Names that are neither device IDs nor family keys make the DeviceFamilyList
        /// indexer throw.
        /// </summary>
        internal void SelectedDevicesChanged(List<string> selectedNodes, string deviceName)
        {
            DeviceDescriptor oldDescriptor = CurrentDescriptor;
            CurrentDescriptor = null;
            if (LoaderObjectList.ContainsKey(deviceName))
                CurrentDescriptor = LoaderObjectList[deviceName];

            List<LoaderDeviceNode> familyNodes = new List<LoaderDeviceNode>();
            foreach (String node in selectedNodes)
            {
                if (DeviceEntriesList.ContainsKey(node))
                    familyNodes.Add(DeviceEntriesList[node]);
                else
                    familyNodes.Add(DeviceFamilyList[node]);
            }

            if (CurrentDescriptor != null)
            {
                List<VersionComponent> versionComponents = new List<VersionComponent>();
                // A family node contributes its combined descriptor, whose sub-components hold the
                // devices' descriptors.
                foreach (LoaderDeviceNode node in familyNodes)
                    versionComponents.Add(node.VersionDescriptor);

                // Every app descriptor of every download object re-evaluates its compatible
                // versions against the selection.
                CurrentDescriptor.DownloadObjects.ForEach(x => { x.ApplicationDescriptors.ForEach(y => { y.UpdateCompatibleVersions(versionComponents); }); });
                FireDeviceDescriptorChangedEvent();
                if (oldDescriptor != CurrentDescriptor)
                    FireComponentSelectionChangedEvent();
            }
        }

        /// <summary>
        /// The maps and tree are emptied before the request. Until DeviceListReceived rebuilds
        /// them, RCI replies find no node and are ignored.
        /// </summary>
        public void RefreshDevicesList()
        {
            InterfaceList.Clear();
            DeviceFamilyList.Clear();
            DeviceEntriesList.Clear();
            DeviceContainer.Clear();

            mCommServiceConnection.RequestConnectedDevices();
        }

        internal void InitiateSearch()
        {
            // Same driver address as in OnConnectionChanged. A later StatusReady reply triggers
            // the refresh of the list.
            String driverName = String.Format(CultureInfo.InvariantCulture, "{0}\\{1}", mCommServiceConnection.CommServiceName, "LonDriver");
            RemoteCommand cmd = new RemoteCommand(driverName, mCommServiceConnection.ClientID, "SearchDevices", String.Empty, "SingleNode", "");
            mCommServiceConnection.Send(cmd);
        }

        /// <summary>
        /// Picks the app descriptor matching the filter, falling back to the first entry. Any
        /// exception in the selection, such as First finding no match or a missing program name or
        /// version, is swallowed and leads to that fallback. An empty list throws outside the try.
        /// </summary>
        private AppDescriptor selectDefaultAppByFilter(ApplicationFilterType applicationFilterType, LoaderDeviceNode node, List<AppDescriptor> applicationList)
        {
            AppDescriptor desc = null;

            try
            {
                switch (applicationFilterType)
                {
                    case ApplicationFilterType.Language:
                        desc = applicationList.First(x => Properties.Settings.Default.Language.Equals(x.FilterValue));
                        break;
                    case ApplicationFilterType.ProgramName:
                        desc = applicationList.First(x => node.ProgramName.Contains(x.FilterValue));
                        break;
                    case ApplicationFilterType.VersionIsM:
                        // A version whose first character is 'M' matches FilterValue "True". For
                        // example, "M1.2" selects the "True" entry and "1.2" the "False" entry.
                        bool isMilitaryVersion = node.Version[0].Equals('M');
                        desc = applicationList.First(x => x.FilterValue.Equals((isMilitaryVersion) ? "True" : "False"));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }

            if (desc != null)
                return desc;
            return applicationList[0];
        }

        private void requestVersion(String deviceID)
        {
            // One command object is reused. Each RemoteCommand serializes it right after its
            // Function is set, so each carries its own enquiry.
            RCIGetVersion getVersion = (RCIGetVersion)RCILibrary.GetInstance().CreateRCICommand(cRciVersionStandard, true, false);
            getVersion.Enquiry.Function = RCIGetVersion.FunctionEnum.VersionEnquiry;
            RemoteCommand versionCmd = new RemoteCommand(deviceID, mCommServiceConnection.ClientID, "RCICommand", getVersion.SerializeToCSString(), "SingleNode", "");
            getVersion.Enquiry.Function = RCIGetVersion.FunctionEnum.ProgramNameEnquiry;
            RemoteCommand programNameCmd = new RemoteCommand(deviceID, mCommServiceConnection.ClientID, "RCICommand", getVersion.SerializeToCSString(), "SingleNode", "");
            getVersion.Enquiry.Function = RCIGetVersion.FunctionEnum.BuildDateEnquiry;
            RemoteCommand buildDateCmd = new RemoteCommand(deviceID, mCommServiceConnection.ClientID, "RCICommand", getVersion.SerializeToCSString(), "SingleNode", "");
            RCIGetVersionDescriptor descriptor = (RCIGetVersionDescriptor)RCILibrary.GetInstance().CreateRCICommand(cRciVersionDescriptor, true, false);
            RemoteCommand descriptorCmd = new RemoteCommand(deviceID, mCommServiceConnection.ClientID, "RCICommand", descriptor.SerializeToCSString(), "SingleNode", "");
            // All four are built before sending, and they are sent in this order: version, program
            // name, build date, descriptor.
            mCommServiceConnection.Send(versionCmd);
            mCommServiceConnection.Send(programNameCmd);
            mCommServiceConnection.Send(buildDateCmd);
            mCommServiceConnection.Send(descriptorCmd);
        }

        private void CreateDefaultDescriptors()
        {
            // Environment variables in the path are expanded before the file is checked.
            string componentConfigPath = Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\BRAVORIO AG\Loader\LoaderConfig.xml");

            // Without the file, LoaderObjectList stays empty. Version replies then skip all
            // descriptor matching, and SelectedDevicesChanged leaves CurrentDescriptor null.
            if (File.Exists(componentConfigPath))
            {
                // Only elements whose Type equals the full type name of DeviceDescriptor are read.
                List<BravorioElementType> deviceList = new RessourceXMLHandler(componentConfigPath).ReadFromXML()
                    .Where(x => string.Equals(x.Type, typeof(DeviceDescriptor).ToString())).ToList<BravorioElementType>();

                foreach (BravorioElementType el in deviceList)
                {
                    DeviceDescriptor exDescriptor = new DeviceDescriptor();
                    exDescriptor.DeserializeFromRessourceXML(el);
                    // Two descriptors with the same DeviceName make Add throw.
                    LoaderObjectList.Add(exDescriptor.DeviceName, exDescriptor);
                }
            }
        }
    }
}
