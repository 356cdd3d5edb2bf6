using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpZipLib.BZip2;
using Bravorio.Common;
using Bravorio.Common.CRC;
using Bravorio.Communication.Common;
using System.Threading;


namespace Bravorio.Communication.LonDriverModule
{
    /// <summary>
    /// This class handles both NG1 and NG2 downloads.
    /// One thread for every target device (together with the LonInterface the device can be reached through) is launched.
    /// Besides these threads, the master thread reads the resource, prepares the data and broadcasts the data blocks.
    /// The master thread and target threads interact using the AutoResetEvents in the SyncObject instances and the
    /// TaskFinishedEvent.
    /// Every target thread first requests the download. When no target thread is initializing any more, the master is
    /// signalled through the TaskFinishedEvent. If no target is ready, the download is aborted, otherwise the data blocks
    /// are broadcast through all the interfaces.
    /// Afterwards the master signals the target threads through their MasterThreadEvent and each of them closes the download
    /// on its target, resending the blocks the target requests for recovery. When no target is closing or recovering any more,
    /// the master is signalled again, broadcasts the disconnect command and reports the result.
    /// The function SendDownloadCommand sends a command and waits in the MessageReceivedEvent until ProcessLonMessage appends
    /// a message to the thread's queue. Messages are pulled from the queue until the response to the command is received.
    /// </summary>
    class NewLoader : BaseLonLoader
    {
        /// <summary>
        /// Result code reported by the target when the download is closed.
        /// </summary>
        private enum DownloadReportStatus
        {
            drsDownloadOk = 0,
            drsRecoverableDownloadErrors,
            drsIrrecoverableDownloadErrors,
            drsObjectActivationFailed,
            drsDecompressionFailed,
            drsStatusUndefined = 0xFF
        }

        /// <summary>
        /// Describes the target's thread lifecycle (not the master's).
        /// </summary>
        private enum ThreadStatus
        {
            /// <summary>
            /// A target thread moves through tsInit, then tsReadyForBroadcast or
            /// tsDownloadRejected, then tsClosing, possibly tsRecovering, and ends in tsFinished or
            /// tsFailed.
            /// </summary>
            tsIdle,
            tsInit,
            tsDownloadRejected,
            tsReadyForBroadcast,
            tsRecovering,
            tsClosing,
            tsAborted,
            tsFinished,
            tsFailed
        }

        /// <summary>
        /// The data that a target thread needs for operation along with the events used to synchronize
        /// the target thread with the master thread and with the received messages.
        /// </summary>
        private class SyncObject
        {
            /// <summary>
            /// The thread is created by the master but started only after every SyncObject is in
            /// NodeSyncObjects, so each worker sees the complete set when it checks the other
            /// targets' status.
            /// </summary>
            public Thread NodeThread; // nodes thread    
            public AutoResetEvent MasterThreadEvent; // set by the master thread when the target thread can continue closing the download
            public AutoResetEvent MessageReceivedEvent; // set when a message from the target is received
            public ThreadStatus Status; // which operation is performed now
            public LonInterface Comm; // interface used to reach the target
            public LonDevice Node; // target node data
            /// <summary>
            /// ProcessLonMessage fills this queue on the interface's callback thread and the worker
            /// empties it, so both sides lock on the queue instance.
            /// </summary>
            public Queue<byte[]> MessageQueue; // messages received by the LonInterface from the target - managed using FIFO

            public SyncObject(LonInterface comm, LonDevice node, Thread thread)
			{
                NodeThread = thread;
                MasterThreadEvent = new AutoResetEvent(false);
                MessageReceivedEvent = new AutoResetEvent(false);
				Status = ThreadStatus.tsIdle;
				Comm = comm;
				Node = node;
				MessageQueue = new Queue<byte[]>();
			}
        };

        // Block size for block based data transfer
        private const uint cBlockLength = 32;
        /// <summary>
        /// This has the same value as cBlockLength. The int form is used for buffer reads and
        /// message fields, and the uint form for block arithmetic.
        /// </summary>
        private const int cBlockSize = 32;

        private ByteBuffer mResourceData;
        private uint LengthInBlocks;
        private uint ExpandedLength;
        private byte[] CRC;
        /// <summary>
        /// SentDataBlocks[i] is the exact payload broadcast as block i. Recovery requests index
        /// into it, so the list must stay in broadcast order.
        /// </summary>
        private List<byte[]> SentDataBlocks; // blokove (32 B) kusy z celeho vsetkeho

        /// <summary>
        /// This is keyed by device, so a device that appears under two interfaces would make the
        /// Add in LoaderProcess throw.
        /// </summary>
        private Dictionary<LonDevice, SyncObject> NodeSyncObjects;
        private AutoResetEvent TaskFinishedEvent;

        public CheckMethodType CheckMethod { get; set; }
        public CompressionType CompressionMethod { get; set; }
                                          

        #region Constructors
        public NewLoader(Dictionary<LonInterface, List<LonDevice>> downloadTargets, LoaderDescriptor descriptor, ushort downloadIdent)
            :base(downloadTargets, descriptor, downloadIdent)
		{
            TaskFinishedEvent = new AutoResetEvent(false);
            NodeSyncObjects = new Dictionary<LonDevice, SyncObject>();
            SentDataBlocks = new List<byte[]>();
            // The descriptor values are cast directly to the enums, so they must use the same
            // numbering as CompressionType and CheckMethodType.
            CompressionMethod = (CompressionType)descriptor.Compression;
            CheckMethod =(CheckMethodType) descriptor.CheckMethod;
		}
        #endregion


        #region Thread's Communication Process (head)
        /// <summary>
        /// The function of all the threads downloading a single target.
        /// The sequencing is controlled by the events provided by the target SyncObjects and by the TaskFinishedEvent.
        /// </summary>
        /// <param name="data">a synchonization object in fact</param>
       protected void WorkerThread(object data)
        {
            // This runs once per target on its own thread. Every path must end by possibly setting
            // TaskFinishedEvent, otherwise the master waits forever.
            SyncObject syncObject = (SyncObject)data;
            syncObject.Status = ThreadStatus.tsInit;
            LoaderStatus status = new LoaderStatus();
            

            // status update - this node is just logically connecting
            status.Progress = -1;
            status.Status = LoaderStatusType.Connecting;
            status.NeuronString = syncObject.Node.NeuronString;
            status.Subnet = syncObject.Node.Subnet;
            status.Node = syncObject.Node.Node;
            this.FireStatusChangedSpecific(status);

            // Special statement for IOlight targets
            ByteBuffer buffAddrTable;
            // IOlight targets get this preparatory command first. The 6 s pause gives the device
            // time to act on it before the download request.
            if (!mAborted && ObjectType == DownloadObjectType.IOlight)
            {
                buffAddrTable = new ByteBuffer(null, true);
                buffAddrTable.AppendChar(0x3E);
                buffAddrTable.AppendCardinal(2002);
                buffAddrTable.AppendCardinal(0x00FF);
                buffAddrTable.AppendStringASCII("pamela");
                syncObject.Comm.SendLonMessage(buffAddrTable.Data.ToArray(), syncObject.Node, LonInterface.ACKNOWLEDGED, false);
                Thread.Sleep(6000);
            }

            
            ByteBuffer response = null;
            bool isDownloadable = false;

            // download request
            ByteBuffer buffer = new ByteBuffer(null, true);
            if (!mAborted)
            {

                // Every download command starts with the same header: '>', a 16-bit command code,
                // and the session id DownloadIdent.
                buffer.AppendChar(0x3e); // Send '>' character, because Neuron ID can start by P (0x50) or B (0x42)
                buffer.AppendCardinal((ushort)2035); // Command code
                buffer.AppendCardinal(DownloadIdent); // Session Id
                if (CompressionMethod == CompressionType.None)
                    buffer.AppendCardinal((ushort)ObjectType);
                else
                    buffer.AppendCardinal((ushort)(ObjectType + 0x8000));
                // This is the length actually transmitted, after compression. ExpandedLength below
                // is the size before compression.
                buffer.AppendLongCard((uint)mResourceData.Length);
                buffer.AppendLongCard(LengthInBlocks);
                buffer.AppendCardinal(cBlockSize);
                buffer.AppendCardinal((ushort)CheckMethod);

                if (CompressionMethod != CompressionType.None)
                {
                    buffer.AppendCardinal((ushort)CompressionMethod);
                    buffer.AppendLongCard(ExpandedLength);
                }
                                                
                if (ObjectType == DownloadObjectType.IOlight)
                {
                    // This extra send is not awaited. It only wakes the device so that the real
                    // request sent by SendDownloadCommand gets an answer.
                    syncObject.Comm.SendLonMessage(buffer.Data.ToArray(), syncObject.Node, LonInterface.ACKNOWLEDGED, false);
                    // After transceiver resetting, the first message does not arrive.
                    // This sleep ensures that the attaching messages are answered well
                    Thread.Sleep(1000);
                }

                SendDownloadCommand(syncObject, buffer, ref response, 2035);
            }

            if (!mAborted)
            {
                // A first response byte of 0 means the target accepts the download. Any other
                // value rejects it.
                isDownloadable = (response.ReadChar() == 0); // checks return code
                if (isDownloadable)
                {
                    syncObject.Status = ThreadStatus.tsReadyForBroadcast;
                    // status update - this node is lined up
                    status.Status = LoaderStatusType.ReadyForDownloading;
                    this.FireStatusChangedSpecific(status);
                }
                else
                {
                    syncObject.Status = ThreadStatus.tsDownloadRejected;
                    status.Status = LoaderStatusType.Failed;
                    this.FireStatusChangedSpecific(status);
                }
            }
            else
                syncObject.Status = ThreadStatus.tsDownloadRejected;

            // wait until all the targets connect, then the downloading starts; a thread not yet
            // started (tsIdle) has still to connect
            if (!NodeSyncObjects.Values.Any(x => x.Status == ThreadStatus.tsIdle || x.Status == ThreadStatus.tsInit))
            {
                TaskFinishedEvent.Set();
            }
            // This blocks until the master has broadcast every block, or has given up because no
            // target was ready.
            syncObject.MasterThreadEvent.WaitOne();
 
            // Block transfer - processed on the master thread

            if (!mAborted)
            {
                // closing datablock transfer on all targets
                ThreadStatus closingResult;
                DownloadReportStatus reportResult;

                do
                {
                    // Each pass sends the close command with the CRC. The target answers with OK,
                    // a failure, or a range of blocks to resend, and the loop repeats after every
                    // recovery round.
                    syncObject.Status = ThreadStatus.tsClosing;
                    reportResult = DownloadReportStatus.drsStatusUndefined;
                    // status update - communication finishing
                    status.Status = LoaderStatusType.Closing;
                    this.FireStatusChangedSpecific(status);
                    buffer.Clear();
                    buffer.AppendChar(0x3e);
                    buffer.AppendCardinal((ushort)2038);
                    buffer.AppendCardinal(DownloadIdent);
                    buffer.AppendData(CRC);

                    SendDownloadCommand(syncObject, buffer, ref response, 2038);
                    // When aborted, reportResult stays drsStatusUndefined, which falls to the
                    // failure branch.
                    if (!mAborted) reportResult = (DownloadReportStatus)response.ReadChar(); // RC

                    if (reportResult == DownloadReportStatus.drsRecoverableDownloadErrors)
                    {
                        syncObject.Status = ThreadStatus.tsRecovering;


                        // The target asks for a range: the first block index and a count. Each
                        // resend reply carries the next range, and a count of 0 ends the round.
                        uint requestedBlock = response.ReadLongCard(); // first block requested to check
                        uint requestedBlocksCount = response.ReadLongCard();
                        status.Status = LoaderStatusType.AcceptingRecovery;
                        this.FireStatusChangedSpecific(status);
                        
                        while (requestedBlocksCount > 0 && !mAborted)
                        {
                            // Block indices are 0-based positions in SentDataBlocks. For a 4-block
                            // image, only indices 0 through 3 are valid.
                            if (requestedBlock >= (uint)SentDataBlocks.Count)
                            {
                                // the target requested a block that was never sent
                                syncObject.Status = ThreadStatus.tsFailed;
                                status.Status = LoaderStatusType.Failed;
                                this.FireStatusChangedSpecific(status);
                                break;
                            }

                            buffer.Clear();
                            buffer.AppendChar(0x3e);
                            buffer.AppendCardinal((ushort)2037);
                            buffer.AppendCardinal(DownloadIdent);
                            buffer.AppendLongCard(requestedBlock);
                            // The length is sent per block because the last block may be shorter
                            // than 32 bytes.
                            buffer.AppendChar((byte)SentDataBlocks[(int)requestedBlock].Length);
                            buffer.AppendData(SentDataBlocks[(int)requestedBlock]);

                            SendDownloadCommand(syncObject, buffer, ref response, 2037);
                            if (!mAborted)
                            {
                                // The reply begins with a total block count that is read only to
                                // advance past it.
                                int totalBlocks = (int)response.ReadLongCard(); //nepouzite,
                                requestedBlock = response.ReadLongCard();
                                requestedBlocksCount = response.ReadLongCard();
                            }
                        }
                    }
                    else if (reportResult == DownloadReportStatus.drsDownloadOk)
                    {
                        syncObject.Status = ThreadStatus.tsFinished;
                        // status update - communication finihed
                        status.Status = LoaderStatusType.Finished;
                        this.FireStatusChangedSpecific(status);
                    }
                    else
                    {
                        syncObject.Status = ThreadStatus.tsFailed;
                        // status update - communication failed
                        status.Status = LoaderStatusType.Failed;
                        this.FireStatusChangedSpecific(status);
                    }
                } while (syncObject.Status == ThreadStatus.tsRecovering && !mAborted);
            }

            if (mAborted)
            {
                syncObject.Status = ThreadStatus.tsFailed;
            }


            // Hlavny thread caka na ukoncenie vsetkych threadov, ktore pracuju normalne, cize nie su vo failed stave.
            // Tie vo failed stave sa uz sami ukoncili
            // A released thread that has not woken yet still holds its attach result and has to close.
            if (!NodeSyncObjects.Values.Any(x => x.Status == ThreadStatus.tsRecovering || x.Status == ThreadStatus.tsClosing
                || x.Status == ThreadStatus.tsReadyForBroadcast || x.Status == ThreadStatus.tsDownloadRejected))
            {
                TaskFinishedEvent.Set();
            }
        }
        #endregion

        /// <summary>
        /// send a command block and waits for a single response
        /// here also synchronization formed by a pair of events takes place - see the class description.
        /// </summary>
        /// <param name="message">sent data buffer</param>
        /// <param name="response">reveived data buffer</param>
        /// <param name="rciCommand">the command code the response must match</param>
        private void SendDownloadCommand(SyncObject syncObject, ByteBuffer message, ref ByteBuffer response, int rciCommand)
        {

            // Both start at 0, so the loop runs until a real response matching both the command
            // and the session is dequeued.
            ushort responseRciCommand = 0;
            ushort responseSessionId = 0;
            do
            {

                // if nothing was received yet, send the message and wait for reply
                if (syncObject.MessageQueue.Count == 0)
                {
                    syncObject.MessageReceivedEvent.Reset();
                    syncObject.Comm.SendLonMessage(message.Data.ToArray(), syncObject.Node, LonInterface.ACKNOWLEDGED, false);
                    // The 8 s timeout bounds each wait. On timeout the loop goes round and resends
                    // the command, and it retries until a match arrives or the download is
                    // aborted.
                    syncObject.MessageReceivedEvent.WaitOne(8000);
                }


                if (!mAborted && syncObject.MessageQueue.Count > 0)
                {
                    lock (syncObject.MessageQueue)
                    {
                        response = new ByteBuffer(syncObject.MessageQueue.Dequeue(), true);
                    }

                    // Five bytes are needed for the '>' byte, the command code and the session id.
                    // Shorter messages leave the previous values in place and are skipped.
                    if (response.Length >= 5)
                    {
                        response.ReadChar();
                        // The top two bits of the echoed code are masked off, so a response to
                        // 2035 matches even when those bits are set.
                        responseRciCommand = (ushort)(response.ReadCardinal() & 0x3FFF);
                        responseSessionId = response.ReadCardinal();
                    }
        
                }

            } while (((responseRciCommand != rciCommand) || (responseSessionId != DownloadIdent)) && !mAborted);
        }

        #region Loader's Communication Process (master head)
        /// <summary>
        /// The LonProgrammers main thread function, process all other (node) downlodading threas in parallel
        /// </summary>
        protected void LoaderProcess()
        {
            // This runs on the loader thread. Every early return reports Failed and starts no
            // worker threads.
            LoaderStatus.Progress = 0;
            LoaderStatus.Status = LoaderStatusType.Reading;
            this.FireStatusChanged();

            // reading of the input data from available sources
            switch (this.ResourceType)
            {
                case DownloadResourceType.File:
                    if (File.Exists(this.ResourceName))
                    {
                        // The extension decides the parser. ".68k" is sent raw, S3 records are
                        // parsed for ".flash" and ".flashG2", and Intel HEX is parsed for ".hex".
                        if (this.ResourceName.EndsWith(".68k"))
                            mResourceData = new ByteBuffer(File.ReadAllBytes(this.ResourceName), true);
                        else if (this.ResourceName.EndsWith(".flash") || this.ResourceName.EndsWith(".flashG2"))
                            mResourceData = this.ReadFlashFile(this.ResourceName);
                        else if (this.ResourceName.EndsWith(".hex"))
                        {
                            mResourceData = this.ReadIntelHexFile(this.ResourceName);

                            if (mResourceData == null)
                            {
                                // the resource cannot be interpreted
                                LoaderStatus.Status = LoaderStatusType.Failed;
                                this.FireStatusChanged();
                                return;
                            }

                            // The decoded HEX image is also written next to the source as
                            // "<name>.bin".
                            string path = this.ResourceName + ".bin";
                            File.WriteAllBytes(path, this.mResourceData.Data.ToArray());
                        }

                    }
                    else
                    {
                        // the resource does not exist
                        LoaderStatus.Status = LoaderStatusType.Failed;
                        this.FireStatusChanged();
                        return;
                    }
                    break;
            }

            // a file of another type, or a flash file with a corrupt line, leaves no data to send
            if (mResourceData == null)
            {
                LoaderStatus.Status = LoaderStatusType.Failed;
                this.FireStatusChanged();
                return;
            }

            // compression of the data read
            ExpandedLength = (uint)mResourceData.Length;
            switch (this.CompressionMethod)
            {
                case CompressionType.BZip:
                    MemoryStream ms = new MemoryStream();
                    BZip2OutputStream pStream = new BZip2OutputStream(ms);

                    pStream.Write(mResourceData.Data.ToArray(), 0, mResourceData.Length);
                    // With IsStreamOwner false, Close flushes the BZip2 trailer into ms without
                    // closing it.
                    pStream.IsStreamOwner = false;
                    pStream.Close();
                    mResourceData = new ByteBuffer(ms.ToArray(), true);
                    break;
            }

            // calculation of transfer parameters
            LengthInBlocks = (uint)(mResourceData.Length + cBlockSize - 1) / cBlockLength;

            // check value calculation
            IntegrityTest check;
            switch (this.CheckMethod)
            {
                case CheckMethodType.IBM24:
                    check = new A24CRC();
                    break;
                case CheckMethodType.IBM32:
                    check = new A32CRC();
                    break;
                case CheckMethodType.LON16:
                    check = new LON16CRC();
                    break;
                default:
                    check = new A32CRC();
                    break;
            }

      		// The check value covers the bytes actually transmitted, after any compression,
      		// because that is what the target reassembles.
      		check.CheckBlock(mResourceData.Data.ToArray());
            CRC = check.GetRemainder();

            // preparation of threads       
            foreach (LonInterface comminterface in DownloadTargets.Keys)
            { 
                foreach (LonDevice device in DownloadTargets[comminterface])
                { // downloading threads ctor
                    Thread downloadThread = new Thread(WorkerThread);
                    NodeSyncObjects.Add(device, new SyncObject(comminterface, device, downloadThread));
                }
            }
            
            LoaderStatus.Status = LoaderStatusType.Connecting;
            this.FireStatusChanged();

            // start of the targets downloading threads (they try to attach - find if these are accessible)
            foreach (SyncObject syncObject in NodeSyncObjects.Values)
            {
                syncObject.NodeThread.Start(syncObject);
            }

            // The master waits here until no target is still initializing.
            TaskFinishedEvent.WaitOne();

            // there are some targets synchronized behind this point
            {
                bool someoneOK = false;
                foreach (SyncObject syncObject in NodeSyncObjects.Values)
                {
                    if (syncObject.Status == ThreadStatus.tsReadyForBroadcast)
                    {
                        someoneOK = true; // i.e. someone is accessible, no need to continue aborting
                        break;
                    }
                }
                if (!someoneOK)
                {
                    // No target accepted the download. Setting mAborted makes the workers skip
                    // closing, and the broadcast is not performed.
                    mAborted = true;
                    LoaderStatus.Status = LoaderStatusType.FailedAttaching;
                    this.FireStatusChanged();
                }


                {

                    {

                        {
                            // the file data broadcasted sequencing
                            if (!mAborted)
                            {                               
                                // ok, there was someone ready for download
                                if (someoneOK)
                                {
                                    LoaderStatus.Status = LoaderStatusType.Downloading;
                                    this.FireStatusChanged();
                                    int lastReportedProgress = 0;
                                    // The ReadData calls advance mResourceData's cursor, so blocks
                                    // must be read strictly in index order and only once.
                                    for (uint datablockstart = 0; datablockstart < LengthInBlocks && !mAborted; datablockstart++)
                                    {
                                        byte[] nextDataBlock = mResourceData.ReadData(cBlockSize);
                                        // kept for the recovery requested by the targets
                                        SentDataBlocks.Add(nextDataBlock);
                                        // build and broadcast the data block through all the interfaces
                                        ByteBuffer broadcastDataBlock = new ByteBuffer(null, true);
                                        broadcastDataBlock.AppendChar(0x3e);
                                        broadcastDataBlock.AppendCardinal((ushort)2036);
                                        broadcastDataBlock.AppendCardinal(DownloadIdent);
                                        broadcastDataBlock.AppendLongCard(datablockstart);
                                        broadcastDataBlock.AppendChar((byte)nextDataBlock.Length);
                                        broadcastDataBlock.AppendData(nextDataBlock);

                                        foreach (LonInterface comminterface in DownloadTargets.Keys)
                                        {
                                            // Data blocks are broadcast once per interface. Each
                                            // target reports its missing blocks later, during
                                            // closing.
                                            comminterface.SendBroadcast(broadcastDataBlock.Data.ToArray(),0);
                                        }

                                        // Progress is cumulative: 4 blocks give 25, 50, 75, 100.
                                        // Only changes are reported, so 1000 blocks still produce
                                        // at most 100 events.
                                        LoaderStatus.Progress = (int)((datablockstart + 1) * 100 / LengthInBlocks);
                                        if (LoaderStatus.Progress != lastReportedProgress) // enough to communicate only a change of downlod prgress in percents
                                        {
                                            this.FireStatusChanged();
                                            lastReportedProgress = LoaderStatus.Progress;
                                        }

                                        // if some slow devices are downloaded, a brake needs to be put between the messages
                                        if (NodeSyncObjects.Keys.Any(x => x.NeuronString.ToUpper().Equals("ME931")))
                                        {
                                            Thread.Sleep(30);
                                        }
                                        else if (NodeSyncObjects.Keys.Any(x => x.NeuronString.ToUpper().Equals("CU951")))
                                        {
                                            Thread.Sleep(20);
                                        }
                                        else
                                            Thread.Sleep(15);
                                    }
                                }

                            }

                           
                            // synchronize all nodes and continue side by side commanding all of them to close the connection 
                            LoaderStatus.Status = LoaderStatusType.Closing;
                            this.FireStatusChanged();
                            // The reset drops any signal left from the attach phase, so this wait
                            // returns only after the closing phase ends.
                            TaskFinishedEvent.Reset();
                            foreach (SyncObject syncObject in NodeSyncObjects.Values)
                            {
                                // Threads in tsAborted are not released here.
                                if (syncObject.Status != ThreadStatus.tsAborted) // vypustenie thradu s rozpadnutou komunikaciou (v2.04)
                                    syncObject.MasterThreadEvent.Set();
                            }
                            TaskFinishedEvent.WaitOne();

                            {  // whole communication is finished here
                                ByteBuffer buffer = new ByteBuffer(null, true);
                                buffer.AppendChar(0x3e);
                                buffer.AppendCardinal((ushort)2039);
                                buffer.AppendCardinal(DownloadIdent);
                                // disconnecting from all targets by broadcast
                                foreach (LonInterface comminterface in DownloadTargets.Keys)
                                {
                                    // The disconnect is broadcast to every interface regardless of
                                    // each target's result.
                                    comminterface.SendBroadcast(buffer.Data.ToArray(), 0);
                                }

                                if (mAborted)
                                {
                                    LoaderStatus.Status = LoaderStatusType.FailedDownloading;                                   
                                }
                                else
                                {
                                    // The overall result is Finished if at least one target did
                                    // not fail.
                                    if (NodeSyncObjects.Values.All(x => x.Status == ThreadStatus.tsFailed))
                                    {
                                        LoaderStatus.Status = LoaderStatusType.Failed;
                                    }
                                    else
                                    {
                                        LoaderStatus.Status = LoaderStatusType.Finished;
                                    }
                                }
                                this.FireStatusChanged();
                                if (mAborted)
                                {
                                    // This releases whoever is waiting for the abort to complete,
                                    // and only after the final status has been reported.
                                    AbortFinishedEvent.Set();
                                }
                            }
                        }
                    }
                }
            }           
        }
        #endregion

        /// <summary>
        /// The start of the main processing thread
        /// </summary>
        public override void startLoad()
        {
			// Create thread that manipulates with datablocks
            mLoaderThread = new Thread(LoaderProcess);
            this.mLoaderThread.Name = "Loader_" + DownloadIdent + "_Thread";
            this.mLoaderThread.Start();
        }
        /// <summary>
        /// Processes received LON Message. The message is put to the queue associated with the target node this message was sent from.
        /// This function is called asynchronously by the LonInterface on every message arrived 
        /// </summary>
        /// <param name="sender">The node the message was sent from</param>
        /// <param name="msg">Arriving data</param>
        /// <param name="isResponse">Whether the message is a response</param>
        public override void ProcessLonMessage(LonDevice sender, byte[] msg, bool isResponse)
        {
            SyncObject pSyncObject;

            // Messages from devices outside this download are ignored.
            if (NodeSyncObjects.ContainsKey(sender))
            {
                pSyncObject = NodeSyncObjects[sender];
                lock (pSyncObject.MessageQueue)
                {
                    pSyncObject.MessageQueue.Enqueue(msg);
                }
                // The event is set after the enqueue, so a woken worker always finds the message
                // in the queue.
                pSyncObject.MessageReceivedEvent.Set();
            }
        }

        #region File Read Utilities

        public ByteBuffer ReadFlashFile(string fileName)
        {
            ByteBuffer retVal = new ByteBuffer(null, true);
            string[] lines = File.ReadAllLines(fileName);
            int lastEndOffset = 0;

            foreach (string line in lines)
            {
                if (line.StartsWith("S3"))
                {
                    ByteBuffer data = new ByteBuffer(BinaryConversions.HexStringToBytes(line.Trim().Substring(2), false, ' '), true);

                    //Verify line integrity
                    if (!CheckSRecLine(data))
                        return null;

                    // An S3 byte count includes the 4 address bytes and the checksum byte. For
                    // example, a count of 0x15 (21) gives 16 data bytes.
                    int segmentLenght = data.ReadChar() - 5; // reads forst byte - byte count, substinting 5. - 4-byte addr + 1 byte checksum
                    int segmentOffset = (int)data.ReadLongCard(); // read 4 bytes strating an address

                    // Handle gaps - on older devices, not aligned segments are delivered
                    if ((lastEndOffset != 0) && (segmentOffset != lastEndOffset))
                    {
                        byte[] filling = new byte[segmentOffset - lastEndOffset];
                        retVal.AppendData(filling);
                    }

                    retVal.AppendData(data.ReadData(segmentLenght));
                    // A line at 0x100 with 16 bytes sets the next expected offset to 0x110.
                    lastEndOffset = segmentOffset + segmentLenght;
                }
            }

            return retVal;
        }

        /// <summary>
        /// The Intel HEX checksum is the two's complement of the byte sum of all preceding bytes,
        /// so the sum of all bytes including it is 0 mod 256.
        /// </summary>
        private bool CheckIntelHexLine(ByteBuffer data)
        {
            byte sum = 0;
            int cursor = data.ReadCursor;

            for (int i = 0; i < data.Length - 1; i++)
            {
                sum += data.ReadChar();
            }
            byte targetValue = data.ReadChar();
            byte computed = (byte)(0xFF - sum + 1);

            // The read cursor is restored so the caller parses the record from its start.
            data.ReadCursor = cursor;

            if (computed != targetValue)
                return false;

            return true;
        }

        public ByteBuffer ReadIntelHexFile(string fileName)
        {
            ByteBuffer retVal = new ByteBuffer(null, true);
            string[] lines = File.ReadAllLines(fileName);
            ulong previousAddr = 0;
            ulong seg = 0;
            ulong actualAddr = 0;
            bool first = true;

            foreach (string lineAll in lines)
            {
                // The leading ':' is stripped before the hex is converted, so the buffer holds
                // only the record bytes.
                string line = lineAll.Trim().TrimStart(new char[] { ':' });
                if (line.Length == 0)
                    continue;
                ByteBuffer data = new ByteBuffer(BinaryConversions.HexStringToBytes(line, false, ' '), true);

                //Verify line integrity
                if (!CheckIntelHexLine(data))
                    return null;

                byte count = data.ReadChar();
                uint adr = data.ReadCardinal();
                byte type = data.ReadChar();

                if (type == 4) // extended segment address
                {
                    // A type 4 record sets the upper address. For example, a value of 0x0001 makes
                    // later data addresses start at 0x10000 plus the record offset.
                    seg = (ulong)data.ReadCardinal() * 0x10000;
                }
                else if (type == 0 && count > 0) // data types
                {
                    actualAddr = seg + adr;
                    if (first)
                    {
                            previousAddr = actualAddr;
                            first = false;
                    }
                    // Data must be contiguous from the first data record. Any gap or reordering
                    // rejects the whole file with null.
                    if (actualAddr != previousAddr)
                    {
                        return null;
                    }

                    retVal.AppendData(data.ReadData(count));
                    previousAddr = previousAddr + (ulong)count;

                }
            }

            return retVal;
        }

        /// <summary>
        /// The S-record checksum is the ones' complement of the byte sum over the count, address
        /// and data bytes.
        /// </summary>
        private bool CheckSRecLine(ByteBuffer data)
        {
            byte sum = 0;
            int cursor = data.ReadCursor;

            for (int i = 0; i < data.Length - 1; i++)
            {
                sum += data.ReadChar();
            }
            byte targetValue = data.ReadChar();
            byte computed = (byte)(0xFF - sum);

            data.ReadCursor = cursor;

            if (computed != targetValue)
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Disposes the loader and aborts the download threads that do not finish in time, then
        /// closes their wait handles and the master's.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            foreach (SyncObject syncObject in NodeSyncObjects.Values)
            {
                // abort node's comm thread if still running after Dispose
				// ThreadState cannot be used as it can be changed inside the using block 
                if (syncObject.NodeThread != null && syncObject.NodeThread.IsAlive && !syncObject.NodeThread.Join(2000))
                {
                    syncObject.NodeThread.Abort();
                }
                syncObject.MasterThreadEvent.Close();
                syncObject.MessageReceivedEvent.Close();
            }
            TaskFinishedEvent.Close();
            
            
        }

    }
}
