/*
 * Tests the tray manager parts: the system tray observer driving the stub ServiceController (the
 * extern alias picks the stub's System.ServiceProcess), the manager dialog reading a running
 * service over the remote port, the LON config control, and the single-instance guard. Private
 * controls are reached through reflection by field name, so renaming those fields breaks the
 * tests.
 */
extern alias stub;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Bravorio.Communication.CommService;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.CommServiceManager;
using DevExpress.XtraEditors;
using stub::System.ServiceProcess;
using Xunit;
using TraySettings = Bravorio.Communication.CommServiceManager.Properties.Settings;

namespace Bravorio.Tests
{
    public class CommServiceManagerTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture mFixture;

        public CommServiceManagerTests(ServiceFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// GetField gives null for an unknown name, so a wrong field name ends in a
        /// NullReferenceException rather than an assertion failure.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void StartAndStopFollowTheServiceState()
        {
            // a service name of the test's own, so its lock file is not that of a service run by hand
            const string name = "BravorioTrayTest";
            // The stub resolves a service's exe from <name>_EXE. Any existing file makes the
            // service known, so Status reports Stopped instead of throwing.
            Environment.SetEnvironmentVariable(name + "_EXE", typeof(Service).Assembly.Location);
            using (var observer = new SystemTrayObserver(new ServiceController(name)))
            {
                var start = Field<ToolStripMenuItem>(observer, "mToolStripMenuItemStart");
                var stop = Field<ToolStripMenuItem>(observer, "mToolStripMenuItemStop");
                var menu = Field<ContextMenuStrip>(observer, "mContextMenuStrip");
                // No lock file exists yet, so the service is stopped: only Start is enabled.
                Assert.True(start.Enabled && !stop.Enabled);

                foreach (ToolStripMenuItem item in new[] { start, stop })
                {
                    // The items are taken in order: Start while stopped, then Stop while running.
                    bool wasStopped = item == start;
                    // as a click on the item in the icon's menu (Mono's PerformClick does not reach the menu)
                    typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(item) });
                    // Polls for up to 200 × 50 ms = 10 s, making the observer refresh its items,
                    // until Start's enabled state flips.
                    for (int i = 0; i < 200 && start.Enabled == wasStopped; i++)
                    {
                        Thread.Sleep(50);
                        observer.UpdateIconAndControlItems();
                    }
                    // After Start, only Stop is enabled; after Stop, only Start.
                    Assert.True(start.Enabled != wasStopped && stop.Enabled == wasStopped);
                }
                // Mono's tray icon finalizer needs the X connection, which is gone when the domain unloads.
                GC.SuppressFinalize(Field<NotifyIcon>(observer, "mNotifyIcon"));
            }
        }

        [Fact]
        public void DialogShowsTheDataOfTheRunningService()
        {
            // A raw client that stays connected while both dialogs are built, so the first dialog
            // has a client to list.
            using (var client = RawClient.Connect(RawClient.ServiceName + "\\TrayDrv"))
            {
                // The dialog reads the port when constructed, as the assertions run right after
                // it.
                TraySettings.Default["RemoteServerPort"] = mFixture.RemotePort.ToString();
                using (var dialog = new ServiceManagerDialog())
                {
                    // Flattens the tree into the texts of the roots, each followed by its direct
                    // children; deeper levels are left out.
                    string[] lines = dialog.Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>()
                        .SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).Select(n => n.Text).ToArray();
                    Assert.Equal("TestServer", lines[0]);
                    Assert.Contains(lines, l => l.StartsWith(RawClient.ServiceName + "\\TrayDrv (port "));
                }

                // A free port with nothing listening, so the dialog's first node reports the
                // failed connection.
                TraySettings.Default["RemoteServerPort"] = ServiceFixture.FreePort().ToString();
                using (var dialog = new ServiceManagerDialog())
                {
                    Assert.StartsWith("Not connected to: 127.0.0.1!", dialog.Controls.OfType<TreeView>().Single().Nodes[0].Text);
                }
            }
        }

        [Fact]
        public void LonConfigShowsWrongInterfaceAndLocksALicensedKey()
        {
            using (var control = new RciLonConfigDataControl())
            {
                var neuronId = Field<LabelControl>(control, "mLabelControlNeuronId");
                var key = Field<TextEdit>(control, "mTextEditLicenseKey");

                // An empty neuron ID with the last flag set shows "wrong interface" and leaves the
                // key empty.
                control.Data = new RciLonConfigData(LonInterfaceType.XLONUSB, string.Empty, "K1", true);
                Assert.Equal("wrong interface", neuronId.Text);
                Assert.Equal(string.Empty, key.Text);

                // With a neuron ID and the flag cleared, the ID is shown and the key stays
                // editable.
                control.Data = new RciLonConfigData(LonInterfaceType.XLONUSB, "0102030405", "K2", false);
                Assert.Equal("0102030405", neuronId.Text);
                Assert.False(key.Properties.ReadOnly);

                // The same ID with the flag set makes the key read-only.
                control.Data = new RciLonConfigData(LonInterfaceType.XLONUSB, "0102030405", "K3", true);
                Assert.True(key.Properties.ReadOnly);
            }
        }

        [Fact]
        public void SingleInstanceRefusesASecondInstance()
        {
            // A fresh GUID, so no other run shares the guard's name.
            Guid guid = Guid.NewGuid();
            using (var first = new SingleInstance(guid))
            {
                // The first instance finds no other one running.
                Assert.False(first.IsRunning);
                bool secondRunning = false;
                Exception disposeError = null;
                // The second instance is created, checked and disposed on its own thread, separate
                // from the first instance's thread.
                var thread = new Thread(() =>
                {
                    var second = new SingleInstance(guid);
                    secondRunning = second.IsRunning;
                    // the instance that did not get the mutex is disposed without error
                    disposeError = Record.Exception(() => second.Dispose());
                });
                thread.Start();
                thread.Join();
                Assert.True(secondRunning);
                Assert.Null(disposeError);
            }
        }
    }
}
