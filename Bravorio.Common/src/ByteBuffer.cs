using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bravorio.Common
{
    /// <summary>
    /// Growable byte list with an independent read cursor. Appends always go to the end, and reads
    /// start at ReadCursor.
    /// </summary>
    public class ByteBuffer
    {
        #region Properties

        /// <summary>
        /// The byte data of the ByteBuffer
        /// </summary>
        public List<byte> Data { get; private set; }

        /// <summary>
        /// Read cursor tells where to read next from buffer.
        /// </summary>
        public int ReadCursor
        {
            get;
            set;
        }

        /// <summary>
        /// If set, multi-byte values are written and read in big endian byte order,
        /// otherwise the bytes are used as such (little endian).
        /// </summary>
        public bool EndianConversion { get; private set; }

        #endregion Properties

        #region Constructor

        public ByteBuffer(byte[] data = null, bool endianConversion = true)
        {
            Data = new List<byte>();
            if (data != null)
            {
                // The list is built from a copy of the array, so later changes to the caller's
                // array do not reach the buffer.
                Data = new List<byte>(data);
            }
            ReadCursor = 0;
            EndianConversion = endianConversion;
        }

        #endregion Constructor

        public int Length
        {
            get
            {
                if (Data != null)
                {
                    return Data.Count;
                }
                return 0;
            }
        }

        public void Clear()
        {
            Data.Clear();
            ReadCursor = 0;
        }

        /// <summary>
        /// Return the remaining unread length of the buffer. 
        /// Remaining length is calculated with the total length of the data buffer minus the read cursor.
        /// </summary>
        /// <returns>Returns the remaining length of the buffer. If the buffer is null, the function returns 0</returns>
        public int GetRemainingLength()
        {
            int remainingLength = 0;
            if (Data != null)
            {
                // This can go negative if ReadCursor was set past the end, because the setter does
                // no range check.
                remainingLength = this.Length - this.ReadCursor;
            }
            return remainingLength;
        }

        /// <summary>
        /// Returns a sub buffer based on a start position (startPosition) and a length (length). The data out of the scope can not be included
        /// in the sub buffer (e.g.: startPosition+length &lt; buffer.length) 
        /// </summary>
        /// <param name="startPosition">In the interval [0:buffer.length]</param>
        /// <param name="length">In the interval [0:buffer.length]</param>
        /// <returns>The subbuffer contains the data of ByteBuffer starting at startPosition and ending at startPosition+length. </returns>
        public ByteBuffer SubBuffer(int startPosition, int length)
        {
            // The cursor of the sub buffer is kept at the same absolute data position. For
            // example, with cursor 10 and start 4 the new cursor is 6, and a cursor before the
            // start is clamped to 0.
            int subCursor = this.ReadCursor - startPosition;

            // Start and length are clamped so the copy stays inside the data. For example, with a
            // count of 8, start 6 and length 5 give length 2.
            startPosition = (startPosition < this.Data.Count) ? startPosition : this.Data.Count;
            length = ((startPosition + length) < this.Data.Count) ? length : this.Data.Count - startPosition;
            subCursor = subCursor >= 0 ? subCursor : 0;
            byte[] subData = new byte[length];
            Array.Copy(this.Data.ToArray(), startPosition, subData, 0, length);
            return new ByteBuffer(subData, EndianConversion) { ReadCursor = subCursor };
        }

        /// <summary>
        /// Searches for the next index of the input byte to search with starting at the read cursor.
        /// </summary>
        /// <param name="byteToSearch">The byte to search in the buffer.</param>
        /// <returns>First occurance of the byte at/after the read cursor. Returns -1 if read cursor is at end (cursor == length) or byte is not 
        /// part of the buffer from read cursor to end of the buffer.</returns>
        public int GetNextIndexOf(byte byteToSearch)
        {
            // The search starts at the cursor, so bytes that were already read are never matched.
            for (int i = this.ReadCursor; i < Data.Count; i++)
            {
                if (byteToSearch.Equals(Data[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        #region append methods

        public void AppendData(byte[] dataToAppend)
        {
            Data.AddRange(dataToAppend);
        }

        public void AppendChar(byte value)
        {
            Data.Add(value);
        }

        /// <summary>
        /// All append methods write the most significant byte first when EndianConversion is set.
        /// For example, 0x1234 becomes 12 34.
        /// </summary>
        public void AppendCardinal(UInt16 value)
        {
            byte[] array = BitConverter.GetBytes(value);
            if (EndianConversion)
            {
                array = new byte[] { array[1], array[0] };
            }
            AppendData(array);
        }

        public void AppendInteger(Int16 value)
        {
            byte[] array = BitConverter.GetBytes(value);
            if (EndianConversion)
            {
                array = new byte[] { array[1], array[0] };
            }
            AppendData(array);
        }

        public void AppendLongCard(UInt32 value)
        {
            byte[] array = BitConverter.GetBytes(value);
            if (EndianConversion)
            {
                array = new byte[] { array[3], array[2], array[1], array[0] };
            }
            AppendData(array);
        }

        public void AppendLongInt(Int32 value)
        {
            byte[] array = BitConverter.GetBytes(value);
            if (EndianConversion)
            {
                array = new byte[] { array[3], array[2], array[1], array[0] };
            }
            AppendData(array);
        }

        public void AppendReal(float value)
        {
            byte[] array = BitConverter.GetBytes(value);
            if (EndianConversion)
            {
                array = new byte[] { array[3], array[2], array[1], array[0] };
            }
            AppendData(array);
        }

        public void AppendStringASCII(string value)
        {
            // Characters are written as one byte each in ISO-8859-1, so code points 0-255 keep
            // their value, unlike ASCII, which is limited to 7 bits.
            AppendData(Encoding.GetEncoding("ISO-8859-1").GetBytes(value));
        }

        public void AppendStringUTF8(string value)
        {
            AppendData(Encoding.UTF8.GetBytes(value));
        }

        #endregion append methods

        #region read methods

        /// <summary>
        /// Returns part of data starting at the read cursor, defined by length.
        /// ReadPosition is increased by length.
        /// If the requested length exceeds the end of the buffer, only the data up to
        /// the end of the buffer is returned.
        /// </summary>
        /// <param name="length">The size the array should be</param>
        public byte[] ReadData(int length)
        {
            // The cursor is first pulled back to the end if it is past it, so the copy below never
            // starts beyond the data.
            this.ReadCursor = (this.ReadCursor > this.Data.Count) ? this.Data.Count : this.ReadCursor;
            // The length is cut so that a short buffer returns fewer bytes instead of throwing.
            // Callers of the fixed-size reads must therefore have enough bytes left.
            length = ((this.ReadCursor + length) > this.Data.Count) ? (this.Data.Count - this.ReadCursor) : length;
            
            byte[] bytes = new byte[length];
            Array.Copy(this.Data.ToArray(), this.ReadCursor, bytes, 0, length);
            // The cursor moves by the number of bytes actually returned, not by the number
            // requested.
            this.ReadCursor += length;
            return bytes;
        }

        public byte ReadChar()
        {
            // An empty remainder returns a zero-length array, so indexing it throws.
            return ReadData(1)[0];
        }

        public UInt16 ReadCardinal()
        {
            // If fewer than 2 bytes remain, the swap or the BitConverter call throws. The 4-byte
            // reads behave the same way.
            byte[] array = ReadData(2);
            if (EndianConversion)
            {
                array = new byte[] { array[1], array[0] };
            }
            return BitConverter.ToUInt16(array, 0);
        }

        public Int16 ReadInteger()
        {
            byte[] array = ReadData(2);
            if (EndianConversion)
            {
                array = new byte[] { array[1], array[0] };
            }
            return BitConverter.ToInt16(array, 0);
        }

        public UInt32 ReadLongCard()
        {
            byte[] array = ReadData(4);
            if (EndianConversion)
            {
                array = new byte[] { array[3], array[2], array[1], array[0] };
            }
            return BitConverter.ToUInt32(array, 0);
        }

        public Int32 ReadLongInt()
        {
            byte[] array = ReadData(4);
            if (EndianConversion)
            {
                array = new byte[] { array[3], array[2], array[1], array[0] };
            }
            return BitConverter.ToInt32(array, 0);
        }

        public float ReadReal()
        {
            byte[] array = ReadData(4);
            if (EndianConversion)
            {
                array = new byte[] { array[3], array[2], array[1], array[0] };
            }
            return BitConverter.ToSingle(array, 0);
        }

        /// <summary>
        /// ASCII reading of a string of a length. The reading is done from read position to a specified length.
        /// If a String Terminator is read (equals to 0) reading will be stoped. Read cursor will be increased by the read bytes; the terminator is not consumed.
        /// </summary>
        /// <param name="length">Length of the string</param>
        /// <returns>A string with a length imported as a parameter.</returns>
        public string ReadStringASCII(int length)
        {
            // The string ends at the first zero at or after the cursor, or at the requested
            // length, whichever comes first. The zero is left unread, so the next read starts on
            // it.
            int endIndex = this.GetNextIndexOf(0x00);
            if (endIndex >= 0)
            {
                length = ((length + ReadCursor) > endIndex) ? endIndex - ReadCursor : length;
            }
            else
            {
                length = ((length + ReadCursor) > Length) ? Length - ReadCursor : length;
            }
            return Encoding.GetEncoding("ISO-8859-1").GetString(ReadData(length));
        }

        /// <summary>
        /// UTF8 string reading between read cursor and first 0. If no 0 exist, the read cursor to end is used for returning a string.
        /// Read cursor will be increased by the read bytes; the terminator is not consumed.
        /// </summary>
        public string ReadStringUTF8()
        {
            int endIndex = this.GetNextIndexOf(0x00);
            if (endIndex < 0)
            {
                endIndex = Length;
            }
            // The read length is the distance from the cursor to the terminator or to the end. It
            // is zero when the cursor is already on a zero byte.
            return Encoding.UTF8.GetString(ReadData(endIndex - ReadCursor));
        }

        #endregion read methods

        public override string ToString()
        {
            // The result is formatted as "0A 1B 2C": hex pairs separated by spaces.
            return BitConverter.ToString(this.Data.ToArray()).Replace("-", " ");
        }

        /// <summary>
        /// Converts the Data to a byte array.
        /// </summary>
        /// <returns>The byte array contains all data of the buffer.</returns>
        public byte[] ToByteArray()
        {
            return Data.ToArray();
        }
    }
}
