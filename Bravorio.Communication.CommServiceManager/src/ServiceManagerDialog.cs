using System;
using System.Drawing;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.CommServiceManager.Properties;
using DevExpress.XtraEditors;

namespace Bravorio.Communication.CommServiceManager
{
  /// <summary>
  /// Shows the state of the service, read by Remoting from RemoteServerIP:RemoteServerPort, with its
  /// clients and their devices; a client with a LON configuration shows it below the list.
  /// </summary>
  internal class ServiceManagerDialog : XtraForm
  {
    private readonly TreeView mTreeView = new TreeView { Dock = DockStyle.Fill };
    private readonly InformationContainerControl mInformationContainerControl = new InformationContainerControl { Dock = DockStyle.Bottom, Height = 90, Visible = false };
    private readonly RciLonConfigDataControl mRciLonConfigDataControl = new RciLonConfigDataControl { Dock = DockStyle.Fill };
    private readonly SimpleButton mButtonClose = new SimpleButton { Dock = DockStyle.Bottom, Text = "Close", DialogResult = DialogResult.Cancel };
    private readonly IRemoteServer mRemoteServer;
    private string mClientName;

    public ServiceManagerDialog()
    {
      Text = Settings.Default.ServiceName;
      ClientSize = new Size(420, 360);
      StartPosition = FormStartPosition.CenterScreen;
      Controls.Add(mTreeView);
      Controls.Add(mInformationContainerControl);
      Controls.Add(mButtonClose);
      CancelButton = mButtonClose;
      mTreeView.AfterSelect += TreeView_AfterSelect;
      mRciLonConfigDataControl.CheckLicense += delegate
      {
        mRemoteServer.SetLicenseKey(DriverName, mRciLonConfigDataControl.GetEditedLicenseKey);
        UpdateData();
      };
      mRciLonConfigDataControl.LonInterfaceChanged += delegate(object sender, LonInterfaceChangedEventArgs e)
      {
        mRemoteServer.SetDriverInterface(DriverName, e.LonInterface.ToString());
        UpdateData();
      };

      mRemoteServer = (IRemoteServer)Activator.GetObject(typeof(IRemoteServer), string.Format("tcp://{0}:{1}/{2}",
        Settings.Default.RemoteServerIP, Settings.Default.RemoteServerPort, Constants.cServerRemotingId));
      UpdateData();
    }

    /// <summary>
    /// The driver is the last part of its client's name, e.g. LonDriver of "host\LonDriver".
    /// </summary>
    private string DriverName
    {
      get { return mClientName.Substring(mClientName.LastIndexOf('\\') + 1); }
    }

    /// <summary>
    /// Reads the service's data anew and selects the client selected before.
    /// </summary>
    private void UpdateData()
    {
      mTreeView.Nodes.Clear();
      try
      {
        // The proxy of the service, whose class this program does not know, gets the interface by
        // an explicit cast: Mono crashes on calls through a proxy that was never cast.
        IRemoteControlable data = (IRemoteControlable)(object)mRemoteServer.CommServiceData.ServiceData;
        mTreeView.Nodes.Add(mRemoteServer.ServerName);
        mTreeView.Nodes.Add(string.Format("Ports: {0} (clients), {1} (remote server)", data.CommServicePort, data.RemoteServerPort));
        mTreeView.Nodes.Add(string.Format("Started: {0}", data.ServiceStartTime));
        mTreeView.Nodes.Add(string.Format("Packets: {0} received, {1} transmitted", data.ReceivedPackets, data.TransmittedPackets));
        mTreeView.Nodes.Add(string.Format("Licensed: {0}", data.IsLicensed));
        TreeNode clients = mTreeView.Nodes.Add("Clients");
        foreach (ClientInformation client in data.ClientInformationList)
        {
          TreeNode node = clients.Nodes.Add(string.Format("{0} (port {1})", client.Name, client.Port));
          node.Tag = client;
          foreach (DeviceDescription device in client.ConnectedDevices)
          {
            node.Nodes.Add(string.Format("{0} {1}", device.DeviceID, device.Info));
          }
          if (client.Name == mClientName)
          {
            mTreeView.SelectedNode = node;
          }
        }
        mTreeView.ExpandAll();
      }
      catch (Exception ex) when (ex is SocketException || ex is RemotingException)
      {
        mTreeView.Nodes.Add(string.Format(Resources.Text_NotConnected, Settings.Default.RemoteServerIP, Settings.Default.RemoteServerPort));
      }
    }

    private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
      ClientInformation client = e.Node.Tag as ClientInformation;
      RciLonConfigData config = client == null ? null : client.Information as RciLonConfigData;
      if (config != null)
      {
        mClientName = client.Name;
        mRciLonConfigDataControl.Data = config;
      }
      mInformationContainerControl.InnerControl = config == null ? null : mRciLonConfigDataControl;
      mInformationContainerControl.Visible = config != null;
    }
  }
}
