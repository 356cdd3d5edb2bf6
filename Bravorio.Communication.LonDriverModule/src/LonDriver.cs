/*
 * Bridges remote commands from a socket to LON network interfaces and back. ProcessData routes
 * each incoming RemoteCommand by its LogicalDestination: to the driver itself, to a download
 * loader in mLoaderList, or to one LonInterface, which sends the hex payload to a device, as a
 * broadcast or to the local interface. StartCommunication opens the native interfaces and waits
 * for each to answer before InitiateSearch searches them one at a time.
 * curDevice_mLonMessageReceived decodes the frames the interfaces report, fills the per-interface
 * device tables, updates connection quality, feeds loaders and forwards payloads to the socket. A
 * timer sends time-sync messages to all interfaces, and mLoaderList and mLonInterfaces also serve
 * as locks shared with that timer and with loader events.
 */
using System;
using System.Text;
using System.Timers;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Common;
using Bravorio.Communication.Common;
using log4net;
using System.Reflection;
using System.Xml.Serialization;
using System.Globalization;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bravorio.Communication.LonDriverModule
{
    /// <summary>
    /// 
    /// </summary>
    public class LonDriver : BaseDriver
    {
        private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Queue<byte[]> mLonOutQueue;
        /// <summary>
        /// Time-sync interval in milliseconds for mTimeSyncTimer: 20000 ms, so one round of
        /// time-sync messages every 20 seconds.
        /// </summary>
        const int cTimeSync = 20000;
        const Int16 cChannelNbr = 0;
        const string cPrgVersion = "SD10";
        private Timer mTimeSyncTimer = null;
        /// <summary>
        /// Counts query-ID responses during the current interface search whose sender has subnet or
        /// node 0. InitiateSearch resets it for each interface; after the 21st such response the
        /// receive handler broadcasts mode-off and records the device under key 0xffff.
        /// </summary>
        private int searchTimeOutForLonAnalyzer = 0;
        /// <summary>
        /// Set by RequestClientInfo to "&lt;requester&gt;\LonDriver". Commands whose
        /// LogicalDestination equals it, or is empty, are handled by the driver itself, and it is
        /// the source of the driver status messages.
        /// </summary>
        private string mDriverID = String.Empty;
        /// <summary>
        /// Prefix "&lt;mDriverID&gt;\LonLoader" for loader addresses. Each loader's ID appends
        /// "\ID_&lt;DownloadIdent&gt;", and ProcessData routes any destination starting with this
        /// prefix to the loader commands.
        /// </summary>
        private string mLoaderID = String.Empty;
        /// <summary>
        /// Version string read from the native library when communication starts.
        /// </summary>
        private string mDllVersion = String.Empty;
        /// <summary>
        /// Interfaces keyed by DeviceName, which is the third backslash-separated part of an
        /// interface or device address. The dictionary is also the lock shared by the time-sync
        /// timer and StopCommunication.
        /// </summary>
        private Dictionary<string, LonInterface> mLonInterfaces = null;
        /// <summary>
        /// First interface opened in StartCommunication. It answers to the interface name
        /// "StdLonInterface" when no interface actually has that name.
        /// </summary>
        private LonInterface mStandardLonInterface = null;
        /// <summary>
        /// Interfaces waiting to be searched. InitiateSearch takes them from the front one at a
        /// time, and SearchDevices adds each interface only once.
        /// </summary>
        private List<LonInterface> mCurrentSearches;
        /// <summary>
        /// True while an interface search is running. DriverStatus reports StatusSearching then,
        /// and SearchDevices only starts a new search when it is false.
        /// </summary>
        private bool mSearching = false;
        /// <summary>
        /// Number of interfaces that have not yet answered their start-up local message. Each
        /// accepted answer in the receive handler decrements it, and InitiateSearch does nothing
        /// until it reaches 0.
        /// </summary>
        private int mInitializing = 0;
        /// <summary>
        /// True from construction until every interface has answered, or cleared at once if no
        /// interface exists. DriverStatus reports StatusInitializing while it holds, ahead of any
        /// other state.
        /// </summary>
        private bool mIsInitializing = true;

        /// <summary>
        /// Active download loaders keyed by their loader ID. The dictionary is also the lock for
        /// access from commands, loader events and received frames, and a count above 0 is what
        /// DriverStatus reports as StatusDownloading.
        /// </summary>
        Dictionary<string, BaseLonLoader> mLoaderList = null;

        #region Constructor

        /// <summary>
        /// 
        /// </summary>
        public LonDriver()
            : base("LonDriver")
        {
            mDriverName = "LonDriver";
            mLonInterfaces = new Dictionary<string, LonInterface>();
            mCurrentSearches = new List<LonInterface>();
            mLonOutQueue = new Queue<byte[]>();
            // The timer is only started in StartCommunication, and only when at least one
            // interface exists.
            mTimeSyncTimer = new Timer(cTimeSync);
            mTimeSyncTimer.Elapsed += new ElapsedEventHandler(TimeSyncTimer_Elapsed);
            mLoaderList = new Dictionary<string, BaseLonLoader>();
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        private void ResetConnections()
        {
            // Clears the connection state of each interface; used at start-up and by the
            // ResetConnections command.
            foreach (LonInterface curLonInterface in mLonInterfaces.Values)
            {
                curLonInterface.ResetConnections();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="remoteCommand"></param>
        protected override void ProcessData(RemoteCommand remoteCommand)
        {
            // Routing uses the backslash-separated address. An empty destination or exactly
            // mDriverID is for the driver, and a destination starting with mLoaderID is for a
            // loader. Anything else is treated as "<machine>\<driver>\<interface>[\<device>]".
            // These IDs come from RequestClientInfo, so that command is expected first.
            if (string.IsNullOrEmpty(remoteCommand.LogicalDestination) || remoteCommand.LogicalDestination.Equals(mDriverID)) // message for me
            {
                switch (remoteCommand.Command)
                {
                    case "RequestClientInfo":
                        // Only a request with an empty destination assigns the IDs. For example a
                        // source "HOST" yields mDriverID "HOST\LonDriver" and mLoaderID
                        // "HOST\LonDriver\LonLoader". A request already addressed to the driver
                        // just gets the answer.
                        if (string.IsNullOrEmpty(remoteCommand.LogicalDestination))
                        {
                            mDriverID = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", remoteCommand.LogicalSource, "LonDriver");
                            mLoaderID = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", mDriverID, "LonLoader");
                        }
                        // AnswerClientInfo carries no payload; it gives the requester the driver's
                        // address as logical source.
                        RemoteCommand returnValue = new RemoteCommand(remoteCommand.LogicalSource, mDriverID, "AnswerClientInfo", "", "SingleNode", "");
                        mSocket.Send(returnValue.ToStream());
                        return;
                    case "GetConnectedDevices":// send back list of all known devices
                        SendDevicesList(remoteCommand.LogicalSource);
                        return;
                    case "LonCommand":
                        // Only ResetConnections is acted on; other parameters fall through with no
                        // reply. After resetting, each interface gets a time-sync message at once
                        // rather than on the next timer tick.
                        switch (remoteCommand.Parameter)
                        {
                            case "ResetConnections": // reset connections from device
                                ResetConnections();
                                foreach (LonInterface curIF in mLonInterfaces.Values)
                                {
                                    curIF.SendTimeSyncMessage();
                                }
                                break;
                        }
                        break;
                    case "SearchDevices":
                        // Returns at once; search results arrive later through the receive handler
                        // and InitiateSearch.
                        SearchDevices();
                        break;
                    case "DriverStatus":
                        RemoteCommand driverStat;
                        // States are checked in priority order: initializing, then searching, then
                        // downloading (any loader registered, whatever its state), then ready.
                        // Exactly one status is sent back to the requester.
                        if (mIsInitializing)
                            driverStat = new RemoteCommand(remoteCommand.LogicalSource, mDriverID, "DriverStatus", "StatusInitializing", "SingleNode", "");
                        else if (mSearching)
                            driverStat = new RemoteCommand(remoteCommand.LogicalSource, mDriverID, "DriverStatus", "StatusSearching", "SingleNode", "");
                        else if (mLoaderList.Count > 0)
                            driverStat = new RemoteCommand(remoteCommand.LogicalSource, mDriverID, "DriverStatus", "StatusDownloading", "SingleNode", "");
                        else
                            driverStat = new RemoteCommand(remoteCommand.LogicalSource, mDriverID, "DriverStatus", "StatusReady", "SingleNode", "");

                        mSocket.Send(driverStat.ToStream());
                        return;

                }
            }
            else if (remoteCommand.LogicalDestination.StartsWith(mLoaderID)) // message for one of my loaders
            {
                switch (remoteCommand.Command)
                {
                    case "LoaderDescriptor": // create a loader and add him to the LoaderList
                        // Parameter carries a base64-encoded XML LoaderDescriptor; invalid base64
                        // or XML throws out of ProcessData.
                        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(remoteCommand.Parameter)))
                        {
                            XmlSerializer s = new XmlSerializer(typeof(LoaderDescriptor));
                            // deserialize the loader descriptor
                            LoaderDescriptor loaderDescriptor = (LoaderDescriptor)s.Deserialize(ms);

                            // create queue list for devices
                            Dictionary<LonInterface, List<LonDevice>> lonDevicesList = new Dictionary<LonInterface, List<LonDevice>>();
                            // Groups the download targets by interface. Each target ID is split on
                            // backslashes and its third part names the interface. Targets with
                            // fewer than three parts or an unknown interface are skipped. A target
                            // the interface does not know as a device adds no device, but it still
                            // creates that interface's list, which may stay empty.
                            foreach (string curDeviceID in loaderDescriptor.DownloadTargets)
                            {
                                string[] components = curDeviceID.Split(new char[] { '\\' });
                                LonInterface curLonInterface = null;
                                if (components.GetLength(0) > 2 && mLonInterfaces.TryGetValue(components[2], out curLonInterface))
                                {
                                    if (!lonDevicesList.ContainsKey(curLonInterface))
                                        lonDevicesList.Add(curLonInterface, new List<LonDevice>());

                                    List<LonDevice> deviceList = lonDevicesList[curLonInterface];
                                    if (curLonInterface.DeviceListByDeviceID.ContainsKey(curDeviceID))
                                        deviceList.Add(curLonInterface.DeviceListByDeviceID[curDeviceID]);
                                }
                            }
                            // loader factory
                            BaseLonLoader loader = LoaderFactory.CreateLoader(lonDevicesList, loaderDescriptor);
                            // The loader address is the loader prefix plus "\ID_" and the loader's
                            // DownloadIdent, e.g. "HOST\LonDriver\LonLoader\ID_7". Add throws if a
                            // loader with the same ident is already registered.
                            string loaderID = string.Format(CultureInfo.InvariantCulture, "{0}\\ID_{1}", mLoaderID, loader.DownloadIdent);
                            loader.LoaderID = loaderID;
                            lock (mLoaderList)
                            {
                                mLoaderList.Add(loaderID, loader);
                            }

                            // The ok reply uses the new loader ID as its source; the requester
                            // addresses LoaderStart, LoaderAbort and LoaderStatusRequest to that
                            // ID.
                            RemoteCommand rc = new RemoteCommand(remoteCommand.LogicalSource, loaderID, "LoaderDescriptorResponse", "ok", "SingleNode", "");
                            mSocket.Send(rc.ToStream());
                            // receive any event from the loader
                            loader.StatusChanged += new EventHandler<LoaderStatus>(loader_StatusChanged);
                        }
                        break;

                    case "LoaderStart":
                        // The destination must be the full loader ID. Loading starts only when the
                        // loader reports ReadyToLoad; otherwise the command is dropped without
                        // reply. The StatusDownloading notice goes to this machine's name, not to
                        // the requester, and startLoad runs while mLoaderList is locked.
                        lock (mLoaderList)
                        {
                            if (mLoaderList.ContainsKey(remoteCommand.LogicalDestination))
                            {
                                BaseLonLoader loader = mLoaderList[remoteCommand.LogicalDestination];
                                if (loader.LoaderStatus.Status == LoaderStatusType.ReadyToLoad)
                                {
                                    RemoteCommand status = new RemoteCommand(Environment.MachineName, mDriverID, "DriverStatus", "StatusDownloading", "SingleNode", "");
                                    mSocket.Send(status.ToStream());
                                    loader.startLoad();
                                }
                            }
                        }
                        break;
                    case "LoaderAbort":
                        // Unknown loader IDs are ignored. The loader is not removed here;
                        // loader_StatusChanged removes it when it reports an end state.
                        lock (mLoaderList)
                        {
                            if (mLoaderList.ContainsKey(remoteCommand.LogicalDestination))
                            {
                                mLoaderList[remoteCommand.LogicalDestination].abortLoad();
                            }
                        }
                        break;
                    case "LoaderStatusRequest":
                        lock (mLoaderList)
                        {
                            // Answers with the loader's current status as base64 XML, addressed
                            // back to the requester with the loader ID as source. Nothing is sent
                            // for an unknown ID or when the socket is not connected.
                            if (mLoaderList.ContainsKey(remoteCommand.LogicalDestination))
                            {
                                BaseLonLoader loader = mLoaderList[remoteCommand.LogicalDestination];
                                LoaderStatus status = loader.LoaderStatus;
                                // serialize the loaderStatus
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    XmlSerializer s = new XmlSerializer(typeof(LoaderStatus));
                                    s.Serialize(ms, status);
                                    RemoteCommand rc = new RemoteCommand(remoteCommand.LogicalSource, remoteCommand.LogicalDestination, "LoaderStatus", Convert.ToBase64String(ms.ToArray()), "SingleNode", "");
                                    if (mSocket != null && mSocket.Connected)
                                        mSocket.Send(rc.ToStream());
                                }
                            }
                        }
                        break;
                }
            }
            else // message for one of my interfaces
            {
                // An interface address splits into machine, driver, interface and device, and the
                // third part selects the interface. If no interface has that name but it is
                // "StdLonInterface", the first opened interface is used. With fewer than three
                // parts, or any other unknown name, lonInterface stays null and the command is
                // dropped.
                string[] components = remoteCommand.LogicalDestination.Split(new char[] { '\\' });
                LonInterface lonInterface = null;
                if (components.GetLength(0) > 2 && !mLonInterfaces.TryGetValue(components[2], out lonInterface))
                {
                    if ((components[2].Equals("StdLonInterface")) && (mStandardLonInterface != null))
                        lonInterface = mStandardLonInterface;
                }

                if (lonInterface != null)
                {
                    switch (remoteCommand.Command)
                    {
                        case "RCICommand":
                        case "Binary":
                        case "LonBinary": // binary message with a analyzer document
                            // Parameter is parsed as hex bytes separated by spaces.
                            Byte[] commandData = BinaryConversions.HexStringToBytes(remoteCommand.Parameter, true, ' ');
                            // RCICommand payloads get 0x3e put in front, the same marker the
                            // receive handler strips from RCI replies. After that, RCICommand and
                            // LonBinary share one send path.
                            if (remoteCommand.Command == "RCICommand")
                            {
                                List<Byte> l = new List<byte>();
                                l.Add(0x3e);
                                l.AddRange(commandData);
                                commandData = l.ToArray();
                            }
                            // Binary goes straight to SendBinary with no SendType handling.
                            // RCICommand and LonBinary are sent according to SendType, and an
                            // unrecognised SendType sends nothing.
                            if (remoteCommand.Command != "Binary")
                            {
                                switch (remoteCommand.SendType)
                                {
                                    case "SingleNode":
                                        LonDevice dev;
                                        // When the full address is not a known device, the fourth
                                        // part is parsed as "<neuron string> S<subnet> N<node>".
                                        // For "ABC S3 N5", S is at index 4 and N at 7, giving
                                        // neuron string "ABC", subnet 3 and node 5. The device is
                                        // then looked up under key 3*256+5 = 773, or created and
                                        // registered under both keys if absent.
                                        if (!lonInterface.DeviceListByDeviceID.TryGetValue(remoteCommand.LogicalDestination, out dev) && components.GetLength(0) > 3)
                                        {
                                            byte n = 0;
                                            byte s = 0;
                                            int nodePos = components[3].LastIndexOf('N');
                                            int subnetPos = components[3].LastIndexOf('S');
                                            // a name other than "<neuron string> S<subnet> N<node>" gives no device
                                            if (subnetPos < 1 || nodePos < subnetPos + 2)
                                                break;
                                            // subnetPos - 1 drops the space before S; with
                                            // subnetPos 1 the neuron string is empty.
                                            String neuronString = components[3].Substring(0, subnetPos - 1);


                                            // A failed parse leaves the value at 0, for instance
                                            // when nothing stands between S and N. A subnet or
                                            // node of 0 never creates a device, so dev stays null
                                            // and nothing is sent.
                                            byte.TryParse(components[3].Substring(nodePos + 1), out n);
                                            byte.TryParse(components[3].Substring(subnetPos + 1, nodePos - subnetPos - 2), out s);

                                            string deviceName = string.Format(CultureInfo.InvariantCulture, "{0} S{1} N{2}", neuronString, s, n);
                                            // A device already known under the same subnet and
                                            // node is reused through the out value, even though
                                            // its ID differs from this address.
                                            if (s > 0 && n > 0 && !lonInterface.DeviceListBySubnetNode.TryGetValue((s * 256) + n, out dev))
                                            {
                                                dev = new LonDevice(remoteCommand.LogicalDestination, deviceName, ConnectionType.LonDevice);
                                                dev.Node = n;
                                                dev.Subnet = s;
                                                dev.NeuronString = neuronString;
                                                dev.ConnectionQuality = ConnectionQuality.Online;
                                                lonInterface.DeviceListBySubnetNode.Add((s * 256) + n, dev);
                                                lonInterface.DeviceListByDeviceID.Add(dev.ID, dev);
                                            }
                                        }

                                        // Nothing is sent when no device was resolved or the
                                        // device is marked Offline.
                                        if (dev != null && dev.ConnectionQuality != ConnectionQuality.Offline)
                                        {
                                            // send with retries
                                            lonInterface.SendLonMessage(commandData, dev, LonInterface.ACKNOWLEDGED, false);
                                        }
                                        break;
                                    case "BroadCast":
                                        // SubSegment selects the broadcast segment; a missing or
                                        // non-numeric value, or one above 255, falls back to
                                        // segment 0.
                                        byte txSegment = 0;
                                        if (!byte.TryParse(remoteCommand.SubSegment, out txSegment))
                                            txSegment = 0;
                                        lonInterface.SendBroadcast(commandData, txSegment);
                                        break;
                                    case "Local":
                                        lonInterface.SendLocalInterfaceMessage(commandData);
                                        break;
                                }
                            }
                            else
                            {
                                lonInterface.SendBinary(commandData);
                            }
                            break;
                        case "LonCommand":
                            switch (remoteCommand.Parameter)
                            {
                                case "ResetConnections": // reset connections from device
                                    // Same reset as the driver-level command, but for this
                                    // interface only.
                                    lonInterface.ResetConnections();
                                    lonInterface.SendTimeSyncMessage();
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="destination"></param>
        private void SendDevicesList(string destination)
        {
            // Builds a table with a row for the driver, a row for the loader prefix and a row per
            // active loader. Each interface then gets a row, followed by a row per known device
            // with its connection quality. The table is sent as base64 XML in a
            // GetConnectedDevicesAnswer, or dropped if the socket is not connected.
            DeviceInfo.DeviceInfoDataTable dataTable = new DeviceInfo.DeviceInfoDataTable();
            dataTable.AddDeviceInfoRow(mDriverID, "LonDriver for the RangeNetwork");
            dataTable.AddDeviceInfoRow(mLoaderID, "Loader for LonDevices");
            lock (mLoaderList)
            {
                foreach (BaseLonLoader curLoader in mLoaderList.Values)
                {
                    // Rebuilds each loader's address the same way ProcessData assigned it, from
                    // the loader prefix and DownloadIdent.
                    string loaderID = string.Format(CultureInfo.InvariantCulture, "{0}\\ID_{1}", mLoaderID, curLoader.DownloadIdent);
                    dataTable.AddDeviceInfoRow(loaderID, string.Format("DownloadType: {0} ResourceName:{1}", curLoader.ObjectType, curLoader.ResourceName));
                }
            }
            // Interface rows use "<mDriverID>\<DeviceName>", which is the address ProcessData
            // resolves back to the interface. Device rows use the device ID as stored.
            foreach (LonInterface netInterface in mLonInterfaces.Values)
            {
                dataTable.AddDeviceInfoRow(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", mDriverID, netInterface.DeviceName), string.Format("Subnet: {0} Node: {1}", netInterface.Subnet, netInterface.Node));

                foreach (string key in netInterface.DeviceListByDeviceID.Keys)
                {
                    LonDevice device = netInterface.DeviceListByDeviceID[key];
                    dataTable.AddDeviceInfoRow(key, string.Format(CultureInfo.InvariantCulture, "ConnectionQuality: {0}", device.ConnectionQuality));
                }
            }

            using (MemoryStream ms = new MemoryStream())
            {
                dataTable.WriteXml(ms);

                RemoteCommand rc = new RemoteCommand(destination, mDriverID, "GetConnectedDevicesAnswer", Convert.ToBase64String(ms.ToArray()), "SingleNode", "");
                if (mSocket != null && mSocket.Connected)
                    mSocket.Send(rc.ToStream());
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="loader">The loader.</param>
        /// <param name="status"></param>
        private void SendLoaderUpdate(BaseLonLoader loader, LoaderStatus status)
        {
            // serialize the loaderStatus
            using (MemoryStream ms = new MemoryStream())
            {
                // The status message carries the loader ID as logical source and this machine's
                // name as destination, so receivers see it as coming from the loader.
                XmlSerializer s = new XmlSerializer(typeof(LoaderStatus));
                s.Serialize(ms, status);
                RemoteCommand rc = new RemoteCommand(Environment.MachineName, loader.LoaderID, "LoaderStatus", Convert.ToBase64String(ms.ToArray()), "SingleNode", "");
                if (mSocket != null && mSocket.Connected)
                    mSocket.Send(rc.ToStream());
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loader_ProgressChanged(object sender, int e)
        {
            // Reports the sender loader's current status; the progress value itself is not used.
            SendLoaderUpdate((BaseLonLoader)sender, ((BaseLonLoader)sender).LoaderStatus);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loader_StatusChanged(object sender, LoaderStatus e)
        {
            BaseLonLoader loader = (BaseLonLoader)sender;
            SendLoaderUpdate(loader, e);
            // Every status is forwarded first. Only a status without a NeuronString can end a
            // loader. An end state (error, success or abort) removes it from mLoaderList under the
            // lock and disposes it, so DriverStatus stops reporting StatusDownloading once no
            // loaders remain.
            if (string.IsNullOrEmpty(e.NeuronString))
            {
                if (e.Status == LoaderStatusType.ErrorWhileLoading || e.Status == LoaderStatusType.Success || e.Status == LoaderStatusType.Aborted)
                {
                    lock (mLoaderList)
                    {
                        mLoaderList.Remove(loader.LoaderID);                        
                        // call dispose
                        loader.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeSyncTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on each timer tick. The lock on mLonInterfaces keeps it from sending through an
            // interface that StopCommunication is disposing.
            lock (mLonInterfaces)
            {
                foreach (LonInterface netInterface in mLonInterfaces.Values)
                {
                    netInterface.SendTimeSyncMessage();
                }
            }
        }


        /// <summary>
        /// 
        /// </summary>
        protected override void DriverThreadMethod()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        protected override void StartCommunication()
        {
            // Waits 10 seconds before the native library is touched. The version string is copied
            // from the returned ANSI pointer, and the library is initialised before interfaces are
            // counted.
            System.Threading.Thread.Sleep(10000);
            mDllVersion = Marshal.PtrToStringAnsi(BRAVORIOLonInterface.INT_GetVersion());
            BRAVORIOLonInterface.INT_Initialize();

            int numUsedInterfaces = BRAVORIOLonInterface.INT_GetNumberOfInterfaces();
            // Opens one LonInterface per index reported by the library, keyed by DeviceName; a
            // repeated name would throw on Add. Each is marked Initializing and sent the local
            // message { 106, 1 }, and the receive handler clears the flag when the interface
            // answers.
            for (int idx = 0; idx < numUsedInterfaces; idx++)
			{
                LonInterface netInterface = new LonInterface(idx);
                netInterface.mLonMessageReceived += new LonInterface.LonMsgReceived(curDevice_mLonMessageReceived);
                mLonInterfaces.Add(netInterface.DeviceName, netInterface);
                if (mStandardLonInterface == null)
                    mStandardLonInterface = netInterface;
                netInterface.Initializing = true; // we need to wait until answer from PPXD10
                netInterface.SendLocalInterfaceMessage(new byte[] { 106, 1 }); //B,EN
            }

            // mInitializing starts at the interface count, so 2 interfaces need 2 accepted answers
            // before searching begins. With none, the driver becomes ready at once and the
            // time-sync timer is never started.
            if (mLonInterfaces.Count > 0)
            {
                mInitializing = mLonInterfaces.Count;
                mTimeSyncTimer.Start();
                RemoteCommand status = new RemoteCommand(Environment.MachineName, mDriverID, "DriverStatus", "StatusInitializing", "SingleNode", "");
                mSocket.Send(status.ToStream());
            }
            else
            {
                mIsInitializing = false;
            }

            // Resets the connections of every opened interface after each has been sent its
            // start-up message.
            ResetConnections();
        }

        /// <summary>
        /// 
        /// </summary>
        public void InitiateSearch()
        {
            // Runs only after all interfaces have finished initializing; earlier calls do nothing,
            // and the end of initialization calls it again. Each call starts the next queued
            // interface. When the queue is empty, it reports the device list and StatusReady to
            // this machine.
            if (mInitializing == 0)
            {
                if (mCurrentSearches.Count > 0)
                {
                    mSearching = true;
                    LonInterface curInterface = mCurrentSearches[0];
                    mCurrentSearches.RemoveAt(0);
                    // The no-address response counter restarts for each interface searched.
                    searchTimeOutForLonAnalyzer = 0;
                    curInterface.InitSearch();
                    RemoteCommand status = new RemoteCommand(Environment.MachineName, mDriverID, "DriverStatus", "StatusSearching", "SingleNode", "");
                    mSocket.Send(status.ToStream());
                }
                else
                {
                    mSearching = false;
                    RemoteCommand status;
                    SendDevicesList(Environment.MachineName);
                    status = new RemoteCommand(Environment.MachineName, mDriverID, "DriverStatus", "StatusReady", "SingleNode", "");
                    mSocket.Send(status.ToStream());
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void SearchDevices()
        {
            // Forgets every known device on all interfaces, so device IDs and subnet/node keys are
            // rebuilt from the responses. It then queues each interface once and starts searching,
            // unless a search is already running; in that case the queued interfaces follow when
            // it finishes.
            foreach (LonInterface netInterface in mLonInterfaces.Values)
            {
                netInterface.DeviceListByDeviceID.Clear();
                netInterface.DeviceListBySubnetNode.Clear();
            }
            foreach (LonInterface netInterface in mLonInterfaces.Values)
            {
                if (!mCurrentSearches.Contains(netInterface))
                    mCurrentSearches.Add(netInterface);
            }

            if (!mSearching)
                InitiateSearch();
        }

        /// <summary>
        /// 
        /// </summary>
        public override void ClearDeviceList()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        public override void StopCommunication()
        {
            // the lock keeps the time-sync timer off the interfaces while they are disposed
            lock (mLonInterfaces)
            {
                foreach (LonInterface curDevice in mLonInterfaces.Values)
                {
                    curDevice.Dispose();
                }
                mLonInterfaces.Clear();
            }
            // The timer is stopped after the interfaces are cleared; a tick in between finds an
            // empty dictionary.
            mTimeSyncTimer.Stop();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="remoteCommand"></param>
        void curDevice_mLonMessageReceived(LonInterface sender, RemoteCommand remoteCommand)
        {
            // Parameter holds the frame as space-separated hex, and empty frames are ignored.
            // ByteAt is used wherever a fixed offset may lie past the end, so short frames read as
            // zeros instead of throwing.
            byte[] receivedData = BinaryConversions.HexStringToBytes(remoteCommand.Parameter, true, ' ');
            if (receivedData == null || receivedData.Length == 0)
                return;
            List<byte> collectedBytes = new List<byte>();
            bool isMsgCompleted = false;
            bool est3150 = false;
            byte subnet = 0;
            byte node = 0;
            int domainIndex = 1;

            // The low four bits of the first byte select the frame layout. Layout 8 carries subnet
            // in byte 6 and node in the low seven bits of byte 7, whose top bit picks domain index
            // 1 or 0. For example, byte 7 = 0x85 gives node 5 in domain 1.
            if ((receivedData[0] & 15) == 8) // handling for service pin message - only will get this on EST3150 module
            {
                subnet = ByteAt(receivedData, 6);              // the 3150 serivce pin message only comes back as 8b 80 B1 // parameter
                node = (byte)(ByteAt(receivedData, 7) & 127); // the 3150 serivce pin message only comes back as 8b 80 B1 // parameter
                domainIndex = (ByteAt(receivedData, 7) & 128) > 0 ? 1 : 0;
            }
            else if ((receivedData[0] & 15) == 6) // determine service pin message
            {
                // if no data in the message, then it is a service pin message response
                if (ByteAt(receivedData, 1) == 00)
                {
                    // The notice is addressed to "<machine>\<driver>\<interface>", naming the
                    // interface that reported it.
                    RemoteCommand rc = new RemoteCommand(Environment.MachineName, string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", Environment.MachineName, DriverName, sender.DeviceName), "LocalServicePin", String.Empty, "SingleNode", "");
                    mSocket.Send(rc.ToStream());
                    return;
                }

                // Bits 0x30 of byte 3 mark a completion frame. When the length field (low six bits
                // of byte 5) is 1, node comes from byte 6 and subnet from byte 9. Otherwise both
                // stay 0, and only a domain-0 completion can find its device.
                if ((ByteAt(receivedData, 3) & 48) > 0) // received a new domain flag bit
                {
                    isMsgCompleted = true;
                    int len = ByteAt(receivedData, 5) & 0x3f;
                    if (len == 1)
                    {
                        node = (byte)(ByteAt(receivedData, 6) & 127);
                        subnet = ByteAt(receivedData, 9);
                    }
                    domainIndex = (ByteAt(receivedData, 6) & 128) > 0 ? 1 : 0;
                }
                else
                {
                    // Other layout-6 frames carry the address as layout 8 does and set est3150.
                    // That flag later suppresses ID requests for unknown senders and is passed to
                    // loaders.
                    subnet = ByteAt(receivedData, 6);
                    node = (byte)(ByteAt(receivedData, 7) & 127);
                    domainIndex = (ByteAt(receivedData, 7) & 128) > 0 ? 1 : 0;
                    est3150 = true;
                }
            }
            // Domain-0 frames resolve to the interface's CurrentDomain0Device and signal
            // Domain0MsgCompleted. Domain-1 frames look up the device by key subnet*256+node, e.g.
            // subnet 2, node 10 gives 522. Domain-1 frames with subnet or node 0 leave curDevice
            // null.
            LonDevice curDevice = null;
            if (domainIndex == 0)
            {
                curDevice = sender.CurrentDomain0Device;
                sender.Domain0MsgCompleted.Set();
            }
            else if (subnet != 0 && node != 0)
                sender.DeviceListBySubnetNode.TryGetValue(subnet * 256 + node, out curDevice);

            if (isMsgCompleted) // this is for return recognition of the est 3150 module
            {

                // A success raises the device's quality by one step, up to Excellent; a failure
                // lowers it by one step, down to Offline. Both rely on the enum ordering from
                // Offline to Excellent. Each registered loader is told of the result for that
                // device.
                if ((ByteAt(receivedData, 3) & (int)LonDriverConstants.CompletionType.MsgSucceeds) > 0)//handling of completion flags not neccessary 3150 gold donates completion
                {
                    if (curDevice != null)
                    {
                        if (curDevice.ConnectionQuality < ConnectionQuality.Excellent)
                            curDevice.ConnectionQuality++;

                        lock (mLoaderList)
                        {
                            foreach (BaseLonLoader curLoader in mLoaderList.Values)
                            {
                                curLoader.ProcessMessageCompletion(curDevice, true);
                            }
                        }
                    }
                }
                else if ((ByteAt(receivedData, 3) & (int)LonDriverConstants.CompletionType.MsgFails) > 0)//handling of failure flags not neccessary 3150 gold donates completion
                {
                    if (curDevice != null)
                    {
                        if (curDevice.ConnectionQuality > ConnectionQuality.Offline)
                            curDevice.ConnectionQuality--;

                        lock (mLoaderList)
                        {
                            foreach (BaseLonLoader curLoader in mLoaderList.Values)
                            {
                                curLoader.ProcessMessageCompletion(curDevice, false);
                            }
                        }
                    }

                    // During a search, a failed completion whose bytes 16 and 17 are 0x61 and 1
                    // ends this interface's search and moves on to the next queued interface.
                    if (sender.Searching && ByteAt(receivedData, 16) == 0x61 && ByteAt(receivedData, 17) == 1)
                    {
                        // reset anaylzer okay -> search again
                        sender.FinishSearch();
                        InitiateSearch();
                    }
                }
            }

            else
            {
                // A query-ID response during a search registers the sender if it is unknown. Bytes
                // 17 to 22 form the six-byte neuron ID, and bytes 23 to 30 the neuron string up to
                // the first zero. This gives names like "ABC S3 N5" and the ID
                // "<machine>\<driver>\<interface>\ABC S3 N5".
                if (sender.Searching && ByteAt(receivedData, 16) == 0x21) // query id response
                {
                    if (curDevice == null)
                    {
                        Byte[] neuronId = new Byte[6];
                        for (int i = 0; i < 6; i++)
                        {
                            neuronId[i] = ByteAt(receivedData, i + 17);
                        }
                        for (int i = 0; i < 8; i++)
                        {
                            if (ByteAt(receivedData, i + 17 + 6) == 0)
                                break;
                            collectedBytes.Add(receivedData[i + 17 + 6]);
                        }
                        string neuronString = Encoding.ASCII.GetString(collectedBytes.ToArray());
                        string deviceName = string.Format(CultureInfo.InvariantCulture, "{0} S{1} N{2}", neuronString, subnet, node);
                        curDevice = new LonDevice(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}\\{3}", Environment.MachineName, DriverName, sender.DeviceName, deviceName), deviceName, ConnectionType.LonDevice);
                        curDevice.Node = node;
                        curDevice.Subnet = subnet;
                        curDevice.NeuronString = neuronString;
                        curDevice.NeuronID = neuronId;

                        // Only responses with both subnet and node set are registered; Add throws
                        // if the key or ID is already present.
                        if (subnet != 0 && node != 0)
                        {
                            sender.DeviceListBySubnetNode.Add((subnet * 256) + node, curDevice);
                            sender.DeviceListByDeviceID.Add(curDevice.ID, curDevice);
                        }
                        else
                        {
                            // Responses without an address are counted. From the 21st onward, the
                            // interface is switched by broadcast and the device is stored under
                            // key 0xffff and under its ID, overwriting any earlier entry.
                            searchTimeOutForLonAnalyzer++;
                            if (searchTimeOutForLonAnalyzer > 20) // for lonanalyzer when there are no other nodes in the network		
                            {
                                // set driverMode offline for sending over the buildin transceiver
                                sender.SendModeOffBroadCast();
                                sender.DeviceListBySubnetNode[0xffff] = curDevice;
                                sender.DeviceListByDeviceID[curDevice.ID] = curDevice;
                            }
                        }
                    }
                    // Each response, known or new, is followed by a mode-off to that address and a
                    // fresh query-ID.
                    sender.SendModeOff(subnet, node);
                    sender.SendQueryID();
                }
                else if (curDevice != null) // if we can decode node then send data back
                {
                    // Frames from a known device count as a success for its quality. The payload
                    // starts at byte 16, its length is byte 4, and it is cut at the frame's end. A
                    // leading 0x3e is dropped and marks the reply as RCICommand. Loaders, if any,
                    // get the payload with 0x3e in front, even for binary replies.
                    if (curDevice.ConnectionQuality < ConnectionQuality.Excellent)
                        curDevice.ConnectionQuality++;

                    bool isRCIFilter = false;
                    Int16 i = 0;
                    if (ByteAt(receivedData, 16) == 0x3e)
                    {
                        i = 1;
                        isRCIFilter = true;
                    }
                    for (; i < ByteAt(receivedData, 4) && i + 16 < receivedData.Length; i++)
                    {
                        collectedBytes.Add(receivedData[i + 16]);
                    }
                    lock (mLoaderList)
                    {
                        if (mLoaderList.Count > 0)
                        {
                            // foreach loader - call
                            List<byte> messageCollector = new List<byte>();
                            messageCollector.Add(0x3e);
                            messageCollector.AddRange(collectedBytes);
                            foreach (BaseLonLoader curLoader in mLoaderList.Values)
                            {
                                curLoader.ProcessLonMessage(curDevice, messageCollector.ToArray(), est3150);
                            }
                        }
                    }

                    // The payload is forwarded as space-separated hex with the device ID as
                    // source, e.g. bytes 1 and 10 become "01 0A".
                    RemoteCommand returnValue = new RemoteCommand(Environment.MachineName, curDevice.ID, isRCIFilter?"RCICommand":"Binary", BitConverter.ToString(collectedBytes.ToArray()).Replace("-", " "), "SingleNode", "");
                    mSocket.Send(returnValue.ToStream());
                }
                else // for initial no returning messages - doing list
                {
                    // This handles an unknown sender that has an address. In domain 1, a 38-byte
                    // frame with 0x2d at byte 16 is taken as an ID reply and registers the device.
                    // Other domain-1 frames send an ID request and forward their payload under an
                    // "Unknown Device" address. Domain-0 frames here had no current domain-0
                    // device and are forwarded raw.
                    if (subnet > 0 && node > 0)
                    {
                        if (domainIndex == 1)
                        {
                            // A length of 38 guarantees that the neuron string bytes 30 to 37
                            // exist. The neuron ID is bytes 17 to 22, as in the search response,
                            // and Add throws if the address is already registered.
                            if (receivedData.Length == 38 && receivedData[16] == 0x2d)
                            {
                                Byte[] neuronId = new Byte[6];
                                for (int i = 0; i < 6; i++)
                                {
                                    neuronId[i] = receivedData[i + 17];
                                }
                                for (int i = 0; i < 8; i++)
                                {
                                    if (receivedData[i + 17 + 13] == 0)
                                        break;
                                    collectedBytes.Add(receivedData[i + 17 + 13]);
                                }
                                string neuronString = Encoding.ASCII.GetString(collectedBytes.ToArray());
                                string deviceName = string.Format(CultureInfo.InvariantCulture, "{0} S{1} N{2}", neuronString, subnet, node);
                                LonDevice newDevice = new LonDevice(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}\\{2}\\{3}", Environment.MachineName, DriverName, sender.DeviceName, deviceName), deviceName, ConnectionType.LonDevice);
                                newDevice.Node = node;
                                newDevice.Subnet = subnet;
                                newDevice.NeuronString = neuronString;
                                newDevice.NeuronID = neuronId;
                                sender.DeviceListBySubnetNode.Add((subnet * 256) + node, newDevice);
                                sender.DeviceListByDeviceID.Add(newDevice.ID, newDevice);
                            }
                            else
                            {
                                // Frames flagged est3150 get no ID request and are not forwarded.
                                if (!est3150)
                                {
                                    sender.SendIDRequest(subnet, node);
                                    bool isRCIFilter = false;
                                    Int16 i = 0;
                                    if (ByteAt(receivedData, 16) == 0x3e)
                                    {
                                        i = 1;
                                        isRCIFilter = true;
                                    }
                                    for (; i < ByteAt(receivedData, 4) && i + 16 < receivedData.Length; i++)
                                    {
                                        collectedBytes.Add(receivedData[i + 16]);
                                    }
                                    RemoteCommand returnValue = new RemoteCommand(Environment.MachineName, Environment.MachineName + "\\" + base.DriverName + "\\" + sender.DeviceName + "\\Unknown Device S" + subnet + " N" + node + "",
                                        isRCIFilter ? "RCICommand" : "Binary", BitConverter.ToString(collectedBytes.ToArray()).Replace("-", " "), "SingleNode", "");
                                    mSocket.Send(returnValue.ToStream());
                                }
                            }
                        }
                        else
                        {
                            // The whole raw frame, header included, is forwarded as LonBinary.
                            collectedBytes.AddRange(receivedData);
                            RemoteCommand rc = new RemoteCommand(Environment.MachineName, Environment.MachineName + "\\" + base.DriverName + "\\" + sender.DeviceName + "\\" + "Domain0 BinaryCommand", "LonBinary", BitConverter.ToString(collectedBytes.ToArray()).Replace("-", " "), "SingleNode", "");
                            mSocket.Send(rc.ToStream());
                        }
                    }
                    else
                    {
                        // Frames without an address carry the interface's own replies; the payload
                        // is cut the same way as for devices.
                        for (Int16 i = 0; i < ByteAt(receivedData, 4) && i + 16 < receivedData.Length; i++)
                        {
                            collectedBytes.Add(receivedData[i + 16]);
                        }
                        // While initializing, receivedData is replaced by the payload. A payload
                        // of more than 15 bytes that starts with 0x2a gives the interface its
                        // subnet (byte 7) and node (low seven bits of byte 8). Bytes 1 to 6 and 9
                        // to 15 are then compared with the expected values.
                        if (sender.Initializing)
                        {
                            receivedData = collectedBytes.ToArray();
                            if (receivedData.Length > 15 && receivedData[0] == 0x2a)
                            {
                                sender.Subnet = receivedData[7];
                                sender.Node = (byte)(receivedData[8] & 0x7f);
                                if (receivedData[1] != 0x55 ||
                                    receivedData[2] != 0 ||
                                    receivedData[3] != 0 ||
                                    receivedData[4] != 0 ||
                                    receivedData[5] != 0 ||
                                    receivedData[6] != 0 ||
                                    receivedData[9] != 1 ||
                                    receivedData[10] != 255 ||
                                    receivedData[11] != 255 ||
                                    receivedData[12] != 255 ||
                                    receivedData[13] != 255 ||
                                    receivedData[14] != 255 ||
                                    receivedData[15] != 255
                                    )
                                {
                                    // if this is not the standard address "BC random" !!!
                                    // because set to this memory address did not work we
                                    // set BC 0,0 (on invalid). due this and due the concatenation
                                    // of the service pin message we reset the status fields now
                                    receivedData[0] = 0x63; // this is correct
                                    receivedData[1] = 0x55; // BC random
                                    receivedData[2] = 0x00; // we need to reset all state fields because the service pin message did concatenate itself
                                    receivedData[3] = 0x00;
                                    receivedData[4] = 0x00;
                                    receivedData[5] = 0x00;
                                    receivedData[6] = 0x00;
                                    //
                                    receivedData[9] = 1; // select first memory address
                                    receivedData[10] = 0xff;
                                    receivedData[11] = 0xff;
                                    receivedData[12] = 0xff;
                                    receivedData[13] = 0xff;
                                    receivedData[14] = 0xff;
                                    receivedData[15] = 0xff;
                                    // The corrected bytes are sent back with a 1 inserted after
                                    // the first byte. The interface stays Initializing and waits
                                    // for its next answer.
                                    collectedBytes.Clear();
                                    collectedBytes.AddRange(receivedData);
                                    collectedBytes.Insert(1, (byte)1);
                                    sender.SendLocalInterfaceMessage(collectedBytes.ToArray());

                                }
                                else
                                {
                                    // A matching answer finishes this interface; when the last one
                                    // finishes, initialization ends and searching starts.
                                    sender.Initializing = false;
                                    mInitializing--;
                                    if (mInitializing == 0)
                                    {
                                        mIsInitializing = false;
                                        InitiateSearch();
                                    }
                                }
                            }
                            // A payload starting with 0x23 also finishes the interface. The 0x2a
                            // branch leaves byte 0 as 0x2a or 0x63, so one answer is never counted
                            // twice.
                            if (receivedData.Length > 0 && receivedData[0] == 0x23)
                            {
                                sender.Initializing = false;
                                mInitializing--;
                                if (mInitializing == 0)
                                {
                                    mIsInitializing = false;
                                    InitiateSearch();
                                }
                            }
                        }
                        else
                        {
                            // After initialization, unaddressed payloads go out as LonBinary from
                            // the interface address.
                            RemoteCommand rc = new RemoteCommand(Environment.MachineName, Environment.MachineName + "\\" + base.DriverName + "\\" + sender.DeviceName, "LonBinary", BitConverter.ToString(collectedBytes.ToArray()).Replace("-", " "), "SingleNode", "");
                            mSocket.Send(rc.ToStream());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private static byte ByteAt(byte[] data, int index)
        {
            // Returns 0 for any index outside the array, so callers can read fixed offsets of
            // short frames without a length check.
            return index >= 0 && index < data.Length ? data[index] : (byte)0;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override object GetDriverInformation()
        {
            // No driver information is provided.
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="license"></param>
        public override void SetLicense(string license)
        {
        }

        public override void SetDriverInterface(string driverInterface)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public override bool IsLicensed
        {
            // Always reports licensed; SetLicense and SetDriverInterface do nothing.
            get { return true; }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Dispose()
        {
            // Stops the timer first, so no tick runs against interfaces being disposed here.
            // Unsubscribing with a newly created delegate works because delegates compare by
            // target and method. Loaders are disposed but left in mLoaderList.
            if (mTimeSyncTimer != null)
            {
                mTimeSyncTimer.Stop();
                mTimeSyncTimer.Dispose();
            }

            if (mLonInterfaces != null)
            {
                foreach (LonInterface curDevice in mLonInterfaces.Values)
                {
                    curDevice.mLonMessageReceived -= new LonInterface.LonMsgReceived(curDevice_mLonMessageReceived);
                    curDevice.Dispose();
                }
            }

            if (mLoaderList.Count > 0)
            {
                foreach (BaseLonLoader curLoader in mLoaderList.Values)
                {
                    curLoader.Dispose();
                }
            }
        }
    }
}
