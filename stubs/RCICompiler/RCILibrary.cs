// Stand-in for the RCI command library (RCICompiler.Contracts): builds and reads the RCI messages
// the loader GUI exchanges with LON devices, in the layout of rci-layout.txt beside this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RCICompiler.Contracts.RCIClasses;

namespace RCICompiler.Contracts
{
    /// <summary>
    /// An RCI message: a 16-bit command code, high byte first, then the command's fields.
    /// </summary>
    public class RCICommandBase
    {
        public ushort Code { get; protected set; }

        public bool IsAnswer { get; protected set; }

        /// <summary>
        /// Bytes of the message this command was read from.
        /// </summary>
        public int BinaryLength { get; protected set; }

        public RCICommandBase(ushort code, bool isAnswer)
        {
            Code = code;
            IsAnswer = isAnswer;
        }

        /// <summary>
        /// The message as hex byte text, for example "00 5B 01".
        /// </summary>
        public string SerializeToCSString()
        {
            List<byte> data = new List<byte>();
            int code = Code | (IsAnswer ? RCILibrary.Layout("Answer") : 0);
            data.Add((byte)(code >> 8));
            data.Add((byte)code);
            data.AddRange(Fields());
            return BitConverter.ToString(data.ToArray()).Replace("-", " ");
        }

        protected virtual byte[] Fields()
        {
            return new byte[0];
        }

        /// <summary>
        /// Reads the fields that follow the code.
        /// </summary>
        protected virtual void Read(byte[] data)
        {
        }

        internal static RCICommandBase Create(byte[] data)
        {
            int answer = RCILibrary.Layout("Answer");
            int code = data.Length >= 2 ? (data[0] << 8 | data[1]) : 0;
            RCICommandBase command = RCILibrary.GetInstance().CreateRCICommand(code & ~answer, false, (code & answer) != 0);
            command.BinaryLength = data.Length;
            command.Read(data);
            return command;
        }
    }

    public class RCILibrary
    {
        private static readonly RCILibrary sInstance = new RCILibrary();
        private static Dictionary<string, int> sLayout;

        public static RCILibrary GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// A code or offset of rci-layout.txt.
        /// </summary>
        public static int Layout(string name)
        {
            if (sLayout == null)
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(RCILibrary).Assembly.Location), "rci-layout.txt");
                sLayout = File.ReadAllLines(path).Where(x => !x.StartsWith("#") && x.Trim().Length > 0)
                    .Select(x => x.Split(' ')).ToDictionary(x => x[0], x => int.Parse(x[1]));
            }
            return sLayout[name];
        }

        /// <summary>
        /// A command with the given code: an enquiry, or the device's answer when acknowledge is set.
        /// Codes without their own class give a plain RCICommandBase.
        /// </summary>
        public RCICommandBase CreateRCICommand(int rciNumber, bool enquiry, bool acknowledge)
        {
            if (rciNumber == Layout("GetVersion"))
                return new RCIGetVersion(acknowledge);
            if (rciNumber == Layout("GetVersionDescriptor"))
                return new RCIGetVersionDescriptor(acknowledge);
            return new RCICommandBase((ushort)rciNumber, acknowledge);
        }

        /// <summary>
        /// Reads a message from its hex byte text, as the LON driver passes a device's answer on.
        /// </summary>
        public RCICommandBase CreateRCICommand(string data)
        {
            string[] bytes = data.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return RCICommandBase.Create(bytes.Select(x => Convert.ToByte(x, 16)).ToArray());
        }
    }
}
