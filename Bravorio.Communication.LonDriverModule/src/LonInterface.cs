/*
 * Wraps one native LON interface, opened by index, and carries all traffic through its native
 * handle. The constructor opens the handle and starts two threads only if the handle is non-zero.
 * A receiver thread turns each incoming frame into a binary RemoteCommand and raises the receive
 * event. A sender thread drains a queue of domain-0 commands one at a time, waiting on
 * Domain0MsgCompleted after each send; within this class only Dispose sets that event. Direct
 * sends copy the bytes to unmanaged memory, call the native function and free the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using Bravorio.Common;
using Bravorio.Communication.Common;
using Bravorio.Communication.CommService.Contracts;
using System.Runtime.InteropServices;

namespace Bravorio.Communication.LonDriverModule
{
	public class LonInterface : IDisposable
	{
		// private members
		// ---------------

		public class Domain0Command
		{
			/// <summary>
			/// Null makes the command a broadcast; otherwise it is sent by this device's neuron ID.
			/// </summary>
			public LonDevice Node;
			public byte[] Command;
			/// <summary>
			/// Ignored for a broadcast, which the sender thread always sends unacknowledged.
			/// </summary>
			public byte SendType;
			/// <summary>
			/// The sender thread sets this after Domain0MsgCompleted fires, and blocking callers
			/// wait on it.
			/// </summary>
			public ManualResetEventSlim Completed;

			public Domain0Command(byte[] command, LonDevice node, byte sendType)
			{
				Node = node;
				Command = command;
				SendType = sendType;
				// A slim event takes no OS handle, so the commands need not be disposed.
				Completed = new ManualResetEventSlim(false);
			}
		};
	
		/// <summary>
		/// The sender thread holds the addressed device here from its neuron-ID send until
		/// completion, and resets it to null afterwards.
		/// </summary>
		public LonDevice CurrentDomain0Device { get; set; }
		public byte Subnet { get; set; }
		public byte Node { get; set; }
		/// <summary>
		/// While true, SendLocalInterfaceMessage leaves Subnet and Node unchanged.
		/// </summary>
		public bool Initializing { get; set; }
		public bool Searching { get; private set; }
		/// <summary>
		/// Within this class both maps are created but never filled; the subnet/node map is only
		/// read, by ResetConnections and InitSearch.
		/// </summary>
		public Dictionary<int, LonDevice> DeviceListBySubnetNode { get; private set; }
		public Dictionary<string, LonDevice> DeviceListByDeviceID { get; private set; }
		public bool NodeFound { get; set; }

		private bool mIsConnected;
		private string mDeviceName;
		private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Zero means INT_Open failed.
		/// </summary>
		private int mHandle;
		protected Thread mDriverThread = null;
		protected Thread mDomain0SenderThread = null;
		/// <summary>
		/// Tells the sender thread that the queue may hold work.
		/// </summary>
		public AutoResetEvent Domain0MsgPending;
		/// <summary>
		/// Releases the sender thread after each domain-0 send.
		/// </summary>
		public AutoResetEvent Domain0MsgCompleted;
		public Queue<Domain0Command> Domain0MessageQueue;
		/// <summary>
		/// Send types for the native calls; only REQUEST and ACKNOWLEDGED make a blocking domain-0
		/// send wait.
		/// </summary>
		public const byte UNACK_REPEADTED = 0;
		public const byte UNACKNOWLEDGED = 1;
		public const byte ACKNOWLEDGED = 2;
		public const byte REQUEST = 3;

		// constructors
		// ------------

		public LonInterface(int index)
		{
			// The name is read as UTF-16 from a 50-byte buffer, which has room for 25 characters
			// including the terminator.
			IntPtr pname = Marshal.AllocCoTaskMem(50);
			BRAVORIOLonInterface.INT_GetInterfaceName(index, pname);
			mDeviceName = Marshal.PtrToStringUni(pname);
			Marshal.FreeCoTaskMem(pname);
			Searching = false;
			Initializing = false;
			Node = 0;
			Subnet = 0;
			DeviceListBySubnetNode = new Dictionary<int, LonDevice>();
			// Device IDs are matched ignoring case.
			DeviceListByDeviceID = new Dictionary<string, LonDevice>(StringComparer.OrdinalIgnoreCase);
			mHandle = (int)BRAVORIOLonInterface.INT_Open(index);
			// On a zero handle no threads, events or queue are created, so the domain-0 members
			// stay null and only IsConnected tells the caller.
			mIsConnected = (mHandle != 0);
			if (mIsConnected)
			{
				mDriverThread = new Thread(DriverThreadMethod);
				mDriverThread.Name = mDeviceName + "_ReceiverThread";
				mDriverThread.Start();

				// These are created before the sender thread starts, because it uses them from its
				// first step.
				Domain0MsgPending = new AutoResetEvent(false);
				Domain0MsgCompleted = new AutoResetEvent(false);
				Domain0MessageQueue = new Queue<Domain0Command>();
				mDomain0SenderThread = new Thread(Domain0SenderThreadMethod);
				mDomain0SenderThread.Name = mDeviceName + "_Domain0SenderThread";
				mDomain0SenderThread.Start();
			}
			else
			{
				if (sLog.IsDebugEnabled)
				{
					sLog.DebugFormat("Could not start '{0}'-communication", mDeviceName);
				}
			}
		}

		// properties
		// ----------

		public bool IsConnected
		{
			get { return mIsConnected; }
		}

		public string DeviceName
		{
			get { return mDeviceName; }
		}

		// events
		// ------

		public delegate void LonMsgReceived(LonInterface sender, RemoteCommand remoteCommand);

		/// <summary>
		/// Raised on the receiver thread; a frame that arrives before a handler is attached is
		/// dropped.
		/// </summary>
		public event LonMsgReceived mLonMessageReceived;

		// public methods
		// --------------

		public void SendBinary(byte[] binaryStream)
		{
			// The length goes over as a short, so a stream must stay within 32767 bytes; the same
			// limit holds for every send below.
			List<byte> binaryStreamList = new List<byte>();
			binaryStreamList.Clear();
			binaryStreamList.AddRange(binaryStream);
			int bufLen = binaryStreamList.Count();
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(bufLen);
			Marshal.Copy(binaryStreamList.ToArray(), 0, mBufPtr, bufLen);
			BRAVORIOLonInterface.INT_Write(mHandle, mBufPtr, (short)bufLen);
			Marshal.FreeCoTaskMem(mBufPtr);
		}

		public void SendBroadcast(byte[] binaryStream, byte subnet)
		{
			List<byte> binaryStreamList = new List<byte>();
			binaryStreamList.Clear();
			binaryStreamList.AddRange(binaryStream);
			int bufLen = binaryStreamList.Count();
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(bufLen);
			Marshal.Copy(binaryStreamList.ToArray(), 0, mBufPtr, bufLen);
			// Unacknowledged broadcast to the given subnet, with domain index 1, where the
			// domain-0 sender passes 0.
			BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 1, UNACKNOWLEDGED, subnet, mBufPtr, (short)bufLen);
			Marshal.FreeCoTaskMem(mBufPtr);
		}

		public void SendLocalInterfaceMessage(byte[] binaryStream)
		{
			if (!Initializing)
			{
				// A frame of at least 15 bytes starting 0x63 0x01 sets this interface's Subnet
				// from byte 8 and its Node from the low seven bits of byte 9; for example, 0x85 in
				// byte 9 gives node 5.
				if (binaryStream.Length >= 15 && binaryStream[0] == 0x63 && binaryStream[1] == 0x01)
				{
					Subnet = binaryStream[8];
					Node = (byte) (binaryStream[9] & 0x7F);
				}
			}

			List<byte> binaryStreamList = new List<byte>();
			binaryStreamList.Clear();
			binaryStreamList.AddRange(binaryStream);
			int bufLen = binaryStreamList.Count();
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(bufLen);
			Marshal.Copy(binaryStreamList.ToArray(), 0, mBufPtr, bufLen);
			BRAVORIOLonInterface.INT_SendLocalRequest(mHandle, mBufPtr, (short)bufLen);
			Marshal.FreeCoTaskMem(mBufPtr);		
		}

		/// <summary>
		/// Sends to one device on domain index 1, either by its six-byte neuron ID or by its subnet
		/// and node; the send is acknowledged unless the caller chooses otherwise.
		/// </summary>
		public void SendLonMessage(byte[] binaryStream, LonDevice device,  byte sendType = ACKNOWLEDGED , bool viaNeuronID = false)
		{
			List<byte> binaryStreamList = new List<byte>();
			binaryStreamList.Clear();
			binaryStreamList.AddRange(binaryStream);
			int bufLen = binaryStreamList.Count();
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(bufLen);
			Marshal.Copy(binaryStreamList.ToArray(), 0, mBufPtr, bufLen);
			if (viaNeuronID)
			{
				IntPtr pNeuronId = Marshal.AllocCoTaskMem(6);
				Marshal.Copy(device.NeuronID, 0, pNeuronId, 6);
				BRAVORIOLonInterface.INT_SendNeuronID(mHandle, 1, sendType, pNeuronId,mBufPtr,(short)bufLen);
				Marshal.FreeCoTaskMem(pNeuronId);
			}
			else
			{
				BRAVORIOLonInterface.INT_SendSubnetNode(mHandle, 1, sendType, device.Subnet, device.Node, mBufPtr, (short)bufLen);
			}
			Marshal.FreeCoTaskMem(mBufPtr);
		}

		/// <summary>
		/// Queues the command and wakes the sender thread; a null receiver makes it a broadcast.
		/// With blocking set, only REQUEST and ACKNOWLEDGED sends wait until the command has been
		/// sent and completed; other send types return at once.
		/// </summary>
		public void SendDomain0Command(byte[] command, LonDevice receiver = null, byte sendType = REQUEST, bool blocking = false)
		{
			Domain0Command queuedCommand = new Domain0Command(command, receiver, sendType);		
			lock (Domain0MessageQueue)
			{
				Domain0MessageQueue.Enqueue(queuedCommand);
			}
			Domain0MsgPending.Set();
			if (blocking)
			{
				if (sendType == REQUEST || sendType == ACKNOWLEDGED)
				{
					// Has no timeout, so the caller stays blocked until Domain0MsgCompleted is set
					// for this command.
					queuedCommand.Completed.Wait();
				}
			}
		}

		public void SendTimeSyncMessage()
		{
			List<byte> command = new List<byte>();
			var now = DateTime.Now;
			// Only the year comes from the local clock; the time itself comes from the time mark.
			var year = (UInt16)now.Year;
			command.Clear();
			// The frame is 0x3D, then the time-mark bytes, then the year with the high byte first,
			// broadcast unacknowledged to subnet 0.
			command.Add(0x3D);
			uint currTime = TimeFunctions.GetCurrentTimeMark();
			byte[] bytes = ConvertHelper.UintToByteArray(currTime);
			command.AddRange(bytes);
			command.Add(ConvertHelper.HighByte(year));
			command.Add(ConvertHelper.LowByte(year));
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 1, UNACKNOWLEDGED, 0, mBufPtr, (short)command.Count);
			Marshal.FreeCoTaskMem(mBufPtr);
		}

		/// <summary>
		/// Sends a fixed five-byte request to one subnet/node address.
		/// </summary>
		public void SendIDRequest(byte subnet, byte node)
		{
			List<byte> command = new List<byte>();
			command.AddRange(new byte[] { 0x6D, 0x01, 0x00, 0x00, 0x15 });
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendSubnetNode(mHandle, 1, REQUEST, subnet, node, mBufPtr, (short)command.Count);		
			Marshal.FreeCoTaskMem(mBufPtr);		
		}

		/// <summary>
		/// Broadcasts a fixed two-byte request to subnet 0; any reply comes back through the
		/// receiver thread.
		/// </summary>
		public void SendQueryID()
		{
			List<byte> command = new List<byte>();
			command.AddRange(new byte[] { 0x61, 0x01});
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 1, REQUEST, 0, mBufPtr, (short)command.Count);
			Marshal.FreeCoTaskMem(mBufPtr);
		}

		/// <summary>
		/// Sends the same two bytes as SendModeOffBroadCast, but as a request to one address.
		/// </summary>
		public void SendModeOff(byte subnet, byte node)
		{
			List<byte> command = new List<byte>();
			command.AddRange(new byte[] { 0x62, 0x00 });
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendSubnetNode(mHandle, 1, REQUEST, subnet, node, mBufPtr, (short)command.Count);
			Marshal.FreeCoTaskMem(mBufPtr);
		}

		/// <summary>
		/// Broadcasts the mode-off bytes to subnet 0 with the repeated, unacknowledged send type.
		/// </summary>
		public void SendModeOffBroadCast()
		{
			List<byte> command = new List<byte>();
			command.AddRange(new byte[] { 0x62, 0x00 });
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 1, UNACK_REPEADTED, 0, mBufPtr, (short)command.Count);
			Marshal.FreeCoTaskMem(mBufPtr);
		}

		/// <summary>
		/// Marks every device in the subnet/node map as Poor and leaves the device-ID map
		/// untouched.
		/// </summary>
		public void ResetConnections()
		{
			foreach (var node in this.DeviceListBySubnetNode.Values)
			{
				node.ConnectionQuality = ConnectionQuality.Poor;
			}
		}

		// private methods
		// ---------------

		protected void DriverThreadMethod()
		{
			// Reads frames until the native read returns zero or less, then lets the thread end.
			try
			{
				// Each read is offered a fresh 100-byte buffer, which is freed on both paths.
				short bufLength = 100;
				List<byte> binaryStream = new List<byte>();
				while (true)
				{
					IntPtr mBufPtr = Marshal.AllocCoTaskMem(bufLength);
					binaryStream.Clear();
					int recBytes = BRAVORIOLonInterface.INT_ReadBlocking(mHandle, mBufPtr, bufLength);
					if (recBytes > 0)
					{
						RemoteCommand remoteCommand = null;
						for (short cnt = 0; cnt < recBytes; cnt++)
						{
							binaryStream.Add(Marshal.ReadByte(mBufPtr, cnt));
						}
						// The payload is the bytes as hex pairs joined by spaces; for example,
						// bytes 0x63 0x01 become "63 01".
						remoteCommand = new RemoteCommand(String.Empty, String.Empty, "Binary", BitConverter.ToString(binaryStream.ToArray()).Replace("-", " "), "SingleNode", "");
						// Handlers run on this thread, so a slow handler delays the next read.
						mLonMessageReceived?.Invoke(this, remoteCommand);
						Marshal.FreeCoTaskMem(mBufPtr);
					}
					else
					{
						Marshal.FreeCoTaskMem(mBufPtr);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				// After any exception the error is logged and the thread ends; nothing here
				// restarts it.
				sLog.Error((ex.InnerException ?? ex).ToString());
			}
		}

		/// <summary>
		/// Takes one command at a time: after each send it waits for Domain0MsgCompleted, then sets
		/// that command's Completed before taking the next.
		/// </summary>
		protected void Domain0SenderThreadMethod()
		{
			try
			{
				Domain0Command command;
				while (true)
				{
					if (Domain0MessageQueue.Count == 0)
					{
						// Resetting before the wait drops a stale signal. The queue is checked again
						// under the lock, so the signal of a command enqueued since the first check
						// is kept.
						lock (Domain0MessageQueue)
						{
							if (Domain0MessageQueue.Count == 0)
								Domain0MsgPending.Reset();
						}
						Domain0MsgPending.WaitOne();
					}

					// Dequeues under the lock; a wake-up that finds the queue empty, such as the
					// one from Dispose, just loops back to waiting.
					command = null;
					lock(Domain0MessageQueue)
					{
						if (Domain0MessageQueue.Count > 0)
						{
							command = Domain0MessageQueue.Dequeue();
						}
					}

					if (command != null)
					{
						var binaryStreamList = new List<byte>();
						binaryStreamList.Clear();
						binaryStreamList.AddRange(command.Command);
						// Reset before sending, so a signal left over from an earlier command
						// cannot release this one early.
						Domain0MsgCompleted.Reset();
						IntPtr mBufPtr = Marshal.AllocCoTaskMem(binaryStreamList.Count);
						Marshal.Copy(binaryStreamList.ToArray(), 0, mBufPtr, binaryStreamList.Count);
						// A command with no device is broadcast unacknowledged to subnet 0 on
						// domain index 0, whatever its SendType.
						if (command.Node == null)
						{
							BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 0, UNACKNOWLEDGED, 0, mBufPtr, (short)binaryStreamList.Count);
						}
						else
						{
							CurrentDomain0Device = command.Node;
							IntPtr pNeuronId = Marshal.AllocCoTaskMem(6);
							Marshal.Copy(command.Node.NeuronID, 0, pNeuronId, 6);
							BRAVORIOLonInterface.INT_SendNeuronID(mHandle, 0, command.SendType, pNeuronId, mBufPtr, (short)binaryStreamList.Count);
							Marshal.FreeCoTaskMem(pNeuronId);
						}
						Marshal.FreeCoTaskMem(mBufPtr);

						// Has no timeout and applies to broadcasts too, so the whole queue stalls
						// until the event is set.
						Domain0MsgCompleted.WaitOne();
						command.Completed.Set();
						CurrentDomain0Device = null;
						command = null;
					}
				}
			}
			catch (Exception ex)
			{
				sLog.Error((ex.InnerException ?? ex).ToString());
			}
		}

		/// <summary>
		/// Sets Searching, broadcasts two fixed frames with the repeated, unacknowledged send type,
		/// sends mode-off to every known subnet/node address, then broadcasts the ID query.
		/// </summary>
		public void InitSearch()
		{
			List<byte> command = new List<byte>();
			Searching = true;
			command.AddRange(new byte[] { 0x74, 0x02 });
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 1, UNACK_REPEADTED, 0, mBufPtr, (short)command.Count);
			Marshal.FreeCoTaskMem(mBufPtr);
			command.Clear();
			command.AddRange(new byte[] { 0x62, 0x01 });
			mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 1, UNACK_REPEADTED, 0, mBufPtr, (short)command.Count);
			Marshal.FreeCoTaskMem(mBufPtr);

	
			foreach (var node in this.DeviceListBySubnetNode.Values)
			{
				SendModeOff(node.Subnet, node.Node);
			}

			SendQueryID();
		}

		public void FinishSearch()
		{
			List<byte> command = new List<byte>();
			// Same first byte as the first frame in InitSearch, with 0x00 where that frame has
			// 0x02; Searching is cleared after the send.
			command.AddRange(new byte[] { 0x74, 0x00 });
			IntPtr mBufPtr = Marshal.AllocCoTaskMem(command.Count);
			Marshal.Copy(command.ToArray(), 0, mBufPtr, command.Count);
			BRAVORIOLonInterface.INT_SendBroadcast(mHandle, 1, UNACK_REPEADTED, 0, mBufPtr, (short)command.Count);
			Marshal.FreeCoTaskMem(mBufPtr);
			Searching = false;
		}

		// interface implementation
		// ------------------------

		public void Dispose()
		{
			// Closes the handle first, then gives each thread two seconds to end before aborting
			// it.
			BRAVORIOLonInterface.INT_Close(mHandle);
			if (mDriverThread != null)
			{
				if (mDriverThread.IsAlive)
				{
					if (!mDriverThread.Join(2000))
					{
						mDriverThread.Abort();
					}
				}
			}
			if (mDomain0SenderThread != null)
			{
				if (mDomain0SenderThread.IsAlive)
				{
					// Both events are set so that a sender blocked on either one wakes.
					Domain0MsgPending.Set();
					Domain0MsgCompleted.Set();
					if (!mDomain0SenderThread.Join(2000))
					{
						mDomain0SenderThread.Abort();
					}
				}
			}
		}
	}
}
