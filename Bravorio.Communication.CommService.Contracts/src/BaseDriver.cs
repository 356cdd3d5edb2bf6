/*
 * Base for drivers that talk to one endpoint over a single TCP socket and read it asynchronously.
 * StartCommunication(IPEndPoint) connects the socket, starts the first read, then calls the
 * subclass's parameterless StartCommunication. Each completed read is joined with any partial
 * command left from the previous read and split into whole commands; a trailing partial command is
 * kept for the next read. Commands that are not config messages and did not come from this
 * driver's communication id go to ProcessData. Reads keep chaining until the peer closes, a socket
 * error occurs, or StopCommunication closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;
using Bravorio.Communication.Common;
using static Bravorio.Communication.Common.RoutingTable;


namespace Bravorio.Communication.CommService.Contracts
{
   public abstract class BaseDriver : IDriver
   {

      #region Declarations

      /// <summary>
      /// One logger for the whole class, named after the declaring type.
      /// </summary>
      private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      protected Socket mSocket;
      private IPEndPoint mIpEndPoint;
      protected string mDriverName;

      /// <summary>
      /// Bytes of a command cut off at the end of a read, waiting for the rest; null when nothing
      /// is pending.
      /// </summary>
      private byte[] mIncompleteData;
      protected System.Collections.Generic.Dictionary<string, RoutingTableRow> mRoutingTable;

      protected System.Collections.Generic.Dictionary<int, RoutingTableRow> mRoutingTableSubnetNode;
      /// <summary>
      /// Created on the first WaitForData call and reused for every later read.
      /// </summary>
      protected AsyncCallback mClientCallBack;
      /// <summary>
      /// A single receive buffer reused by every read. It is also passed as the async state, so
      /// OnDataReceived copies the received bytes out of it before starting the next read.
      /// </summary>
      private byte[] mDataBuffer;
      protected Thread mDriverThread;
      /// <summary>
      /// Commands whose LogicalSource equals this id are dropped in OnDataReceived.
      /// </summary>
      private string mCommunicationId;
      #endregion Declarations


      #region Methods

      #region Constructors

      public BaseDriver(string communicationId)
      {
         mCommunicationId = communicationId;
         mRoutingTable = new System.Collections.Generic.Dictionary<string, RoutingTableRow>();
         mRoutingTableSubnetNode = new System.Collections.Generic.Dictionary<int, RoutingTableRow>();
      }

      #endregion Constructors


      #region Socket and Communication Handling
      #region Event Handler

      /// <summary>
      /// Runs on an I/O thread for each completed read and re-arms the next read until the peer
      /// closes the connection or a read fails, so ProcessData must not block for long.
      /// </summary>
      private void OnDataReceived(IAsyncResult asyn)
      {
         try
         {
            var state = (byte[])asyn.AsyncState;
            int noOfReceivedBytes = mSocket.EndReceive(asyn);
            // The copy is needed because the next BeginReceive writes into the same buffer.
            var data = new byte[noOfReceivedBytes];
            Buffer.BlockCopy(state, 0, data, 0, noOfReceivedBytes);

            // A zero-byte read means the peer closed the connection; the socket is closed and no
            // further read is started.
            if (data.Length != 0)
            {
               byte[] tmpData = data;
               // Prepends the leftover bytes. For example, 3 pending bytes plus 10 new ones give a
               // 13-byte array with the old bytes first.
               if (mIncompleteData != null)
               {
                  tmpData = new byte[mIncompleteData.Length + data.Length];
                  mIncompleteData.CopyTo(tmpData, 0);
                  data.CopyTo(tmpData, mIncompleteData.Length);
                  mIncompleteData = null;
               }

               byte[] incompleteData;
               byte[][] datagrams = RemoteCommand.CommandsFromStream(tmpData, out incompleteData);

               // mIncompleteData was already reset to null above, so an empty remainder leaves
               // nothing pending.
               if (incompleteData.Length > 0)
               {
                  mIncompleteData = incompleteData;
               }

               foreach (byte[] datagram in datagrams)
               {
                  RemoteCommand command = RemoteCommand.FromStream(datagram);

                  // Datagrams that yield no command are skipped.
                  if (command != null && !command.LogicalSource.Equals(mCommunicationId))
                  {
                     switch (command.Command)
                     {
                        case RemoteCommand.CommandType.cConfig://do not pass on config messages
                           break;
                        default:
                           ProcessData(command);
                           break;
                     }
                  }
               }
            }
            else
            {
               mSocket.Close();
               return;
            }
            // The next read starts only after every command from this read has been handled, so
            // commands are processed in order, one read at a time.
            WaitForData(mSocket);
         }
         catch (ObjectDisposedException)
         {
            // Reached when the socket was closed while a read was pending, for example by
            // StopCommunication. No new read is started.
            if (sLog.IsDebugEnabled)
            {
               sLog.Debug("OnDataReceived: Socket has been closed.");
            }

         }
         catch (SocketException se)
         {

            // On a socket error the failure is logged and the socket closed, which ends the read
            // chain.
            if (sLog.IsErrorEnabled)
            {
               sLog.ErrorFormat("{0}: '{1}'", mDriverName, se.Message);
            }
            mSocket.Close();
         }
      }


      #endregion Event Handler


      #region Private Functions

      private void OpenSocket()
      {
         // IPv4 TCP only.
         mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
         try
         {
            mSocket.Connect(mIpEndPoint);
         }
         catch
         {
            // If the connection fails, the socket is closed and the exception goes up to the
            // caller of StartCommunication.
            mSocket.Close();
            throw;
         }
         // The buffer is allocated only after a successful connect, just before the first read.
         mDataBuffer = new byte[CommunicationConstants.cBufferSize];
         WaitForData(mSocket);
      }

      private void WaitForData(Socket soc)
      {
         try
         {
            if (mClientCallBack == null)
            {
               mClientCallBack = new AsyncCallback(OnDataReceived);
            }
            // A read that cannot start closes the socket; the SocketException is not passed on.
            mSocket.BeginReceive(mDataBuffer, 0, mDataBuffer.Length, SocketFlags.None, mClientCallBack, mDataBuffer);

         }
         catch (SocketException)
         {
            mSocket.Close();
         }
      }
      #endregion Private Functions

      #endregion Socket and Communication Handling

      #region Protected Functions

      protected abstract void ProcessData(RemoteCommand command);

      #endregion Protected Functions


      #region IDriver Implementation

      public void StartCommunication(IPEndPoint ipEndPoint)
      {
         mIpEndPoint = ipEndPoint;
         // If OpenSocket throws, the subclass's StartCommunication is never called.
         OpenSocket();
         if (sLog.IsDebugEnabled)
         {
            sLog.DebugFormat("{0}-Socket to socketServer connected.", mDriverName);
         }

         StartCommunication();

      }
      public virtual void SearchDevices()
      {
      }
      public virtual void ClearDeviceList()
      {

      }

      /// <summary>
      /// Waits up to 1000 ms for the driver thread and aborts it if it is still running. Closing
      /// the socket afterwards ends any pending read through the handlers in OnDataReceived.
      /// </summary>
      public virtual void StopCommunication()
      {
         if (mDriverThread != null && mDriverThread.IsAlive)
         {
            //wait for graceful termination
            if (!mDriverThread.Join(1000))
            {

               if (sLog.IsErrorEnabled)
               {
                  sLog.ErrorFormat("{0}-Thread did not stop within 1 seconds!", mDriverName);
               }

               mDriverThread.Abort();
            }
         }
         if (mSocket != null)
         {
            mSocket.Close();
         }
      }
      /// <summary>
      /// Returns null unless a subclass overrides it.
      /// </summary>
      public virtual object GetDriverInformation()
      {
         return null;
      }

      public virtual void SetLicense(string license)
      {

      }

      public virtual void SetDriverInterface(string driverInterface)
      {

      }

      public string DriverName
      {
         get
         {
            return mDriverName;
         }
         set
         {
            mDriverName = value;
         }
      }

      /// <summary>
      /// Reports licensed unless a subclass overrides it.
      /// </summary>
      public virtual bool IsLicensed
      {
         get { return true; }
      }

      #endregion IDriver Implementation


      #region Protected Functions

      protected abstract void DriverThreadMethod();


      protected abstract void StartCommunication();

      #endregion Protected Functions

      #endregion Methods

   }
}
