/*
 * Loads an Intel HEX file into each target device, one device after another, on its own thread
 * started by startLoad. For each device it sends a fixed set of commands, then one download
 * message per data record, then a fixed set of closing commands. It reports Initialisation,
 * FirmwareDownload and Done for that device through StatusChanged, with its Neuron string, subnet
 * and node. After all devices, or on abort or failure, it reports the overall result with the node
 * fields cleared.
 */
namespace Bravorio.Communication.LonDriverModule
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using Bravorio.Common;
    using Bravorio.Communication.Common;


    internal class LonRomLoader : BaseLonLoader
    {
        /// <summary>
        /// Lines of the HEX file, read once and replayed for every device.
        /// </summary>
        protected string[] mIntelHexLines;

        public LonRomLoader(Dictionary<LonInterface, List<LonDevice>> downloadTargets, LoaderDescriptor descriptor, ushort downloadIdent)
            : base(downloadTargets, descriptor, downloadIdent)
        {
        }

        protected void LoaderProcess()
        {
            // A missing file, a line that is no Intel HEX record or a failed send ends the load as
            // Failed instead of ending the thread with the exception.
            bool failed = false;
            try
            {
                switch (ResourceType)
                {
                    case DownloadResourceType.File:
                        mIntelHexLines = File.ReadAllLines(ResourceName);
                        break;
                }

                // Devices are loaded strictly in sequence, interface by interface. Abort is
                // checked only after a device is complete, so an abort during a device still
                // finishes that device first.
                foreach (LonInterface lonInterface in DownloadTargets.Keys)
                {
                    foreach (LonDevice node in DownloadTargets[lonInterface])
                    {
                        LoaderStatus.Progress = 0;
                        LoaderStatus.Status = LoaderStatusType.Initialisation;
                        LoaderStatus.NeuronString = node.NeuronString;
                        LoaderStatus.Subnet = node.Subnet;
                        LoaderStatus.Node = node.Node;
                        FireStatusChanged();

                        ByteBuffer sendBuffer = new ByteBuffer();
                        sendBuffer.AppendChar((byte)'l');
                        sendBuffer.AppendChar((byte)0);
                        // The first command goes through SendLonMessage, addressed by Neuron ID if
                        // the descriptor asks for it; the later commands use SendDomain0Command.
                        lonInterface.SendLonMessage(sendBuffer.Data.ToArray(), node, LonInterface.ACKNOWLEDGED, SendViaNeuronID);

                        Thread.Sleep(1000);

                        sendBuffer.Clear();
                        sendBuffer.AppendChar((byte)'l');
                        sendBuffer.AppendChar((byte)3);
                        sendBuffer.AppendChar((byte)3);
                        lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.REQUEST, true);

                        sendBuffer.Clear();
                        sendBuffer.AppendChar((byte)'S');
                        lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.REQUEST, true);

                        sendBuffer.Clear();
                        sendBuffer.AppendChar((byte)'l');
                        sendBuffer.AppendChar((byte)2);
                        lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.UNACK_REPEADTED, false);

                        Thread.Sleep(3000);

                        LoaderStatus.Status = LoaderStatusType.FirmwareDownload;
                        FireStatusChanged();

                        int progress = 0;
                        for (int i = 0; i < mIntelHexLines.Length; i++)
                        {
                            string hexLine = mIntelHexLines[i];
                            // Whitespace and the leading ':' are stripped so only the hex digits
                            // of the record remain to be decoded.
                            hexLine = hexLine.Trim();
                            hexLine = hexLine.TrimStart(new char[] { ':' });

                            ByteBuffer dataBuffer = new ByteBuffer(BinaryConversions.HexStringToBytes(hexLine, false));

                            // A line with a wrong checksum ends the load before its data is sent.
                            if (!CheckIntelHexLine(dataBuffer))
                                throw new InvalidDataException("Intel HEX checksum error in line " + (i + 1));

                            // Intel HEX record layout after decoding: length byte, address, record
                            // type, data bytes, checksum.
                            byte lineLength = dataBuffer.ReadChar();
                            int memoryAddress = dataBuffer.ReadCardinal();
                            int recordType = dataBuffer.ReadChar();

                            // Only data records (type 0) are acted on; other record types, such as
                            // end-of-file or extended address records, are skipped.
                            if (recordType == 0)
                            {
                                if (lineLength > 1)
                                {
                                    // Progress is counted by line, not by byte. In a 200-line
                                    // file, line index 99 gives 100 * 100 / 200 = 50 %, and an
                                    // event fires only when that integer value changes.
                                    LoaderStatus.Progress = ((i + 1) * 100) / mIntelHexLines.Length;
                                    if (LoaderStatus.Progress != progress)
                                    {
                                        FireStatusChanged();
                                        progress = LoaderStatus.Progress;
                                    }

                                    ByteBuffer downloadBuffer = new ByteBuffer();
                                    downloadBuffer.AppendChar((byte)'n');
                                    downloadBuffer.AppendChar((byte)0);
                                    // Download message: the address and length from the record, a
                                    // zero byte, then lineLength data bytes read from just after
                                    // the record type.
                                    downloadBuffer.AppendCardinal((ushort)memoryAddress);
                                    downloadBuffer.AppendChar(lineLength);
                                    downloadBuffer.AppendChar((byte)0);
                                    downloadBuffer.AppendData(dataBuffer.ReadData(lineLength));
                                    lonInterface.SendDomain0Command(downloadBuffer.Data.ToArray(), node, LonInterface.REQUEST, true);
                                    // No pause between data messages here, only a yield to other
                                    // threads.
                                    Thread.Yield();
                                }
                                else
                                {
                                    // A data record with 0 or 1 byte is not downloaded. Instead it
                                    // triggers the same unacknowledged command that was sent
                                    // before the data, framed by two 2-second pauses.
                                    Thread.Sleep(2000);

                                    sendBuffer.Clear();
                                    sendBuffer.AppendChar((byte)'l');
                                    sendBuffer.AppendChar((byte)2);

                                    lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.UNACK_REPEADTED, false);

                                    Thread.Sleep(2000);
                                }
                            }
                        }

                        // After the last line the device is reported at 100 % and back in
                        // Initialisation while the closing commands go out.
                        LoaderStatus.Progress = 100;
                        LoaderStatus.Status = LoaderStatusType.Initialisation;
                        FireStatusChanged();

                        sendBuffer.Clear();
                        sendBuffer.AppendChar((byte)'o');
                        sendBuffer.AppendChar((byte)1);
                        lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.REQUEST, true);

                        sendBuffer.Clear();
                        sendBuffer.AppendChar((byte)'l');
                        sendBuffer.AppendChar((byte)3);
                        sendBuffer.AppendChar((byte)4);
                        lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.REQUEST, true);

                        sendBuffer.Clear();
                        sendBuffer.AppendChar((byte)'l');
                        sendBuffer.AppendChar((byte)1);
                        lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.ACKNOWLEDGED, true);

                        sendBuffer.Clear();
                        sendBuffer.AppendChar((byte)'l');
                        sendBuffer.AppendChar((byte)2);
                        lonInterface.SendDomain0Command(sendBuffer.Data.ToArray(), node, LonInterface.UNACK_REPEADTED, false);

                        // Done here is per device; the overall status is reported after the loop.
                        LoaderStatus.Status = LoaderStatusType.Done;
                        FireStatusChanged();

                        if (mAborted)
                        {
                            break;
                        }
                    }
                    if (mAborted)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                failed = true;
            }

            // Failed outranks Aborted, which outranks Done. The node fields are cleared because
            // this status is for the whole job, not one device.
            LoaderStatus.Status = failed ? LoaderStatusType.Failed : mAborted ? LoaderStatusType.Aborted : LoaderStatusType.Done;
            LoaderStatus.NeuronString = string.Empty;
            LoaderStatus.Subnet = 0;
            LoaderStatus.Node = 0;
            FireStatusChanged();

            if (mAborted)
            {
                AbortFinishedEvent.Set();
            }
        }

        /// <summary>
        /// Validates the Intel HEX checksum: the last byte must be the two's complement of the low
        /// byte of the sum of all other bytes. For 02 00 00 00 AB CD the sum is 0x17A, with low
        /// byte 0x7A, so the checksum must be 0x86. The read cursor is put back so the caller reads
        /// the record from its length byte.
        /// </summary>
        private bool CheckIntelHexLine(ByteBuffer data)
        {
            byte sum = 0;
            int start = data.ReadCursor;
            for (int i = 0; i < (data.Length - 1); i++)
            {
                sum += data.ReadChar();
            }
            byte targetValue = data.ReadChar();
            byte computed = (byte)((~sum) + 1);
            data.ReadCursor = start;
            return computed == targetValue;
        }

        public override void startLoad()
        {
            // Each call starts a new thread named after DownloadIdent and keeps it in
            // mLoaderThread for abortLoad and Dispose.
            mLoaderThread = new Thread(LoaderProcess);
            mLoaderThread.Name = "Loader_" + DownloadIdent + "_Thread";
            mLoaderThread.Start();
        }
    }
}
