/*
 * Gives the tray icon one shared object that shows the service manager dialog or an about box
 * built from the application's product name and version.
 */
using System.Windows.Forms;
using Bravorio.Communication.CommServiceManager.Properties;
using DevExpress.XtraEditors;

namespace Bravorio.Communication.CommServiceManager
{
  /// <summary>
  /// Opens the dialogs of the tray icon.
  /// </summary>
  internal class CommServiceManager
  {
    private static readonly CommServiceManager sInstance = new CommServiceManager();

    public static CommServiceManager Instance
    {
      get { return sInstance; }
    }

    public void OpenServiceManagerDialog()
    {
      // The dialog is modal and is disposed as soon as ShowDialog returns.
      using (ServiceManagerDialog dialog = new ServiceManagerDialog())
      {
        dialog.ShowDialog();
      }
    }

    public void ShowAboutDialog()
    {
      XtraMessageBox.Show(string.Format("{0}\nVersion {1}", Application.ProductName, Application.ProductVersion),
        Resources.Caption_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
  }
}
