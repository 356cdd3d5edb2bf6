namespace Bravorio.Communication.CommServiceManager {
    partial class SystemTrayObserver {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components= null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemTrayObserver));
            this.mNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.mContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mToolStripMenuItemStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.mToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mToolStripMenuItemStart = new System.Windows.Forms.ToolStripMenuItem();
            this.mToolStripMenuItemStop = new System.Windows.Forms.ToolStripMenuItem();
            this.mToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mToolStripMenuItemShutDown = new System.Windows.Forms.ToolStripMenuItem();
            this.mToolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.mTimer = new System.Windows.Forms.Timer(this.components);
            this.mContextMenuStrip.SuspendLayout();
            // 
            // mNotifyIcon
            // 
            resources.ApplyResources(this.mNotifyIcon, "mNotifyIcon");
            this.mNotifyIcon.ContextMenuStrip = this.mContextMenuStrip;
            this.mNotifyIcon.DoubleClick += new System.EventHandler(this.mNotifyIcon_DoubleClick);
            // 
            // mContextMenuStrip
            // 
            resources.ApplyResources(this.mContextMenuStrip, "mContextMenuStrip");
            this.mContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mToolStripMenuItemStatus,
            this.mToolStripSeparator3,
            this.mToolStripMenuItemStart,
            this.mToolStripMenuItemStop,
            this.mToolStripSeparator1,
            this.mToolStripMenuItemShutDown,
            this.mToolStripMenuItemAbout});
            this.mContextMenuStrip.Name = "mContextMenuStrip";
            this.mContextMenuStrip.ShowImageMargin = false;
            this.mContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mContextMenuStrip_ItemClicked);
            // 
            // mToolStripMenuItemStatus
            // 
            resources.ApplyResources(this.mToolStripMenuItemStatus, "mToolStripMenuItemStatus");
            this.mToolStripMenuItemStatus.Name = "mToolStripMenuItemStatus";
            // 
            // mToolStripSeparator3
            // 
            resources.ApplyResources(this.mToolStripSeparator3, "mToolStripSeparator3");
            this.mToolStripSeparator3.Name = "mToolStripSeparator3";
            // 
            // mToolStripMenuItemStart
            // 
            resources.ApplyResources(this.mToolStripMenuItemStart, "mToolStripMenuItemStart");
            this.mToolStripMenuItemStart.Name = "mToolStripMenuItemStart";
            // 
            // mToolStripMenuItemStop
            // 
            resources.ApplyResources(this.mToolStripMenuItemStop, "mToolStripMenuItemStop");
            this.mToolStripMenuItemStop.Name = "mToolStripMenuItemStop";
            // 
            // mToolStripSeparator1
            // 
            resources.ApplyResources(this.mToolStripSeparator1, "mToolStripSeparator1");
            this.mToolStripSeparator1.Name = "mToolStripSeparator1";
            // 
            // mToolStripMenuItemShutDown
            // 
            resources.ApplyResources(this.mToolStripMenuItemShutDown, "mToolStripMenuItemShutDown");
            this.mToolStripMenuItemShutDown.Name = "mToolStripMenuItemShutDown";
            // 
            // mToolStripMenuItemAbout
            // 
            resources.ApplyResources(this.mToolStripMenuItemAbout, "mToolStripMenuItemAbout");
            this.mToolStripMenuItemAbout.Name = "mToolStripMenuItemAbout";
            this.mContextMenuStrip.ResumeLayout(false);
        }

        #endregion
    }
}
