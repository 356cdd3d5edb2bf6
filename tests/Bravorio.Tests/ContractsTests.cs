/*
 * Checks the comma-separated string form of the LON and USB board configuration contracts, that a
 * BaseDriver disposes its socket when the server closes or resets the connection, and that
 * DriverList finds drivers by exact name. PlainDriver is a BaseDriver whose overrides do nothing
 * and which only exposes the protected socket for the check.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommService.Contracts;
using Bravorio.Communication.LonDriverModule;
using Xunit;

namespace Bravorio.Tests
{
    public class ContractsTests
    {
        [Fact]
        public void RciLonConfigDataStrings()
        {
            var data = new RciLonConfigData(LonInterfaceType.XLONUSB, "04A2", "KEY", true);
            Assert.Equal("04A2,KEY,XLONUSB", data.GetDataString());

            var read = new RciLonConfigData();
            // The interface type is read back from its number as well as its name, and the fourth
            // constructor argument, which the string does not carry, does not stop the two objects
            // from comparing equal; the number 6 gives SNI210 and makes them differ.
            read.SetDataFromString("04A2,KEY,5");
            Assert.Equal(data, read);
            Assert.Equal(data.GetHashCode(), read.GetHashCode());
            read.SetDataFromString("04A2,KEY,6");
            Assert.Equal(LonInterfaceType.SNI210, read.LonInterface);
            Assert.NotEqual(data, read);
            read.SetDataFromString(data.GetDataString());
            Assert.Equal(data, read);
        }

        [Fact]
        public void UsbBoardConfigDataStrings()
        {
            Assert.Equal("3,True", new UsbBoardConfigData("3", true).GetDataString());
            var data = new UsbBoardConfigData();
            data.SetDataFromString("7,True");
            Assert.Equal("7", data.CardAddress);
            Assert.True(data.IsCardConnected);
            // Text such as yes, rather than True, reads as not connected.
            data.SetDataFromString("8,yes");
            Assert.False(data.IsCardConnected);
        }

        class PlainDriver : BaseDriver
        {
            public PlainDriver() : base("Plain") { }
            public Socket Socket { get { return mSocket; } }
            protected override void ProcessData(RemoteCommand command) { }
            protected override void DriverThreadMethod() { }
            protected override void StartCommunication() { }
        }

        /// <summary>
        /// Available is never negative on a live socket, so this returns true only when the call
        /// throws ObjectDisposedException; a SocketException counts as still open.
        /// </summary>
        static bool IsClosed(Socket socket)
        {
            try { return socket.Available < 0; }
            catch (ObjectDisposedException) { return true; }
            catch (SocketException) { return false; }
        }

        [Fact]
        public void BaseDriverClosesSocketWhenServerEndsOrResetsConnection()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // Runs once with an orderly close and once with a zero-timeout linger, which makes
                // Close reset the connection instead.
                foreach (bool reset in new[] { false, true })
                {
                    var driver = new PlainDriver();
                    driver.StartCommunication((IPEndPoint)listener.LocalEndpoint);
                    Socket server = listener.AcceptSocket();
                    if (reset)
                        server.LingerState = new LingerOption(true, 0);
                    server.Close();
                    try
                    {
                        // The driver has up to five seconds to notice the end of the connection
                        // and dispose its socket.
                        Assert.True(SpinWait.SpinUntil(() => IsClosed(driver.Socket), 5000), reset ? "reset" : "closed");
                    }
                    finally
                    {
                        driver.StopCommunication();
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void DriverListFindsDriverByExactName()
        {
            var list = new DriverList { new LonDriver(), new LonDriver { DriverName = "Second" } };
            Assert.Same(list[1], list["Second"]);
            Assert.Same(list[0], list["LonDriver"]);
            // The lookup is case-sensitive: the lower-case name finds nothing and gives null
            // rather than throwing.
            Assert.Null(list["londriver"]);
        }
    }
}
