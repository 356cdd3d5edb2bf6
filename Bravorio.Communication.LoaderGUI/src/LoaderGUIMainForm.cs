using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Bravorio.Communication.CommServiceClient.Contracts;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using System.Xml.Serialization;
using System.Reflection;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Bravorio.Communication.LoaderGUI
{
    public partial class LoaderGUIMainForm : XtraForm
    {
        /// <summary>
        /// instance of our loader object
        /// </summary>
        LoaderApplication LoaderApp;

        /// <summary>
        /// event container to carry active download object to registered
        ///  download panels
        /// </summary>
        public event EventHandler<DownloadObject> OnLoaderProgressChanged;

        /// <summary>
        /// list of available download object panels
        /// </summary>
        public List<DownloadObjectPanel> DownloadObjectPanels = new List<DownloadObjectPanel>();

        /// <summary>
        /// list of available download object tab pages
        /// </summary>
        public List<XtraTabPage> DownloadObjectTabPages = new List<XtraTabPage>();

        /// <summary>
        /// holds the selected devices; this is updated every time selections are made
        /// </summary>
        List<string> SelectedNodes = new List<string>();

        /// <summary>
        /// used to lock the changed event handler for the preventing multiple calls 
        /// </summary>
        bool SelectionChangedAllowed = true;

        /// <summary>
        /// constructor
        /// binds download object panels and binary table pages
        /// </summary>
        public LoaderGUIMainForm()
        {
            // InitializeComponent must run first, since the lists below reference the
            // designer-created panels and pages.
            InitializeComponent();
            // add download object panels
            DownloadObjectPanels.Add(downloadObjectPanel1);
            DownloadObjectPanels.Add(downloadObjectPanel2);
            DownloadObjectPanels.Add(downloadObjectPanel3);
            DownloadObjectPanels.Add(downloadObjectPanel4);
            DownloadObjectPanels.Add(downloadObjectPanel5);
            DownloadObjectPanels.Add(downloadObjectPanel6);

            // add tab pages
            DownloadObjectTabPages.Add(xtraTabPage1);
            DownloadObjectTabPages.Add(xtraTabPage2);
            DownloadObjectTabPages.Add(xtraTabPage3);
            DownloadObjectTabPages.Add(xtraTabPage4);
            DownloadObjectTabPages.Add(xtraTabPage5);
            DownloadObjectTabPages.Add(xtraTabPage6);

            // hide all tab pages until a descriptor is available
            DownloadObjectTabPages.ForEach(x => x.PageVisible = false);


            // register downloadpanels on our events
            DownloadObjectPanels.ForEach(x => x.OnStartDownload += OnStartDownload);
            DownloadObjectPanels.ForEach(x => x.OnAbortDownload += OnAbortDownload);
            // Each progress report is broadcast to all six panels. Every panel receives every
            // DownloadObject, whichever one it shows.
            DownloadObjectPanels.ForEach(x => this.OnLoaderProgressChanged += x.OnLoaderProgressChanged);

            // The status bar starts as Disconnected. SuperTip item 1 is the ToolTipItem added
            // after the title item in the designer, and its designer text is overwritten here.
            mBarStaticCSStatus.Glyph = Properties.Resources.error;
            (mBarStaticCSStatus.SuperTip.Items[1] as ToolTipItem).Text = "Disconnected";

            // create image list for device tree select image
            ImageList select = new ImageList();
            select.ColorDepth = ColorDepth.Depth32Bit;
            select.Images.Add("LME", Properties.Resources.LME);
            select.Images.Add("LME202", Properties.Resources.LME202);
            select.Images.Add("HS10", Properties.Resources.HS10);
            select.Images.Add("AZT", Properties.Resources.AZT);
            select.Images.Add("ACE", Properties.Resources.ACE);
            select.Images.Add("HS2550", Properties.Resources.HS25_50);
            select.Images.Add("LS10", Properties.Resources.LS10);
            select.Images.Add("LS10G2", Properties.Resources.LS10G2);
            select.Images.Add("ME931", Properties.Resources.ME931);
            select.Images.Add("MIT", Properties.Resources.MIT);
            select.Images.Add("MIT208", Properties.Resources.MIT208);
            select.Images.Add("PC", Properties.Resources.PC);
            select.Images.Add("SAD208", Properties.Resources.SAD208);
            select.Images.Add("SNI", Properties.Resources.SNI210);
            select.Images.Add("TAP", Properties.Resources.TAP);
            select.Images.Add("TEG", Properties.Resources.TEG);
            select.Images.Add("Unknown", Properties.Resources.UnknownNode);
            select.Images.Add("XLon", Properties.Resources.XLon);
            select.Images.Add("CU951", Properties.Resources.CU951);
            // Keys in this list are matched against each node's DeviceName in
            // mTreeListDevices_GetSelectImage.
            this.mTreeListDevices.SelectImageList = select;
            this.mTreeListDevices.GetSelectImage += mTreeListDevices_GetSelectImage;

            // create image list for device tree state image
            ImageList stateList = new ImageList();
            stateList.ColorDepth = ColorDepth.Depth32Bit;
            stateList.Images.Add("uptodate", Properties.Resources.check);
            stateList.Images.Add("old", Properties.Resources.warning);
            stateList.Images.Add("download", Properties.Resources.download);
            stateList.Images.Add("downloadAwaiting", Properties.Resources.downloadAwaiting);
            stateList.Images.Add("setupDownload", Properties.Resources.setupDevices);
            stateList.Images.Add("repeatingBlocks", Properties.Resources.repeateBlocks);
            stateList.Images.Add("programmingFlash", Properties.Resources.cpuFlash);
            stateList.Images.Add("downloadFailed", Properties.Resources.error);
            stateList.Images.Add("downloadSuccessfull", Properties.Resources.successfull);
            // Keys in this list are looked up by name in mTreeListDevices_GetStateImage. Renaming
            // a key here requires the matching change there.
            this.mTreeListDevices.StateImageList = stateList;
            this.mTreeListDevices.GetStateImage += mTreeListDevices_GetStateImage;

            // instantiate our loaderobject
            this.LoaderApp = new LoaderApplication();
            this.LoaderApp.DeviceListChanged += LoaderApp_DeviceListChanged;
            this.LoaderApp.DeviceDescriptorChanged += LoaderApp_DeviceDescriptorChanged;
            this.LoaderApp.LoaderProgressChanged += LoaderApp_LoaderProgressChanged;
            this.LoaderApp.CSStatusChanged += LoaderApp_CSStatusChanged;
            this.LoaderApp.WarningEvent += LoaderApp_WarningEvent;
            this.LoaderApp.ComponentSelectionChanged += LoaderApp_ComponentSelectionChanged;
            // This replaces the designer's binding source with the loader's device container.
            this.mTreeListDevices.DataSource = this.LoaderApp.DeviceContainer;

            // The title carries the version of the entry assembly.
            this.Text = "BRAVORIO Loader " + Assembly.GetEntryAssembly().GetName().Version;
        }


        #region EVENTS ---------------------------------------

        void mTreeListDevices_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            ImageList stateImages = (ImageList)mTreeListDevices.StateImageList;
            // GetValue returns a boxed value, so the cast needs NodeStatus to hold a
            // NodeStatusType. A status not listed in the switch leaves the node image index
            // unchanged.
            switch ((NodeStatusType) e.Node.GetValue("NodeStatus"))
            {
                case NodeStatusType.nsIdle:
                    // Only idle nodes show the up-to-date or old icon. Any active or finished
                    // download state takes precedence.
                    if ((bool) e.Node.GetValue("IsUpToDate"))
                    {
                        e.NodeImageIndex = stateImages.Images.IndexOfKey("uptodate");
                    }
                    else
                    {
                        e.NodeImageIndex = stateImages.Images.IndexOfKey("old");
                    }
                    break;
                case NodeStatusType.nsWaitingForDownload:
                    e.NodeImageIndex = stateImages.Images.IndexOfKey("downloadAwaiting");
                    break;
                case NodeStatusType.nsDownloading:
                    e.NodeImageIndex = stateImages.Images.IndexOfKey("download");
                    break;
                case NodeStatusType.nsSetUpDownload:
                    e.NodeImageIndex = stateImages.Images.IndexOfKey("setupDownload");
                    break;
                case NodeStatusType.nsRepeatingBlocks:
                    e.NodeImageIndex = stateImages.Images.IndexOfKey("repeatingBlocks");
                    break;
                case NodeStatusType.nsProgrammingFlash:
                    e.NodeImageIndex = stateImages.Images.IndexOfKey("programmingFlash");
                    break;
                case NodeStatusType.nsFailed:
                    e.NodeImageIndex = stateImages.Images.IndexOfKey("downloadFailed");
                    break;
                case NodeStatusType.nsSuccessfull:
                    e.NodeImageIndex = stateImages.Images.IndexOfKey("downloadSuccessfull");
                    break;
            }
        }

        void mTreeListDevices_GetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            string deviceName = (string) e.Node.GetValue("DeviceName");
            ImageList selectImages = (ImageList)this.mTreeListDevices.SelectImageList;

            // An exact match on DeviceName picks the image. Otherwise, names starting with SNI or
            // XLON fall back to the PC image, and anything else gets the Unknown image.
            if(selectImages.Images.ContainsKey(deviceName))
            {
                e.NodeImageIndex = selectImages.Images.IndexOfKey(
                    (string)e.Node.GetValue("DeviceName"));
            }
            else
            {
                if(deviceName.StartsWith("SNI") || deviceName.StartsWith("XLON"))
                {
                    e.NodeImageIndex = selectImages.Images.IndexOfKey("PC");                    
                }
                else
                {
                    e.NodeImageIndex = selectImages.Images.IndexOfKey("Unknown");
                }
            }
        }
        

        /// <summary>
        /// handles our modules event about changed connection status
        /// </summary>
        /// <param name="sender">loader core modules</param>
        /// <param name="e">new connection status</param>
        void LoaderApp_CSStatusChanged(object sender, ConnectionState e)
        {
            this.UpdateCSStatus(e);
        }

        /// <summary>
        /// handles our modules event about changes in download progress
        /// </summary>
        /// <param name="sender">loader core module</param>
        /// <param name="e">download object which reports progress</param>
        void LoaderApp_LoaderProgressChanged(object sender, DownloadObject e)
        {
            this.FireStatusChangedEvent(e);
        }

        /// <summary>
        /// handles our modules event about changes in the descriptor
        /// </summary>
        /// <param name="sender">loader core module</param>
        /// <param name="e">new descriptor object</param>
        void LoaderApp_DeviceDescriptorChanged(object sender, DeviceDescriptor e)
        {
            this.DeviceDescriptorChanged(e);
        }

        /// <summary>
        /// handles our modules event about changes in the component selection
        /// </summary>
        /// <param name="sender">loader core module</param>
        /// <param name="e">new descriptor object</param>
        void LoaderApp_ComponentSelectionChanged(object sender, DeviceDescriptor e)
        {
            this.ComponentSelectionChanged(e);
        }

        /// <summary>
        /// handles our modules event about changes in the device list
        /// </summary>
        /// <param name="sender">loader core module</param>
        /// <param name="e">LoaderDevice object that holds the list</param>
        void LoaderApp_DeviceListChanged(object sender, LoaderDeviceNode e)
        {
            this.UpdateDevicesTree();
        }


        /// <summary>
        /// handles our modules event of any warning to display
        /// </summary>
        /// <param name="sender">loader core module</param>
        /// <param name="e">warning text</param>
        void LoaderApp_WarningEvent(object sender, string e)
        {
            this.DisplayWarning(e);
        }

        /// <summary>
        /// calls back all download panels registered to our events
        /// whenever progress changes occur
        /// </summary>
        /// <param name="relevantDownload"></param>
        private void FireStatusChangedEvent(DownloadObject relevantDownload)
        {
            // The null check covers the case where no handler is subscribed.
            if (this.OnLoaderProgressChanged != null)
            {
                this.OnLoaderProgressChanged(this, relevantDownload);
            }
        }

        #endregion

        #region CALLBACKS ---------------------------------------

        /// <summary>
        /// callback that updates device list content every time update is requested
        /// </summary>
        private delegate void UpdateDevicesTreeCallBack();

        /// <summary>
        /// updates the device tree every time its requested 
        /// </summary>
        private void UpdateDevicesTree()
        {
            // LoaderApp events may be raised off the UI thread. Invoke re-runs this method on the
            // UI thread and blocks the caller until it returns. The same pattern is used in every
            // callback in this region.
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateDevicesTreeCallBack(UpdateDevicesTree));
                return;
            }
            this.mTreeListDevices.RefreshDataSource();
            // After a refresh, the first visible node is expanded. The count check avoids asking
            // for index 0 of an empty tree.
            if( mTreeListDevices.AllNodesCount>0)
            {
                mTreeListDevices.GetNodeByVisibleIndex(0).Expanded = true;
            }
        }


        /// <summary>
        /// callback that updates the communication module connection status
        /// </summary> 
        private delegate void UpdateCSStatusCallBack(ConnectionState status);

        /// <summary>
        /// updates the connection status indicator
        /// </summary>
        /// <param name="status">new connection status</param>
        private void UpdateCSStatus(ConnectionState status)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateCSStatusCallBack(UpdateCSStatus), new object[] {status});
                return;
            }
            if (status == ConnectionState.Connected)
            {
                // DriverStatus is read when the event is handled, not when it was raised. The
                // glyph therefore reflects the driver's state at that moment.
                switch (this.LoaderApp.DriverStatus)
                {
                    case DriverStatusType.dsInitializing:
                        mBarStaticCSStatus.Glyph = Properties.Resources.initializing;
                        (mBarStaticCSStatus.SuperTip.Items[1] as ToolTipItem).Text = "Initializing";
                        this.mTreeListDevices.Cursor = Cursors.WaitCursor;
                        break;
                    case DriverStatusType.dsSearching:
                        mBarStaticCSStatus.Glyph = Properties.Resources.find;
                        (mBarStaticCSStatus.SuperTip.Items[1] as ToolTipItem).Text = "Searching Devices";
                        this.mTreeListDevices.Cursor = Cursors.WaitCursor;
                        break;
                    case DriverStatusType.dsReady:
                        mBarStaticCSStatus.Glyph = Properties.Resources.check;
                        (mBarStaticCSStatus.SuperTip.Items[1] as ToolTipItem).Text = "Ready";
                        this.mTreeListDevices.Cursor = Cursors.Arrow;
                        break;
                    case DriverStatusType.dsDownloading:
                        mBarStaticCSStatus.Glyph = Properties.Resources.download;
                        (mBarStaticCSStatus.SuperTip.Items[1] as ToolTipItem).Text = "Downloading";
                        this.mTreeListDevices.Cursor = Cursors.Arrow;
                        break;
                    // An unknown driver status leaves the tree cursor as it was.
                    default:
                        mBarStaticCSStatus.Glyph = Properties.Resources.unknown;
                        (mBarStaticCSStatus.SuperTip.Items[1] as ToolTipItem).Text = "Unknown State";
                        break;
                }
            }
            else
            {
                mBarStaticCSStatus.Glyph = Properties.Resources.error;
                (mBarStaticCSStatus.SuperTip.Items[1] as ToolTipItem).Text = "Disconnected";
                this.mTreeListDevices.Cursor = Cursors.WaitCursor;
            }

            // Search and Refresh are enabled only while connected and the driver is ready. Every
            // other combination disables both buttons.
            if (status == ConnectionState.Connected
                    && this.LoaderApp.DriverStatus == DriverStatusType.dsReady)
            {
                this.mButtonSearch.Enabled = true;
                mButtonRefreshDevices.Enabled = true;
            }
            else
            {
                this.mButtonSearch.Enabled = false;
                this.mButtonRefreshDevices.Enabled = false;
            }

        }


        /// <summary>
        /// callback that displays the passed warning 
        /// </summary>
        /// <param name="warning">warning to display</param>
        private delegate void DisplayWarningCallBack(string warning);

        /// <summary>
        /// callback that updates descriptor based GUI components
        /// </summary>
        /// <param name="descriptor">new descriptor object</param>
        private delegate void DeviceDescriptorChangedCallBack(DeviceDescriptor descriptor);

        /// <summary>
        /// updates descriptor based GUI components
        /// </summary>
        /// <param name="descriptor"></param>
        private void DeviceDescriptorChanged(DeviceDescriptor descriptor)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new DeviceDescriptorChangedCallBack(DeviceDescriptorChanged), new object[] {descriptor});
                return;
            }
            // The bound of 6 matches the six panels and six tab pages added in the constructor.
            // Download objects beyond the sixth are never shown. A null descriptor hides all pages
            // and clears every panel.
            for (int i = 0; i < 6; i++)
            {
                DownloadObjectPanel panel = this.DownloadObjectPanels[i];
                XtraTabPage page = this.DownloadObjectTabPages[i];
                if (descriptor != null && descriptor.DownloadObjects.Count > i)
                {
                    DownloadObject downloadObject = descriptor.DownloadObjects[i];
                    panel.SetDownloadObject(downloadObject);
                    // The tab text is set to the ObjectID. ComponentSelectionChanged later passes
                    // this text on as the selected object type.
                    page.Text = downloadObject.ObjectID;
                    page.PageVisible = true;
                }
                else
                {
                    panel.SetDownloadObject(null);
                    page.PageVisible = false;
                }
            }
        }

        /// <summary>
        /// callback that updates the version names after a component selection change
        /// </summary>
        /// <param name="descriptor"></param>
        private delegate void ComponentSelectionChangedCallBack(DeviceDescriptor descriptor);


        /// <summary>
        /// updates the version names for the selected object type
        /// </summary>
        /// <param name="descriptor"></param>
        private void ComponentSelectionChanged(DeviceDescriptor descriptor)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ComponentSelectionChangedCallBack(ComponentSelectionChanged), new object[] { descriptor });
                return;
            }

            if (this.mTabControlObjectType.SelectedTabPage != null)
            {
                // The selected tab's Text is the ObjectID of the download object on that page, as
                // set in DeviceDescriptorChanged. The descriptor argument is not used here.
                LoaderApp.UpdateVersionNames(this.mTabControlObjectType.SelectedTabPage.Text, null);
            }
        }

        /// <summary>
        /// displays any text it is given in a message box
        /// </summary>
        /// <param name="warning">text to display</param>
        private void DisplayWarning(string warning)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new DisplayWarningCallBack(DisplayWarning), new object[] {warning});
                return;
            }
            // MessageBox.Show blocks this UI thread until closed. The Invoke caller waits that
            // long too.
            MessageBox.Show(warning, "WARNING", MessageBoxButtons.OK);
        }

        #endregion

        #region DEVICE LIST INTERACTION EVENT HANDLERS ---------------------------------------

        /// <summary>
        /// event handler for download object panel events
        /// </summary>
        /// <param name="sender">raising panel</param>
        /// <param name="e">panel download objekt</param>
        private void OnAbortDownload(object sender, DownloadObject e)
        {
            this.LoaderApp.AbortDownload(e);
        }

        /// <summary>
        /// event handler for download object panel events
        /// </summary>
        /// <param name="sender">raising panel</param>
        /// <param name="e">panel download objekt</param>
        private void OnStartDownload(object sender, DownloadObject e)
        {
            // This passes the form's own SelectedNodes list, which is cleared and refilled on
            // every selection change.
            this.LoaderApp.StartDownload(e, this.SelectedNodes);
        }

        /// <summary>
        /// selections made in device tree are handled here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeListDevices_SelectionChanged(object sender, EventArgs e)
        {
            // The flag blocks re-entry. Clearing Selected on nodes further down raises
            // SelectionChanged again, and without the flag that nested call would rebuild
            // SelectedNodes from a half-pruned selection. An empty selection is ignored, so
            // SelectedNodes and the caption keep their last values.
            if (this.SelectionChangedAllowed && mTreeListDevices.Selection.Count > 0)
            {
                this.SelectionChangedAllowed = false;

                // create selected node ID list
                this.SelectedNodes.Clear();
                
                // check if multiple devices of different type are selected, remove
                // selection if true
                string firstname = (string)mTreeListDevices.Selection[0].GetValue("DeviceName");
                if(mTreeListDevices.Selection.Count>1)
                {                    
                    var nodestoremove =new List<TreeListNode>();
                    foreach(TreeListNode node in mTreeListDevices.Selection)
                    {
                        // removes nodes of different name or groups
                        if(!((string)node.GetValue("DeviceName")).Equals(firstname) || (node.HasChildren))
                        {
                            nodestoremove.Add(node);
                        }
                    }
                    // Nodes are deselected only after the loop has finished. Changing Selected
                    // inside the foreach would alter the Selection collection while it is being
                    // enumerated.
                    nodestoremove.ForEach(x => { x.Selected = false;});
                 }
                // add all other as selected devices
                foreach (TreeListNode node in mTreeListDevices.Selection)
                {
                    this.SelectedNodes.Add((string)node.GetValue("DeviceID"));
                }

                // update caption
                this.mDeviceNameLabel.Text = firstname;

                this.panelControl1.ContentImage = GetDeviceImage(firstname);

                // process selection
                this.LoaderApp.SelectedDevicesChanged(this.SelectedNodes, firstname);

                this.SelectionChangedAllowed = true;
            }
        }

        /// <summary>
        /// This maps a device name to its 32x32 caption image using the same fallback rules as the
        /// tree's select image. Keep it in step with the select image list in the constructor. A
        /// name with no matching case and no known prefix always yields the UnknownNode image.
        /// </summary>
        private static Bitmap GetDeviceImage(string deviceName)
        {
            // prepare the device caption images
            Bitmap bitmap = null;

            switch (deviceName)
            {
                case "LME":
                    bitmap = Properties.Resources.LME_32x32;
                    break;
                case "LME202":
                    bitmap = Properties.Resources.LME202_32x32;
                    break;
                case "HS10":
                    bitmap = Properties.Resources.HS10_32x32;
                    break;
                case "AZT":
                    bitmap = Properties.Resources.AZT_32x32;
                    break;
                case "ACE":
                    bitmap = Properties.Resources.ACE_32x32;
                    break;
                case "HS2550":
                    bitmap = Properties.Resources.HS25_50_32x32;
                    break;
                case "LS10":
                    bitmap = Properties.Resources.LS10_32x32;
                    break;
                case "LS10G2":
                    bitmap = Properties.Resources.LS10G2_32x32;
                    break;
                case "ME931":
                    bitmap = Properties.Resources.ME931_32x32;
                    break;
                case "MIT":
                    bitmap = Properties.Resources.MIT_32x32;
                    break;
                case "MIT208":
                    bitmap = Properties.Resources.MIT208_32x32;
                    break;
                case "PC":
                    bitmap = Properties.Resources.PC_32x32;
                    break;
                case "SAD208":
                    bitmap = Properties.Resources.SAD208_32x32;
                    break;
                case "SNI":
                    bitmap = Properties.Resources.SNI210_32x32;
                    break;
                case "TAP":
                    bitmap = Properties.Resources.TAP_32x32;
                    break;
                case "TEG":
                    bitmap = Properties.Resources.TEG_32x32;
                    break;
                case "XLon":
                case "XLonUSB":
                    bitmap = Properties.Resources.XLon_32x32;
                    break;
                case "CU951":
                    bitmap = Properties.Resources.CU951_32x32;
                    break;
                default:
                    if (deviceName.StartsWith("SNI") || deviceName.StartsWith("XLON"))
                    {
                        bitmap = Properties.Resources.PC_32x32;
                    }
                    else
                    {
                        bitmap = Properties.Resources.UnknownNode_32x32;
                    }
                    break;
            }
            return bitmap;
        }



        /// <summary>
        /// forwards request to completely update the device list
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventargs</param>
        private void mRefreshDevices_Click(object sender, EventArgs e)
        {
            this.LoaderApp.RefreshDevicesList();
        }

        /// <summary>
        /// initiates a broadcast search of available devices
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mButtonSearch_Click(object sender, EventArgs e)
        {
            this.LoaderApp.InitiateSearch();
        }

        private void mTabControlObjectType_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            // The LoaderApp check is needed because the designer sets SelectedTabPage inside
            // InitializeComponent, before LoaderApp exists. That can raise this event early.
            if (this.mTabControlObjectType.SelectedTabPage != null && LoaderApp != null)
            {
                ComponentSelectionChanged(null);
            }
        }
        #endregion

    }
}
