/*
 * Keeps a notification-area icon and its context menu in step with one Windows service. The
 * constructor takes a ServiceController and applies its status once. It then starts a one-second
 * UI timer; on each tick the controller is refreshed, and when the status has changed the icon is
 * updated, the Start and Stop items are enabled or disabled, and a balloon names the new status.
 * Menu clicks start or stop the service, open the manager or about dialog through
 * CommServiceManager.Instance, or, after a yes/no prompt, hide the icon and end the thread's
 * message loop. The last status seen, held in mServiceStatus, is the shared state that decides
 * whether anything is redrawn.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Resources;
using Bravorio.Communication.CommServiceManager.Properties;
using System.Drawing;
using System.Drawing.Drawing2D;
using Bravorio.Utilities.Drawing;
using DevExpress.XtraEditors;

namespace Bravorio.Communication.CommServiceManager
{
    /// <summary>
    /// Menu state for UpdateServiceControlItem: Started leaves only Stop enabled, Stopped leaves
    /// only Start enabled, and Disabled enables neither.
    /// </summary>
    internal enum ServiceControlAction
    {
        Started,
        Stopped,
        Disabled
    }

    public partial class SystemTrayObserver : Component
    {
        /// <summary>
        /// Balloon timeout in milliseconds, passed to ShowBalloonTip.
        /// </summary>
        private const int cToolTipShowTime = 1000;
        private ServiceController mServiceController;
        /// <summary>
        /// Last status acted on. It starts at the enum default of zero, which matches no
        /// ServiceControllerStatus member (they begin at Stopped = 1), so the first
        /// UpdateServiceStatus call always treats the status as changed and sets the icon and menu.
        /// </summary>
        private ServiceControllerStatus mServiceStatus;
        /// <summary>
        /// Made once each on first use, as every GetHicon call makes a native icon handle that is
        /// never freed.
        /// </summary>
        private Icon mIconRunning;
        private Icon mIconStopped;

        #region Controls definitions

        private NotifyIcon mNotifyIcon;
        private ContextMenuStrip mContextMenuStrip;
        private ToolStripMenuItem mToolStripMenuItemAbout;
        private ToolStripSeparator mToolStripSeparator1;
        private ToolStripMenuItem mToolStripMenuItemStatus;
        private ToolStripMenuItem mToolStripMenuItemStart;
        private ToolStripMenuItem mToolStripMenuItemStop;
        private Timer mTimer;
        private ToolStripSeparator mToolStripSeparator3;
        private ToolStripMenuItem mToolStripMenuItemShutDown;
        #endregion

        #region Constructors

        /// <summary>
        /// The controller is stored without a Refresh. Later status changes are picked up because
        /// each timer tick calls Refresh before comparing.
        /// </summary>
        public SystemTrayObserver(ServiceController serviceController)
        {
            InitializeComponent();

            mServiceController = serviceController;
            // Mostramos el estado.
            UpdateServiceStatus();
            // The timer polls the service, so icon and menu items follow its state.
            mTimer.Interval = 1000;
            // A Windows Forms timer raises Tick on the UI thread, so the handler may touch the
            // icon and menu items directly.
            mTimer.Tick += delegate { UpdateIconAndControlItems(); };
            mTimer.Start();
        }
        #endregion

        #region Events
        private void mNotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            CommServiceManager.Instance.OpenServiceManagerDialog();
        }

        /// <summary>
        /// Items are matched by reference against the fields; a click on a separator does nothing.
        /// </summary>
        private void mContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == mToolStripMenuItemStatus)
            {
                CommServiceManager.Instance.OpenServiceManagerDialog();
            }
            else if (e.ClickedItem == mToolStripMenuItemStart)
            {
                StartService();
            }
            else if (e.ClickedItem == mToolStripMenuItemStop)
            {
                StopService();
            }
            else if (e.ClickedItem == mToolStripMenuItemShutDown)
            {
                // Shutdown goes ahead only on Yes; No leaves the tray icon running.
                if (XtraMessageBox.Show(
                    Bravorio.Communication.CommServiceManager.Properties.Resources.Message_CloseApplication,
                    Bravorio.Communication.CommServiceManager.Properties.Resources.Caption_CloseApplication,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question
                    ) 
                    == DialogResult.Yes)
                {
                    FinishAll();
                }
            }
            else if (e.ClickedItem == mToolStripMenuItemAbout)
            {
                CommServiceManager.Instance.ShowAboutDialog();
            }
        }
     
        private void FinishAll()
        {
            // Hiding the icon first removes it from the notification area at once; otherwise it
            // can stay drawn after exit until the pointer passes over it.
            mNotifyIcon.Visible = false;

            // Ends the message loop of the current thread only; the service itself is not stopped.
            Application.ExitThread();
        }

        #endregion

        #region Methods

        #region Service Handling methods
      

        /// <summary>
        /// This method checks the current status of the service and, in case of a status change,
        /// it updates the appereance of the buttons.
        /// </summary>
        private void UpdateServiceStatus()
        {
            // Check status of service and update appearance of the buttons
            if (mServiceStatus != mServiceController.Status)
            {
                // The new status is stored for every value, but only Running and Stopped change
                // the icon and menu, so pending states keep the previous icon and items. For
                // example, in Stopped → StartPending → Running the items flip only at Running.
                mServiceStatus = mServiceController.Status;
                switch (mServiceStatus)
                {
                    case ServiceControllerStatus.Running:
                        UpdateServiceControlItem(ServiceControlAction.Started);
                        UpdateNotifyIconStatus(mServiceStatus);
                        break;
                    case ServiceControllerStatus.Stopped:
                        UpdateServiceControlItem(ServiceControlAction.Stopped);
                        UpdateNotifyIconStatus(mServiceStatus);
                        break;
                }
            }
        }
        
        public void UpdateIconAndControlItems()
        {
            if (mServiceController != null)
            {
                // ServiceController keeps Status cached until Refresh, so without this call every
                // tick would read the same value.
                mServiceController.Refresh();
                if (mServiceStatus != mServiceController.Status)
                {
                    // The comparison above must run before this call, which stores the new status.
                    // The balloon key is built from the status name; for example, StartPending
                    // looks up "Enum_ServiceControllerStatus_StartPending", and if that key is
                    // missing GetString yields null and the text ends in "''.".
                    UpdateServiceStatus();
                    ResourceManager resourceManager = new ResourceManager(typeof(Resources).FullName, typeof(Resources).Assembly);
                    mNotifyIcon.ShowBalloonTip(cToolTipShowTime,
                        Bravorio.Communication.CommServiceManager.Properties.Resources.Caption_Information,
                        String.Format("{0} '{1}'.",
                        mServiceController.DisplayName,
                        resourceManager.GetString("Enum_ServiceControllerStatus_" + mServiceController.Status)),
                        ToolTipIcon.Info);
                }
            }
        }

        private void UpdateNotifyIconStatus(ServiceControllerStatus status)
        {
            switch (status)
            {
                case ServiceControllerStatus.Running:
                    mNotifyIcon.Icon = mIconRunning ?? (mIconRunning = Icon.FromHandle(Resources.ServiceRunning_16.GetHicon()));
                    break;
                case ServiceControllerStatus.Paused:
                    // Unlike the other two icons, the paused icon is scaled from a 128-pixel
                    // bitmap to 16×16 on every call instead of being cached.
                    mNotifyIcon.Icon = IconHelper.ConvertBitmapToIcon(Bravorio.Communication.CommServiceManager.Properties.Resources.ServicePaused_128,
                        16, 16, InterpolationMode.HighQualityBicubic);
                    break;
                case ServiceControllerStatus.Stopped:
                    mNotifyIcon.Icon = mIconStopped ?? (mIconStopped = Icon.FromHandle(Resources.ServiceStopped_16.GetHicon()));
                    break;
            }
        }

        private void StartService()
        {
            if( mServiceController != null )
            {
                // Start is skipped while the service is already starting or running, so a repeated
                // click sends no second start request.
                if (mServiceController.Status != ServiceControllerStatus.StartPending &&
                    mServiceController.Status != ServiceControllerStatus.Running)
                {
                    mServiceController.Start();
                }
            }
        }

        private void StopService()
        {
            if( mServiceController != null )
            {
                // Stop is skipped while the service is already stopping or stopped, so a repeated
                // click sends no second stop request.
                if (mServiceController.Status != ServiceControllerStatus.StopPending &&
                    mServiceController.Status != ServiceControllerStatus.Stopped)
                {
                    mServiceController.Stop();
                }
            }
        }

        /// <summary>
        /// Enables or disables the start and stop menu items depending on the given action.
        /// </summary>
        /// <param name="action">Service control action that determines the state of the menu items.</param>
        private void UpdateServiceControlItem(ServiceControlAction action)
        {
            switch (action)
            {
                case ServiceControlAction.Started:
                    mToolStripMenuItemStart.Enabled = false;
                    mToolStripMenuItemStop.Enabled = true;
                    break;
                case ServiceControlAction.Stopped:
                    mToolStripMenuItemStart.Enabled = true;
                    mToolStripMenuItemStop.Enabled = false;
                    break;
                case ServiceControlAction.Disabled:
                    mToolStripMenuItemStart.Enabled = false;
                    mToolStripMenuItemStop.Enabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #endregion
    }
}
