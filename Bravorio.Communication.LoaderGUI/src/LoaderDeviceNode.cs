using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.XtraTreeList;
using Bravorio.Common;
using Bravorio.Common.Version;
using RCICompiler.Contracts.RCIClasses;

namespace Bravorio.Communication.LoaderGUI
{
    /// <summary>
    /// Each node is also the dictionary of its own children, keyed by string, so the tree is built
    /// by nesting nodes.
    /// </summary>
    public class LoaderDeviceNode : Dictionary<string, LoaderDeviceNode>, TreeList.IVirtualTreeListData
    {
        //
        //  The ID of the device, this is the means of addressing it (if unspecified, this will be the same as the name)
        //
        public string DeviceID { get; set; }

        //
        //  The name of the device
        //
        public string DeviceName { get; set; }


        //
        //  The name of the device with count of children if present
        //
        public string DeviceNameText { get; set; }

        //
        //  The current version of the device's code (as a string)
        //
        public string Version { get; set; }

        //
        //  The name of the program
        //
        public string ProgramName { get; set; }

        //
        //  The build date of the current software
        //
        public string BuildDate { get; set; }

        //
        //  The version descriptor on the device
        //
        public VersionComponent VersionDescriptor { get; set; }

        //
        //  The subnet of the device
        //
        public int Subnet { get; set; }

        //
        //  The node of the device
        //
        public int Node { get; set; }

        //
        //  The node's parent
        //
        public LoaderDeviceNode Parent { get; set; }

        //
        //  Is this device up to date?
        //
        public bool IsUpToDate { get; set; }

        //
        //  The editing status of the device
        //
        public NodeStatusType NodeStatus { get; set; }

        /// <summary>
        /// Create the device and set the flags
        /// </summary>
        public LoaderDeviceNode()
        {
            // A device counts as out of date and idle until told otherwise, and has no descriptor
            // until a complete one is parsed.
            IsUpToDate = false;
            NodeStatus = NodeStatusType.nsIdle;
            VersionDescriptor = null;

        }

        /// <summary>
        /// Called to populate the contents of a cell

        /// </summary>
        /// <param name="info"></param>
        public void VirtualTreeGetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo info)
        {
            LoaderDeviceNode device = info.Node as LoaderDeviceNode;
            // Cells are matched on the column caption, so renaming a column caption stops its cell
            // from filling; unmatched captions leave CellData unset.
            switch (info.Column.Caption)
            {
                case "DeviceID":
                    info.CellData = device.DeviceID;
                    break;

                case "DeviceName":
                    info.CellData = device.DeviceName;
                    break;

                case "Device Name":
                    // A child count is appended only when there are children and the subnet is 0,
                    // e.g. "Hub (3)"; otherwise the bare name shows.
                    info.CellData = (((this.Count > 0) && (device.Subnet == 0)) ? device.DeviceName+ " (" + this.Count + ")" : device.DeviceName);
                    break;

                case "Version":
                    info.CellData = device.Version;
                    break;

                case "Subnet":
                    // A subnet of 0 shows as a blank cell; the cast to object lets the int and the
                    // string share one conditional.
                    info.CellData = (device.Subnet != 0) ? (object)device.Subnet : "";
                    break;

                case "Node":
                    // A node of 0 shows blank, in the same way as the subnet.
                    info.CellData = (device.Node != 0) ? (object)device.Node : "";
                    break;

                case "ProgramName":
                    info.CellData = device.ProgramName;
                    break;

                case "BuildDate":
                    info.CellData = device.BuildDate;
                    break;

                case "IsUpToDate":
                    info.CellData = device.IsUpToDate;
                    break;

                case "NodeStatus":
                    info.CellData = device.NodeStatus;
                    break;
            }
        }

        /// <summary>
        /// Temp storage of the device descriptor when it comes back in bits
        /// </summary>
        List<byte> DeviceDescriptorBytesTemp = new List<byte>();

        //
        //  Process a descriptor message from the device
        //
        public bool ProcessVersionDescriptorMessage(RCIGetVersionDescriptor descriptor)
        {
            bool ret = true;
            // Descriptors arrive in pieces, so each piece's bytes are appended until the device
            // marks the message complete, and are decoded together, so that a character split
            // between two pieces stays whole.
            DeviceDescriptorBytesTemp.AddRange(descriptor.EnquiryAndAcknowledge.Data);
            // JSON is parsed only once the final piece has arrived; partial text would not
            // deserialize.
            if (descriptor.EnquiryAndAcknowledge.Complete)
            {
                try
                {
                    VersionDescriptor = Newtonsoft.Json.JsonConvert.DeserializeObject<VersionComponent>(Encoding.UTF8.GetString(DeviceDescriptorBytesTemp.ToArray()));
                }
                catch (Exception)
                {
                    // On a parse failure VersionDescriptor keeps its earlier value and the caller
                    // gets false.
                    ret = false;
                }
                // The buffer is cleared after success or failure alike, so the next descriptor
                // never starts with leftover text.
                DeviceDescriptorBytesTemp.Clear();
            }

            // Pieces that are not yet complete report true.
            return ret;
        }

        /// <summary>
        /// Get the child nodes
        /// </summary>
        /// <param name="info"></param>
        public void VirtualTreeGetChildNodes(DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo info)
        {
            LoaderDeviceNode device = info.Node as LoaderDeviceNode;
            // Children are handed over as a new list in the dictionary's enumeration order.
            info.Children = new List<LoaderDeviceNode>(device.Values);
        }

        /// <summary>
        /// Called to record the contents of a cell. In this case, this is a no-op
        /// </summary>
        /// <param name="info"></param>
        public void VirtualTreeSetCellValue(DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo info)
        {
        }
    }
}
