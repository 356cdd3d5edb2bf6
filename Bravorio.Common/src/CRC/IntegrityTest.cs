using System;
using System.Linq;

namespace Bravorio.Common.CRC
{
    /// <summary>
    /// Abstract class for checking byte blocks for integrity in a protocol.
    /// </summary>
    public abstract class IntegrityTest
    {
        protected uint RemainderLength;

        public IntegrityTest(uint remainderLength)
        {
            this.RemainderLength = remainderLength;

            // A virtual call from the constructor runs the derived Reset before the derived
            // constructor body. That is harmless here because the derived Reset only zeroes a
            // field.
            this.Reset();
        }

        /// <summary>
        /// Resets an internal packet data for a new calculation
        /// </summary>
        public virtual void Reset()
        {
            // nothing to do in this implementation
        }

        /// <summary>
        /// Check for every single byte in the block using the method CheckByte(byte dataByte).
        /// </summary>
        public virtual void CheckBlock(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                CheckByte(buffer[i]);
            }
        }

        public virtual uint GetRemainderLength()
        {
            return this.RemainderLength;
        }

        /// <summary>
        /// Method to check whether the packets integrity was checked without errors
        /// </summary>
        public virtual bool Successful()
        {
            // A remainder of all zeros is taken as success, which holds when the received check
            // bytes were fed in along with the data.
            return this.GetRemainder().All(x => x == 0);
        }

        /// <summary>
        /// Method to check whether the calculated remainder matches an input array.
        /// </summary>
        /// <param name="comparand">Remainder that is to be checked to match the calculated remainder</param>
        /// <returns>Boolean value whether calculated remainder and input remainder mathes</returns>
        public virtual bool RemainderMatches(byte[] comparand)
        {
            byte[] remainder = this.GetRemainder();
            // The length is checked first so that the loop below cannot index past either array.
            if (remainder.Length != comparand.Length)
            {
                return false;
            }
            for (int i = 0; i < comparand.Length; i++)
            {
                if (comparand[i] != remainder[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Integrity test of a single byte.
        /// </summary>
        public abstract void CheckByte(byte dataByte);

        /// <summary>
        /// Returns the resulting CRC value of the internal remainder.
        /// depending on the CheckByte used before, e.g. short for A24 or uint for A32.
        /// </summary>
        /// <returns> Integrity controlbyte.</returns>
        public abstract byte[] GetRemainder();
    }
}
