/*
 * Holds one download object with the device nodes it targets and a status, starting with no
 * targets and the initializing status.
 */
using System.Collections.Generic;

namespace Bravorio.Communication.LoaderGUI
{
    public class DownloadDescriptor
    {
        public DownloadObject Descriptor { get; set; }

        public List<LoaderDeviceNode> DownloadTargets { get; set; }

        public DownloadDescriptorStatusType Status { get; set; }

        public DownloadDescriptor()
        {
            // Created here so callers can add targets straight away, though the public setter can
            // still replace it.
            DownloadTargets = new List<LoaderDeviceNode>();
            Status = DownloadDescriptorStatusType.ddsInitializing;
        }
    }
}
