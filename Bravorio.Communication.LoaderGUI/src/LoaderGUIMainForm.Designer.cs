namespace Bravorio.Communication.LoaderGUI
{
    partial class LoaderGUIMainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoaderGUIMainForm));
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
            this.mTreeListDevices = new DevExpress.XtraTreeList.TreeList();
            this.colDeviceID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colDeviceName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colDeviceNameText = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colVersion = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colProgramName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colBuildDate = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colSubnet = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colNode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colParent = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colIsUpToDate = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colNodeStatus = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colComparer = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCount = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colKeys = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colValues = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.loaderDeviceNodeListBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.mButtonSearch = new DevExpress.XtraEditors.SimpleButton();
            this.mButtonRefreshDevices = new DevExpress.XtraEditors.SimpleButton();
            this.mTabControlObjectType = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.downloadObjectPanel1 = new DownloadObjectPanel();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.downloadObjectPanel2 = new DownloadObjectPanel();
            this.xtraTabPage3 = new DevExpress.XtraTab.XtraTabPage();
            this.downloadObjectPanel3 = new DownloadObjectPanel();
            this.xtraTabPage4 = new DevExpress.XtraTab.XtraTabPage();
            this.downloadObjectPanel4 = new DownloadObjectPanel();
            this.xtraTabPage5 = new DevExpress.XtraTab.XtraTabPage();
            this.downloadObjectPanel5 = new DownloadObjectPanel();
            this.xtraTabPage6 = new DevExpress.XtraTab.XtraTabPage();
            this.downloadObjectPanel6 = new DownloadObjectPanel();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.mDeviceNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.formAssistant1 = new DevExpress.XtraBars.FormAssistant();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.mBarStaticCSStatus = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mTreeListDevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loaderDeviceNodeListBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.xtraScrollableControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mTabControlObjectType)).BeginInit();
            this.mTabControlObjectType.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            this.xtraTabPage2.SuspendLayout();
            this.xtraTabPage3.SuspendLayout();
            this.xtraTabPage4.SuspendLayout();
            this.xtraTabPage5.SuspendLayout();
            this.xtraTabPage6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // mTreeListDevices
            // 
            this.mTreeListDevices.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colDeviceID,
            this.colDeviceName,
            this.colDeviceNameText,
            this.colVersion,
            this.colProgramName,
            this.colBuildDate,
            this.colSubnet,
            this.colNode,
            this.colParent,
            this.colIsUpToDate,
            this.colNodeStatus,
            this.colComparer,
            this.colCount,
            this.colKeys,
            this.colValues});
            this.mTreeListDevices.CustomizationFormBounds = new System.Drawing.Rectangle(1213, 586, 234, 209);
            this.mTreeListDevices.DataSource = this.loaderDeviceNodeListBindingSource;
            this.mTreeListDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mTreeListDevices.KeyFieldName = "DeviceID";
            this.mTreeListDevices.Location = new System.Drawing.Point(0, 0);
            this.mTreeListDevices.Name = "mTreeListDevices";
            this.mTreeListDevices.OptionsBehavior.PopulateServiceColumns = true;
            this.mTreeListDevices.OptionsSelection.MultiSelect = true;
            this.mTreeListDevices.Size = new System.Drawing.Size(583, 573);
            this.mTreeListDevices.TabIndex = 10;
            this.mTreeListDevices.SelectionChanged += new System.EventHandler(this.treeListDevices_SelectionChanged);
            // 
            // colDeviceID
            // 
            this.colDeviceID.Caption = "DeviceID";
            this.colDeviceID.FieldName = "DeviceID";
            this.colDeviceID.Name = "colDeviceID";
            this.colDeviceID.Width = 37;
            // 
            // colDeviceName
            // 
            this.colDeviceName.Caption = "DeviceName";
            this.colDeviceName.FieldName = "DeviceName";
            this.colDeviceName.Name = "colDeviceName";
            this.colDeviceName.Width = 20;
            // 
            // colDeviceNameText
            // 
            this.colDeviceNameText.Caption = "Device Name";
            this.colDeviceNameText.FieldName = "DeviceNameText";
            this.colDeviceNameText.Name = "colDeviceNameText";
            this.colDeviceNameText.OptionsColumn.AllowEdit = false;
            this.colDeviceNameText.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.colDeviceNameText.Visible = true;
            this.colDeviceNameText.VisibleIndex = 0;
            this.colDeviceNameText.Width = 169;
            // 
            // colVersion
            // 
            this.colVersion.Caption = "Version";
            this.colVersion.FieldName = "Version";
            this.colVersion.Name = "colVersion";
            this.colVersion.OptionsColumn.AllowEdit = false;
            this.colVersion.Visible = true;
            this.colVersion.VisibleIndex = 1;
            this.colVersion.Width = 73;
            // 
            // colProgramName
            // 
            this.colProgramName.Caption = "ProgramName";
            this.colProgramName.FieldName = "ProgramName";
            this.colProgramName.Name = "colProgramName";
            this.colProgramName.OptionsColumn.AllowEdit = false;
            this.colProgramName.Visible = true;
            this.colProgramName.VisibleIndex = 4;
            this.colProgramName.Width = 190;
            // 
            // colBuildDate
            // 
            this.colBuildDate.Caption = "BuildDate";
            this.colBuildDate.FieldName = "BuildDate";
            this.colBuildDate.Name = "colBuildDate";
            this.colBuildDate.OptionsColumn.AllowEdit = false;
            this.colBuildDate.Visible = true;
            this.colBuildDate.VisibleIndex = 5;
            this.colBuildDate.Width = 174;
            // 
            // colSubnet
            // 
            this.colSubnet.Caption = "Subnet";
            this.colSubnet.FieldName = "Subnet";
            this.colSubnet.Name = "colSubnet";
            this.colSubnet.OptionsColumn.AllowEdit = false;
            this.colSubnet.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.colSubnet.Visible = true;
            this.colSubnet.VisibleIndex = 2;
            this.colSubnet.Width = 70;
            // 
            // colNode
            // 
            this.colNode.Caption = "Node";
            this.colNode.FieldName = "Node";
            this.colNode.Name = "colNode";
            this.colNode.OptionsColumn.AllowEdit = false;
            this.colNode.Visible = true;
            this.colNode.VisibleIndex = 3;
            this.colNode.Width = 65;
            // 
            // colParent
            // 
            this.colParent.Caption = "Parent";
            this.colParent.FieldName = "Parent";
            this.colParent.Name = "colParent";
            this.colParent.Width = 37;
            // 
            // colIsUpToDate
            // 
            this.colIsUpToDate.Caption = "IsUpToDate";
            this.colIsUpToDate.FieldName = "IsUpToDate";
            this.colIsUpToDate.Name = "colIsUpToDate";
            this.colIsUpToDate.Width = 37;
            // 
            // colNodeStatus
            // 
            this.colNodeStatus.Caption = "NodeStatus";
            this.colNodeStatus.FieldName = "NodeStatus";
            this.colNodeStatus.Name = "colNodeStatus";
            this.colNodeStatus.Width = 38;
            // 
            // colComparer
            // 
            this.colComparer.FieldName = "Comparer";
            this.colComparer.Name = "colComparer";
            this.colComparer.OptionsColumn.ReadOnly = true;
            this.colComparer.Width = 38;
            // 
            // colCount
            // 
            this.colCount.FieldName = "Count";
            this.colCount.Name = "colCount";
            this.colCount.OptionsColumn.ReadOnly = true;
            this.colCount.Width = 38;
            // 
            // colKeys
            // 
            this.colKeys.FieldName = "Keys";
            this.colKeys.Name = "colKeys";
            this.colKeys.OptionsColumn.ReadOnly = true;
            this.colKeys.Width = 38;
            // 
            // colValues
            // 
            this.colValues.FieldName = "Values";
            this.colValues.Name = "colValues";
            this.colValues.OptionsColumn.ReadOnly = true;
            this.colValues.Width = 38;
            // 
            // loaderDeviceNodeListBindingSource
            // 
            this.loaderDeviceNodeListBindingSource.DataSource = typeof(LoaderDeviceNode);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.xtraScrollableControl1);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.mTabControlObjectType);
            this.splitContainerControl1.Panel2.Controls.Add(this.panelControl1);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(1247, 573);
            this.splitContainerControl1.SplitterPosition = 583;
            this.splitContainerControl1.TabIndex = 11;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // xtraScrollableControl1
            // 
            this.xtraScrollableControl1.Controls.Add(this.panelControl2);
            this.xtraScrollableControl1.Controls.Add(this.mTreeListDevices);
            this.xtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraScrollableControl1.Location = new System.Drawing.Point(0, 0);
            this.xtraScrollableControl1.Name = "xtraScrollableControl1";
            this.xtraScrollableControl1.Size = new System.Drawing.Size(583, 573);
            this.xtraScrollableControl1.TabIndex = 11;
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.mButtonSearch);
            this.panelControl2.Controls.Add(this.mButtonRefreshDevices);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl2.Location = new System.Drawing.Point(0, 541);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(583, 32);
            this.panelControl2.TabIndex = 11;
            // 
            // mButtonSearch
            // 
            this.mButtonSearch.Location = new System.Drawing.Point(476, 5);
            this.mButtonSearch.Name = "mButtonSearch";
            this.mButtonSearch.Size = new System.Drawing.Size(102, 23);
            this.mButtonSearch.TabIndex = 1;
            this.mButtonSearch.Text = "Search Devices";
            this.mButtonSearch.Click += new System.EventHandler(this.mButtonSearch_Click);
            // 
            // mButtonRefreshDevices
            // 
            this.mButtonRefreshDevices.Location = new System.Drawing.Point(5, 5);
            this.mButtonRefreshDevices.Name = "mButtonRefreshDevices";
            this.mButtonRefreshDevices.Size = new System.Drawing.Size(75, 23);
            this.mButtonRefreshDevices.TabIndex = 0;
            this.mButtonRefreshDevices.Text = "Refresh";
            this.mButtonRefreshDevices.Click += new System.EventHandler(this.mRefreshDevices_Click);
            // 
            // mTabControlObjectType
            // 
            this.mTabControlObjectType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mTabControlObjectType.Location = new System.Drawing.Point(0, 39);
            this.mTabControlObjectType.Name = "mTabControlObjectType";
            this.mTabControlObjectType.SelectedTabPage = this.xtraTabPage1;
            this.mTabControlObjectType.Size = new System.Drawing.Size(652, 534);
            this.mTabControlObjectType.TabIndex = 11;
            this.mTabControlObjectType.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2,
            this.xtraTabPage3,
            this.xtraTabPage4,
            this.xtraTabPage5,
            this.xtraTabPage6});
            this.mTabControlObjectType.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.mTabControlObjectType_SelectedPageChanged);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.downloadObjectPanel1);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(650, 509);
            this.xtraTabPage1.Text = "xtraTabPage1";
            // 
            // downloadObjectPanel1
            // 
            this.downloadObjectPanel1.CurrentDownloadObject = null;
            this.downloadObjectPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadObjectPanel1.Location = new System.Drawing.Point(0, 0);
            this.downloadObjectPanel1.Name = "downloadObjectPanel1";
            this.downloadObjectPanel1.Size = new System.Drawing.Size(650, 509);
            this.downloadObjectPanel1.TabIndex = 0;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.downloadObjectPanel2);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new System.Drawing.Size(650, 509);
            this.xtraTabPage2.Text = "xtraTabPage2";
            // 
            // downloadObjectPanel2
            // 
            this.downloadObjectPanel2.CurrentDownloadObject = null;
            this.downloadObjectPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadObjectPanel2.Location = new System.Drawing.Point(0, 0);
            this.downloadObjectPanel2.Name = "downloadObjectPanel2";
            this.downloadObjectPanel2.Size = new System.Drawing.Size(650, 509);
            this.downloadObjectPanel2.TabIndex = 0;
            // 
            // xtraTabPage3
            // 
            this.xtraTabPage3.Controls.Add(this.downloadObjectPanel3);
            this.xtraTabPage3.Name = "xtraTabPage3";
            this.xtraTabPage3.Size = new System.Drawing.Size(650, 509);
            this.xtraTabPage3.Text = "xtraTabPage3";
            // 
            // downloadObjectPanel3
            // 
            this.downloadObjectPanel3.CurrentDownloadObject = null;
            this.downloadObjectPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadObjectPanel3.Location = new System.Drawing.Point(0, 0);
            this.downloadObjectPanel3.Name = "downloadObjectPanel3";
            this.downloadObjectPanel3.Size = new System.Drawing.Size(650, 509);
            this.downloadObjectPanel3.TabIndex = 0;
            // 
            // xtraTabPage4
            // 
            this.xtraTabPage4.Controls.Add(this.downloadObjectPanel4);
            this.xtraTabPage4.Name = "xtraTabPage4";
            this.xtraTabPage4.Size = new System.Drawing.Size(650, 509);
            this.xtraTabPage4.Text = "xtraTabPage4";
            // 
            // downloadObjectPanel4
            // 
            this.downloadObjectPanel4.CurrentDownloadObject = null;
            this.downloadObjectPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadObjectPanel4.Location = new System.Drawing.Point(0, 0);
            this.downloadObjectPanel4.Name = "downloadObjectPanel4";
            this.downloadObjectPanel4.Size = new System.Drawing.Size(650, 509);
            this.downloadObjectPanel4.TabIndex = 0;
            // 
            // xtraTabPage5
            // 
            this.xtraTabPage5.Controls.Add(this.downloadObjectPanel5);
            this.xtraTabPage5.Name = "xtraTabPage5";
            this.xtraTabPage5.Size = new System.Drawing.Size(650, 509);
            this.xtraTabPage5.Text = "xtraTabPage5";
            // 
            // downloadObjectPanel5
            // 
            this.downloadObjectPanel5.CurrentDownloadObject = null;
            this.downloadObjectPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadObjectPanel5.Location = new System.Drawing.Point(0, 0);
            this.downloadObjectPanel5.Name = "downloadObjectPanel5";
            this.downloadObjectPanel5.Size = new System.Drawing.Size(650, 509);
            this.downloadObjectPanel5.TabIndex = 0;
            // 
            // xtraTabPage6
            // 
            this.xtraTabPage6.Controls.Add(this.downloadObjectPanel6);
            this.xtraTabPage6.Name = "xtraTabPage6";
            this.xtraTabPage6.Size = new System.Drawing.Size(650, 509);
            this.xtraTabPage6.Text = "xtraTabPage6";
            // 
            // downloadObjectPanel6
            // 
            this.downloadObjectPanel6.CurrentDownloadObject = null;
            this.downloadObjectPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadObjectPanel6.Location = new System.Drawing.Point(0, 0);
            this.downloadObjectPanel6.Name = "downloadObjectPanel6";
            this.downloadObjectPanel6.Size = new System.Drawing.Size(650, 509);
            this.downloadObjectPanel6.TabIndex = 0;
            // 
            // panelControl1
            // 
            this.panelControl1.ContentImageAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.panelControl1.Controls.Add(this.mDeviceNameLabel);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Padding = new System.Windows.Forms.Padding(40, 0, 0, 0);
            this.panelControl1.Size = new System.Drawing.Size(652, 39);
            this.panelControl1.TabIndex = 10;
            // 
            // mDeviceNameLabel
            // 
            this.mDeviceNameLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mDeviceNameLabel.Location = new System.Drawing.Point(45, 3);
            this.mDeviceNameLabel.Name = "mDeviceNameLabel";
            this.mDeviceNameLabel.Size = new System.Drawing.Size(0, 33);
            this.mDeviceNameLabel.TabIndex = 0;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar3});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.mBarStaticCSStatus});
            this.barManager1.MaxItemId = 1;
            this.barManager1.StatusBar = this.bar3;
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.mBarStaticCSStatus, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            // 
            // mBarStaticCSStatus
            // 
            this.mBarStaticCSStatus.Caption = "CS-Status";
            this.mBarStaticCSStatus.Glyph = ((System.Drawing.Image)(resources.GetObject("mBarStaticCSStatus.Glyph")));
            this.mBarStaticCSStatus.Id = 0;
            this.mBarStaticCSStatus.Name = "mBarStaticCSStatus";
            toolTipTitleItem1.Text = "CommService Connection Status";
            toolTipItem1.LeftIndent = 6;
            toolTipItem1.Text = "Connected";
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            this.mBarStaticCSStatus.SuperTip = superToolTip1;
            this.mBarStaticCSStatus.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(1247, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 573);
            this.barDockControlBottom.Size = new System.Drawing.Size(1247, 26);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 573);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1247, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 573);
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "Metropolis Dark";
            // 
            // LoaderGUIMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1247, 599);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LoaderGUIMainForm";
            this.Text = "BRAVORIO Loader";
            ((System.ComponentModel.ISupportInitialize)(this.mTreeListDevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loaderDeviceNodeListBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.xtraScrollableControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mTabControlObjectType)).EndInit();
            this.mTabControlObjectType.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.xtraTabPage2.ResumeLayout(false);
            this.xtraTabPage3.ResumeLayout(false);
            this.xtraTabPage4.ResumeLayout(false);
            this.xtraTabPage5.ResumeLayout(false);
            this.xtraTabPage6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraTreeList.TreeList mTreeListDevices;
        private System.Windows.Forms.BindingSource loaderDeviceNodeListBindingSource;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
        private DevExpress.XtraTab.XtraTabControl mTabControlObjectType;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.LabelControl mDeviceNameLabel;
        private DownloadObjectPanel downloadObjectPanel1;
        private DownloadObjectPanel downloadObjectPanel2;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage3;
        private DownloadObjectPanel downloadObjectPanel3;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage4;
        private DownloadObjectPanel downloadObjectPanel4;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage5;
        private DownloadObjectPanel downloadObjectPanel5;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage6;
        private DownloadObjectPanel downloadObjectPanel6;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.SimpleButton mButtonRefreshDevices;
        private DevExpress.XtraBars.FormAssistant formAssistant1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarStaticItem mBarStaticCSStatus;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.XtraEditors.SimpleButton mButtonSearch;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDeviceID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDeviceName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDeviceNameText;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colVersion;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colProgramName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colBuildDate;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colSubnet;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colNode;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colParent;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colIsUpToDate;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colNodeStatus;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colComparer;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCount;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colKeys;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colValues;
    }
}
