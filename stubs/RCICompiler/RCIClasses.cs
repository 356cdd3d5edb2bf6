// Stand-in for the RCI command library (RCICompiler.Contracts): the version commands the loader
// GUI sends to LON devices and reads back, in the layout of rci-layout.txt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RCICompiler.Contracts.Structure;

namespace RCICompiler.Contracts.RCIClasses
{
    /// <summary>
    /// Asks a device for one part of its version, chosen by the function.
    /// </summary>
    public class RCIGetVersion : RCICommandBase
    {
        public enum FunctionEnum
        {
            VersionEnquiry,
            ProgramNameEnquiry,
            BuildDateEnquiry
        }

        public class EnquiryType
        {
            public FunctionEnum Function { get; set; }
        }

        public class EnquiryAndAcknowledgeType : EnquiryType
        {
            public VersionType Version { get; } = new VersionType();
        }

        public EnquiryType Enquiry { get; } = new EnquiryType();

        public EnquiryAndAcknowledgeType EnquiryAndAcknowledge { get; } = new EnquiryAndAcknowledgeType();

        public RCIGetVersion(bool isAnswer)
            : base((ushort)RCILibrary.Layout("GetVersion"), isAnswer)
        {
        }

        protected override byte[] Fields()
        {
            byte[] fields = new byte[RCILibrary.Layout("Function") - 1];
            fields[fields.Length - 1] = (byte)RCILibrary.Layout(Enquiry.Function.ToString());
            return fields;
        }

        protected override void Read(byte[] data)
        {
            int function = RCILibrary.Layout("Function");
            if (data.Length <= function)
                return;
            FunctionEnum value = Enum.GetValues(typeof(FunctionEnum)).Cast<FunctionEnum>().FirstOrDefault(x => RCILibrary.Layout(x.ToString()) == data[function]);
            Enquiry.Function = EnquiryAndAcknowledge.Function = value;
            byte[] field = data.Skip(RCILibrary.Layout("Data")).ToArray();
            VersionType version = EnquiryAndAcknowledge.Version;
            if (value == FunctionEnum.VersionEnquiry && field.Length >= 3)
            {
                version.VersionReleaseSubrelease.Version = field[0];
                version.VersionReleaseSubrelease.Release = field[1];
                version.VersionReleaseSubrelease.Subrelease = field[2];
            }
            else if (value == FunctionEnum.ProgramNameEnquiry)
                version.ProgramName.ProgramName = Encoding.ASCII.GetString(field);
            else if (value == FunctionEnum.BuildDateEnquiry)
                version.BuildDate.BuildTimeStamp = Encoding.ASCII.GetString(field);
        }
    }

    /// <summary>
    /// Asks a device for its version descriptor, JSON text that comes back in pieces.
    /// </summary>
    public class RCIGetVersionDescriptor : RCICommandBase
    {
        public class EnquiryAndAcknowledgeType
        {
            public List<byte> Data { get; } = new List<byte>();

            public bool Complete { get; set; }
        }

        public EnquiryAndAcknowledgeType EnquiryAndAcknowledge { get; } = new EnquiryAndAcknowledgeType();

        public RCIGetVersionDescriptor(bool isAnswer)
            : base((ushort)RCILibrary.Layout("GetVersionDescriptor"), isAnswer)
        {
        }

        protected override void Read(byte[] data)
        {
            int complete = RCILibrary.Layout("Complete");
            EnquiryAndAcknowledge.Complete = data.Length > complete && data[complete] != 0;
            EnquiryAndAcknowledge.Data.AddRange(data.Skip(RCILibrary.Layout("Data")));
        }
    }
}
