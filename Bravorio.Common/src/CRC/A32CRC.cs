/*
 * Computes a 32-bit table-driven CRC byte by byte, holding the running remainder in
 * InternalRemainder across calls. The expected sequence is Reset, then CheckByte or CheckBlock
 * over the data in order, then GetRemainder for four bytes or the base class checks that compare
 * them.
 */
namespace Bravorio.Common.CRC
{
    /// <summary>
    /// Implements A32 algorithm of the PICO protocol cyclic redundancy checks.
    /// </summary>
    public class A32CRC : IntegrityTest
    {
        protected uint InternalRemainder; // 4 byte remainder

        /// <summary>
        /// Four is what GetRemainderLength reports and matches the bytes GetRemainder returns.
        /// </summary>
        public A32CRC()
            : base(4)
        {
            // nothing to do
        }

        /// <summary>
        /// Clears the remainder so a new message does not inherit earlier bytes.
        /// </summary>
        public override void Reset()
        {
            InternalRemainder = 0;
        }

        public override void CheckByte(byte dataByte)
        {
            // Shifting the uint left by 8 drops its top byte, which is xored with the input to
            // pick the table entry; e.g. remainder 0x11223344 with byte 0x11 gives index 0, entry
            // 0, and remainder 0x22334400. The index always stays within 0 to 255 because the
            // shift by 24 leaves one byte.
            InternalRemainder = (InternalRemainder << 8) ^ Byte_Remainder[(int)((InternalRemainder >> 24) ^ dataByte)];
        }

        public override void CheckBlock(byte[] buffer)
        {
            // Same step as CheckByte written inline, so the two must be changed together; an empty
            // buffer changes nothing.
            for (int i = 0; i < buffer.Length; i++)
            {
                InternalRemainder = ((InternalRemainder << 8)) ^ Byte_Remainder[(int)((InternalRemainder >> 24) ^ buffer[i])];
            }
        }

        public override byte[] GetRemainder()
        {
            // UintToByteArray reverses the BitConverter bytes, so on a little-endian host the
            // result is most significant byte first, e.g. 22 33 44 00.
            return ConvertHelper.UintToByteArray(InternalRemainder);
        }

        // this array contains the remainder for a input byte
        private static ushort[] Byte_Remainder = new ushort[]
        {
                0, 327, 654, 969, 1308, 1115, 1938, 1749,
                2616, 2943, 2230, 2545, 3876, 3683, 3498, 3309,
                5232, 5431, 5886, 6073, 4460, 4139, 5090, 4773,
                7752, 7951, 7366, 7553, 6996, 6675, 6618, 6301,
                10464, 10663, 10862, 11049, 11772, 11451, 12146, 11829,
                8920, 9119, 8278, 8465, 10180, 9859, 9546, 9229,
                15504, 15831, 15902, 16217, 14732, 14539, 15106, 14917,
                13992, 14319, 13350, 13665, 13236, 13043, 12602, 12413,
                20928, 20615, 21326, 21001, 21724, 21915, 22098, 22293,
                23544, 23231, 22902, 22577, 24292, 24483, 23658, 23853,
                17840, 17655, 18238, 18041, 16556, 16875, 16930, 17253,
                20360, 20175, 19718, 19521, 19092, 19411, 18458, 18781,
                31008, 30823, 31662, 31465, 31804, 32123, 32434, 32757,
                29464, 29279, 29078, 28881, 30212, 30531, 29834, 30157,
                27984, 27671, 28638, 28313, 26700, 26891, 27330, 27525,
                26472, 26159, 26086, 25761, 25204, 25395, 24826, 25021,
                41856, 41671, 41230, 41033, 42652, 42971, 42002, 42325,
                43448, 43263, 43830, 43633, 44196, 44515, 44586, 44909,
                47088, 46775, 46462, 46137, 45804, 45995, 45154, 45349,
                48584, 48271, 48966, 48641, 47316, 47507, 47706, 47901,
                35680, 35367, 35310, 34985, 36476, 36667, 36082, 36277,
                33112, 32799, 33750, 33425, 33860, 34051, 34506, 34701,
                40720, 40535, 40350, 40153, 39436, 39755, 39042, 39365,
                38184, 37999, 38822, 38625, 36916, 37235, 37562, 37885,
                62016, 62215, 61646, 61833, 63324, 63003, 62930, 62613,
                63608, 63807, 64246, 64433, 64868, 64547, 65514, 65197,
                58928, 59255, 58558, 58873, 58156, 57963, 57762, 57573,
                60424, 60751, 61062, 61377, 59668, 59475, 60314, 60125,
                55968, 56295, 55342, 55657, 57276, 57083, 56626, 56437,
                53400, 53727, 53782, 54097, 54660, 54467, 55050, 54861,
                52944, 53143, 52318, 52505, 52172, 51851, 51522, 51205,
                50408, 50607, 50790, 50977, 49652, 49331, 50042, 49725
        };
    }
}
