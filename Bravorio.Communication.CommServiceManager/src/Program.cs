using System;
using System.Globalization;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Bravorio.Communication.CommServiceManager.Properties;
using DevExpress.XtraEditors;

namespace Bravorio.Communication.CommServiceManager
{
  static class Program
  {
    /// <summary>
    /// Shared by every instance of the program, so only the first one runs.
    /// </summary>
    private static readonly Guid cInstanceGuid = new Guid("6c1f3e52-8d0b-4f57-9a43-2b7e5d1c9f08");

    /// <summary>
    /// Puts the icon of the service named by the settings into the system tray.
    /// </summary>
    [STAThread]
    static void Main()
    {
      SingleInstance singleInstance = new SingleInstance(cInstanceGuid);
      if (singleInstance.IsRunning)
      {
        return;
      }
      using (singleInstance)
      {
        if (!string.IsNullOrEmpty(Settings.Default.Culture))
        {
          Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Culture);
        }
        Application.EnableVisualStyles();

        ServiceController serviceController = new ServiceController(Settings.Default.ServiceName);
        try
        {
          // The first status read throws for a service that is not installed; it is checked before
          // the tray icon is made.
          _ = serviceController.Status;
        }
        catch (InvalidOperationException)
        {
          XtraMessageBox.Show(string.Format(Resources.Message_ServerNotInstalled, Settings.Default.ServiceName),
            Resources.Caption_Information, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        using (new SystemTrayObserver(serviceController))
        {
          Application.Run();
        }
      }
    }
  }
}
