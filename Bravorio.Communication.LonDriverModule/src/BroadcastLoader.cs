/*
 * Sends a file to every LON interface of the targets as broadcast messages, with no per-device
 * addressing. It sends a header with the block count twice, six seconds apart, then the data in
 * numbered 32-byte blocks 30 ms apart, then a footer. All the work runs on its own thread started
 * by startLoad, which reports progress and the final status through StatusChanged.
 */
namespace Bravorio.Communication.LonDriverModule
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using Bravorio.Common;
    using Bravorio.Communication.Common;


    internal class BroadcastLoader : BaseLonLoader
    {
        private const int cBlockSize = 32;

        private ByteBuffer mResourceData;
        private int mBlockCount;

        public BroadcastLoader(Dictionary<LonInterface, List<LonDevice>> downloadTargets, LoaderDescriptor descriptor, ushort downloadIdent)
            : base(downloadTargets, descriptor, downloadIdent)
        {
        }

        protected void LoaderProcess()
        {
            LoaderStatus.Progress = 0;
            LoaderStatus.Status = LoaderStatusType.Initialisation;
            FireStatusChanged();

            // A file that cannot be read or sent ends the load as Failed instead of ending the
            // thread with the exception.
            bool failed = false;
            try
            {
                switch (ResourceType)
                {
                    case DownloadResourceType.File:
                        // Only File resources are loaded; any other type leaves mResourceData null and
                        // the next line throws, which ends the load as Failed.
                        mResourceData = new ByteBuffer(File.ReadAllBytes(ResourceName));
                        break;
                }

                // A partial final block counts as a block: a 1000-byte file gives 32 blocks, the last
                // one with 8 bytes.
                mBlockCount = (mResourceData.Length + cBlockSize - 1) / cBlockSize;

                ByteBuffer header = new ByteBuffer();
                header.AppendChar((byte)'>');
                // Header fields after the '>' prefix: a fixed code, then the block count; the data
                // messages and the footer below use the same prefix with their own codes.
                header.AppendCardinal((ushort)2002);
                header.AppendCardinal((ushort)(mBlockCount));
                header.AppendStringASCII("pamela");

                foreach (LonInterface lonInterface in DownloadTargets.Keys)
                {
                    lonInterface.SendBroadcast(header.Data.ToArray(), 0);
                }
                Thread.Sleep(6000);
                foreach (LonInterface lonInterface in DownloadTargets.Keys)
                {
                    lonInterface.SendBroadcast(header.Data.ToArray(), 0);
                }

                LoaderStatus.Status = LoaderStatusType.FirmwareDownload;
                FireStatusChanged();

                int progress = 0;
                // Abort is checked before each block, so an abort stops after the current block;
                // the footer below is still sent and the final status becomes Aborted.
                for (ushort blockNumber = 0; (blockNumber < mBlockCount) && !mAborted; blockNumber++)
                {
                    ByteBuffer dataMessage = new ByteBuffer();
                    dataMessage.AppendChar((byte)'>');
                    dataMessage.AppendCardinal((ushort)2003);
                    dataMessage.AppendCardinal(blockNumber);
                    // Reads the next bytes from the buffer's read cursor, so the blocks come out
                    // in file order without an explicit offset.
                    dataMessage.AppendData(mResourceData.ReadData(cBlockSize));

                    foreach (LonInterface lonInterface in DownloadTargets.Keys)
                    {
                        lonInterface.SendBroadcast(dataMessage.Data.ToArray(), 0);
                    }

                    // Integer percent of blocks sent, with an event only when it changes. With
                    // 1000 blocks the first nine give 0 and raise nothing, and the tenth gives 1.
                    LoaderStatus.Progress = ((blockNumber + 1) * 100) / mBlockCount;
                    if (LoaderStatus.Progress != progress)
                    {
                        FireStatusChanged();
                        progress = LoaderStatus.Progress;
                    }

                    System.Threading.Thread.Sleep(30);
                }

                ByteBuffer footer = new ByteBuffer();
                footer.AppendChar((byte)'>');
                footer.AppendCardinal((ushort)2004);
                foreach (LonInterface lonInterface in DownloadTargets.Keys)
                {
                    lonInterface.SendBroadcast(footer.Data.ToArray(), 0);
                }
            }
            catch (Exception)
            {
                failed = true;
            }

            // A failure outranks an abort, and an abort outranks success.
            LoaderStatus.Status = failed ? LoaderStatusType.Failed : mAborted ? LoaderStatusType.Aborted : LoaderStatusType.Done;
            FireStatusChanged();

            if (mAborted)
            {
                AbortFinishedEvent.Set();
            }
        }

        public override void startLoad()
        {
            // Each call starts a new thread named after DownloadIdent; it is kept in mLoaderThread
            // for abortLoad and Dispose.
            mLoaderThread = new Thread(LoaderProcess);
            mLoaderThread.Name = "Loader_" + DownloadIdent + "_Thread";
            mLoaderThread.Start();
        }
    }
}
