/*
 * Computes a 24-bit table-driven CRC one byte at a time, keeping the running remainder in
 * InternalRemainder between calls. Callers Reset, feed bytes in stream order through CheckByte or
 * CheckBlock, then read the three remainder bytes with GetRemainder or compare them through the
 * base class's Successful and RemainderMatches.
 */
namespace Bravorio.Common.CRC
{
    /// <summary>
    /// Implementation of method A24 of the PICO protocol cyclic redundancy checks.
    /// </summary>
    public class A24CRC : IntegrityTest
    {
        /// <summary>
        /// Only the low 24 bits are used; every update masks the shifted value back to 24 bits.
        /// </summary>
        protected uint InternalRemainder;

        /// <summary>
        /// Three is what GetRemainderLength reports and equals the byte count GetRemainder returns.
        /// </summary>
        public A24CRC()
            : base(3)
        {
            // nothing to do
        }

        /// <summary>
        /// Must be called before each new message, since the remainder otherwise carries over from
        /// earlier bytes.
        /// </summary>
        public override void Reset()
        {
            InternalRemainder = 0;
        }

        public override void CheckByte(byte dataByte)
        {            
            // The top remainder byte xored with the input picks the table entry, which is xored
            // into the remainder shifted up a byte; e.g. remainder 0x123456 with byte 0x12 gives
            // index 0, entry 0, and remainder 0x345600.
            InternalRemainder = ((InternalRemainder << 8) & 0xffffff) ^ Byte_Remainder[((InternalRemainder >> 16) & 0xFF) ^ dataByte];
        }

        public override void CheckBlock(byte[] buffer)
        {
            // Repeats the CheckByte step inline rather than calling it, so both must change
            // together; an empty buffer leaves the remainder unchanged.
            for (int i = 0; i < buffer.Length; i++)
            {
                InternalRemainder = ((InternalRemainder << 8) & 0xffffff) ^ Byte_Remainder[((InternalRemainder >> 16) & 0xFF) ^ buffer[i]];
            }
        }

        public override byte[] GetRemainder()
        {
            // Most significant byte first, so 0x345600 becomes 34 56 00.
            return new byte[] { (byte)((InternalRemainder >> 16) & 0xFF),
                                (byte)((InternalRemainder >> 8) & 0xFF), 
                                (byte)(InternalRemainder & 0xFF) };
        }

        // this array contains the remainder for a input byte (0 - 255) (2 bytes datatype) (hexidecimal+decimal)
        private static ushort[] Byte_Remainder = new ushort[]
        {
            0x0000, 439   , 878  , 729  , 1756 , 1899, 1458, 1029,
            3512  , 3087  , 3798 , 3937 , 2916 , 2771, 2058, 2493,
            7024  , 6855  , 6174 , 6569 , 7596 , 7195, 7874, 8053,
            5832  , 6015  , 5542 , 5137 , 4116 , 4515, 4986, 4813,
            14048 , 14167 , 13710, 13369, 12348, 12683, 13138, 13029,
            15192 , 15087 , 14390, 14721, 15748, 15411, 16106, 16221,
            11664 , 11303 , 12030, 12105, 11084, 11003, 10274, 10645,
            8232  , 8607  , 9030 , 8945 , 9972 , 10051, 9626 , 9261,
            28096 , 27767 , 28334, 28441, 27420, 27307, 26738, 27077,
            24696 , 25039 , 25366, 25249, 26276, 26387, 26058, 25725,
            30384 , 30471 , 30174, 29801, 28780, 29147, 29442, 29365,
            31496 , 31423 , 30822, 31185, 32212, 31843, 32442, 32525,
            23328 , 23191 , 22606, 23033, 24060, 23627, 24210, 24357,
            22168 , 22319 , 22006, 21569, 20548, 20979, 21290, 21149,
            16464 , 16871 , 17214, 17033, 18060, 18235, 17890, 17493,
            19944 , 19551 , 20102, 20273, 19252, 19075, 18522, 18925,
            56192 , 55863 , 55534, 55641, 56668, 56555, 56882, 57221,
            54840 , 55183 , 54614, 54497, 53476, 53587, 54154, 53821,
            49392 , 49479 , 50078, 49705, 50732, 51099, 50498, 50421,
            52552 , 52479 , 52774, 53137, 52116, 51747, 51450, 51533,
            60768 , 60631 , 60942, 61369, 60348, 59915, 59602, 59749,
            57560 , 57711 , 58294, 57857, 58884, 59315, 58730, 58589,
            62992 , 63399 , 62846, 62665, 61644, 61819, 62370, 61973,
            64424 , 64031 , 63686, 63857, 64884, 64707, 65050, 65453,
            46656 , 47095 , 46382, 46233, 45212, 45355, 46066, 45637,
            48120 , 47695 , 47254, 47393, 48420, 48275, 48714, 49149,
            44336 , 44167 , 44638, 45033, 44012, 43611, 43138, 43317,
            41096 , 41279 , 41958, 41553, 42580, 42979, 42298, 42125,
            32928 , 33047 , 33742, 33401, 34428, 34763, 34066, 33957,
            36120 , 36015 , 36470, 36801, 35780, 35443, 34986, 35101,
            39888 , 39527 , 39102, 39177, 40204, 40123, 40546, 40917,
            38504 , 38879 , 38150, 38065, 37044, 37123, 37850, 37485
        };
    }
}
