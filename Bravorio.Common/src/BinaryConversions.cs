/*
 * Turns hex text into bytes, splitting it on a separator or, when hasSeperator is false, cutting
 * it into consecutive two-character pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Common
{
    public class BinaryConversions
    {
        public static byte[] HexStringToBytes(string hex, bool hasSeperator = true, char separator=' ')
        {
           
        
            string[] strBytes;
            if (hasSeperator)
            {
                strBytes = hex.Split(separator);
            }
            else
            {
                var strBytesList = new List<string>();
                // The i + 1 bound keeps only whole pairs, so an odd last character is dropped:
                // "ABC" gives one byte, 0xAB.
                for (int i = 0; i + 1 < hex.Length; i += 2)
                {
                    strBytesList.Add(hex.Substring(i, 2));
                }
                strBytes = strBytesList.ToArray();
            }
            int numBytes = strBytes.Length;
            byte[] bytes = new byte[numBytes];
            for (int i = 0; i < numBytes; i++)
            {
                // Parse failures throw.
                bytes[i] = Convert.ToByte(strBytes[i], 16);
            }
            return bytes;
        }
    }
}
