namespace Bravorio.Common.CRC
{
    /// <summary>
    /// 16-bit cyclic redundancy check of the LON download (CCITT polynomial x^16 + x^12 + x^5 + 1,
    /// start value 0). Feeding the big-endian remainder after the data leaves a remainder of zero.
    /// </summary>
    public class LON16CRC : IntegrityTest
    {
        private const ushort cPolynomial = 0x1021;

        protected ushort InternalRemainder;

        public LON16CRC()
            : base(2)
        {
            // nothing to do
        }

        public override void Reset()
        {
            InternalRemainder = 0;
        }

        public override void CheckByte(byte dataByte)
        {
            InternalRemainder ^= (ushort)(dataByte << 8);
            for (int bit = 0; bit < 8; bit++)
            {
                InternalRemainder = (InternalRemainder & 0x8000) != 0
                    ? (ushort)((InternalRemainder << 1) ^ cPolynomial)
                    : (ushort)(InternalRemainder << 1);
            }
        }

        public override byte[] GetRemainder()
        {
            // Big-endian, 2 bytes, matching the length of 2 passed to the base class.
            return new byte[] { (byte)(InternalRemainder >> 8), (byte)(InternalRemainder & 0xFF) };
        }
    }
}
