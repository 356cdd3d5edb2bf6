/*
 * Holds shared string names for the LON driver, loader, USB board driver and standard LON
 * interface, plus a buffer size.
 */
using System;
using log4net;

namespace Bravorio.Communication.Common
{
    public class CommunicationConstants
    {
        public const int cBufferSize = 1000;

        public const String cLonDriverName = "LonDriver";
        public const String cLonLoaderName = "LonLoader";
        public const String cUsbBoardDriverName = "UsbBoardDriver";

        public const String cStandardLonInterfaceName = "StdLonInterface";
    }
}
