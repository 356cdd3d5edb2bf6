using System;
using System.Collections.Generic;
using System.Text;

namespace Bravorio.Common
{
    /// <summary>
    /// The name of this class is a little misleading since the methods offers also bit by bit
    /// access of a byte array e.g. for extracting one byte or two bytes (high- and low byte).
    /// </summary>
    public class ConvertHelper
    {
        /// <summary>
        /// Returns the low byte of a ushort value
        /// </summary>
        public static byte LowByte(ushort value)
        {
            // The low 8 bits. For example, 0x1234 gives 0x34.
            return (byte)(value & 0x00FF);
        }

        /// <summary>
        /// Returns the high byte of a ushort value
        /// </summary>
        public static byte HighByte(ushort value)
        {
            // The high 8 bits. For example, 0x1234 gives 0x12.
            return (byte)(value >> 8);
        }

        #region ToString
        /// <summary>
        /// Converts the byte array into a String using the delimited ASCII Character Encoding.
        /// ASCII can only use standard signs, no special characters or diacritical marks.
        /// </summary>
        /// <param name="command"> Raw hex array, given by the generic Bravorio protocol service. </param>
        /// <param name="startIndex"> The StartIndex, from where to read from the array.</param>
        /// <returns>Returns a ASCII encoded String.</returns>
        public static string ReadStringASCII(byte[] command, int startIndex)
        {
            List<byte> StringChars = new List<byte>();
            // Reading stops at the first zero byte or at the array end. Encoding.ASCII maps bytes
            // above 0x7F to '?'.
            for (int i = startIndex; i < command.Length; i++)
            {
                if (command[i] == 0)
                {
                    break;
                }
                else
                {
                    StringChars.Add(command[i]);
                }
            }
            return Encoding.ASCII.GetString(StringChars.ToArray());
        }
        #endregion

        #region To-Conversions
        /// <summary>
        /// Converts one element of a raw hex array into a ushort (16bit, 2 Bytes).
        /// </summary>
        /// <param name="command"> Raw hex array, given by the generic Bravorio protocol service. </param>
        /// <param name="startIndex"> The Startindex, from where to read from the array.</param>
        /// <returns> A ushort value with a range of 0 to 65,535.</returns>
        public static ushort ToUshort(byte[] command, int startIndex)
        {
            // Big-endian: the first byte is the high byte. For example, 12 34 gives 0x1234.
            return (ushort)((command[startIndex] << 8) + command[startIndex + 1]);
        }

        /// <summary>
        /// Converts four elements of a raw hex array into a uint (32bit, 4 Bytes).
        /// </summary>
        /// <param name="command"> Raw hex array, given by the generic Bravorio protocol service. </param>
        /// <param name="startIndex"> The StartIndex, from where to read from the array. </param>
        /// <returns> A uint value with a range of 0 to 4,294,967,295.</returns>
        public static uint ToUint(byte[] command, int startIndex)
        {
            // Big-endian over four bytes. For example, 01 02 03 04 gives 0x01020304.
            return ((uint)command[startIndex] << 24) + ((uint)command[startIndex + 1] << 16) + ((uint)command[startIndex + 2] << 8) + command[startIndex + 3];
        }

        public static int ToInt(byte[] command, int startIndex)
		{
            // The arithmetic is done in int, so a first byte of 0x80 or more gives a negative
            // result, as a signed 32-bit value should.
            return (command[startIndex] << 24) + (command[startIndex + 1] << 16) + (command[startIndex + 2] << 8) + command[startIndex + 3];

		}

        #region ToShorts
        public static short ToShort(byte[] command, int startIndex)
        {
            // The cast to short reinterprets the 16 bits, so FF FE gives -2.
            return (short)((command[startIndex] << 8) + command[startIndex + 1]);
        }
        #endregion

        #region Doubles

        
        public static double ToDoubleOfScaledShort(byte[] command, int startIndex, int scalingFactor)
        {
            // The signed raw value is divided by the factor. For example, raw 1234 with factor 100
            // gives 12.34. A factor of 0 gives infinity or NaN and does not throw.
            return (double)ToShort(command, startIndex) / scalingFactor;
        }

        public static double MotorolaToDouble(byte[] command, int startIndex)
        {
            // The four bytes are reversed so that a big-endian IEEE single can be read by
            // BitConverter on a little-endian machine.
            return BitConverter.ToSingle(new byte[] { command[startIndex + 3], command[startIndex + 2], command[startIndex + 1], command[startIndex] }, 0);
        }

        #endregion Doubles

        #endregion To-Conversions

        #region FromConversions
        /// <summary>
        /// Converts float value to byte array. 
        /// </summary>
        public static byte[] FloatToMotorola(float value)
        {
            byte[] array = System.BitConverter.GetBytes(value);
            // The result is the big-endian (most significant byte first) form of the little-endian
            // bytes from BitConverter.
            byte[] motorolaArray = { array[3], array[2], array[1], array[0] };
            return motorolaArray;
        }

        /// <summary>
        /// Converts uint value of four bytes to byte array. 
        /// </summary>
        public static byte[] UintToByteArray(uint value)
        {
            byte[] array = System.BitConverter.GetBytes(value);
            byte[] motorolaArray = { array[3], array[2], array[1], array[0] };
            return motorolaArray;
        }
        #endregion FromConversions
    }
}
