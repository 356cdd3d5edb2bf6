/*
 * Packs and unpacks 16- and 32-bit numbers and floats in big-endian byte order, with the most
 * significant byte first, inside byte command buffers.
 */
using System;

namespace Bravorio.Utilities.ByteConverter
{
    public class ConvertHelper
    {
        public static byte LowByte(ushort value)
        {
            return (byte)(value & 0xFF);
        }

        public static byte HighByte(ushort value)
        {
            return (byte)(value >> 8);
        }

        public static ushort ToUshort(byte[] command, int startIndex)
        {
            // Example: bytes 0x12, 0x34 at startIndex give 0x1234.
            return (ushort)((command[startIndex] << 8) + command[startIndex + 1]);
        }

        public static uint ToUint(byte[] command, int startIndex)
        {
            return ((uint)command[startIndex] << 24) + ((uint)command[startIndex + 1] << 16) +
                   ((uint)command[startIndex + 2] << 8) + (uint)command[startIndex + 3];
        }

        public static int ToInt(byte[] command, int startIndex)
        {
            return (command[startIndex] << 24) + (command[startIndex + 1] << 16) +
                   (command[startIndex + 2] << 8) + command[startIndex + 3];
        }

        public static short ToShort(byte[] command, int startIndex)
        {
            // The cast reads the 16-bit result as signed, so 0xFF, 0xFE gives -2.
            return (short)((command[startIndex] << 8) + command[startIndex + 1]);
        }

        public static double ToDoubleOfScaledShort(byte[] command, int startIndex, int scalingFactor)
        {
            // Example: 0xFF, 0xFE with a factor of 10 gives -0.2.
            return ToShort(command, startIndex) / (double)scalingFactor;
        }

        public static double MotorolaToDouble(byte[] command, int startIndex)
        {
            // BitConverter uses the machine's byte order, so reversing the four big-endian bytes
            // gives the right float on a little-endian machine.
            byte[] bytes = {command[startIndex+3], command[startIndex+2], command[startIndex+1], command[startIndex]};
            return BitConverter.ToSingle(bytes, 0);
        }

        public static byte[] FloatToMotorola(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            // Reversed so that the most significant byte comes first.
            return new byte[] { bytes[3], bytes[2], bytes[1], bytes[0] };
        }

        public static byte[] UintToByteArray(uint value)
        {
            var bytes = BitConverter.GetBytes(value);
            return new byte[] {bytes[3], bytes[2], bytes[1], bytes[0]};
        }
    }
}
