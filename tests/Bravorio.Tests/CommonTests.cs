/*
 * Unit tests of the common library: big-endian byte buffer encoding and reading, three CRC
 * classes, hex parsing, time mark conversion, the XML resource file round trip and nested version
 * lookups. Each test builds its input in memory or in a temp file and compares exact bytes or
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Bravorio.Common;
using Bravorio.Common.CRC;
using Bravorio.Common.RessourceHandlerXML;
using Bravorio.Common.Version;
using Xunit;

namespace Bravorio.Tests
{
    public class CommonTests
    {
        [Fact]
        public void ByteBufferWritesBigEndianAndReadsBack()
        {
            var b = new ByteBuffer();
            b.AppendCardinal(0x1234);
            b.AppendLongInt(-2);
            b.AppendReal(1.5f);
            b.AppendStringASCII("\u00e4b");
            b.AppendChar(0);
            b.AppendStringUTF8("\u00b5");
            // Traced: 0x1234 gives 12 34; -2 gives four bytes of two's complement, FF FF FF FE;
            // 1.5f gives the IEEE-754 bytes 3F C0 00 00. "äb" gives E4 62, so the ASCII append
            // keeps ä as the single byte E4. The char 0 gives 00, and µ gives its UTF-8 bytes C2
            // B5, 15 bytes in all.
            Assert.Equal("12 34 FF FF FF FE 3F C0 00 00 E4 62 00 C2 B5", b.ToString());

            Assert.Equal(0x1234, b.ReadCardinal());
            Assert.Equal(-2, b.ReadLongInt());
            Assert.Equal(1.5f, b.ReadReal());
            // The ASCII read stops at the zero byte without consuming it, since the next ReadChar
            // still returns 0.
            Assert.Equal("\u00e4b", b.ReadStringASCII(10));
            Assert.Equal(0, b.ReadChar());
            // Without a length, the UTF-8 read runs to the end of the buffer.
            Assert.Equal("\u00b5", b.ReadStringUTF8());
            // With the cursor at the end, reading 4 more bytes gives an empty result rather than
            // an exception.
            Assert.Empty(b.ReadData(4));

            // Offset 10 holds E4; offsets 0–1 are the cardinal, 2–5 the long int and 6–9 the real.
            b.ReadCursor = 10;
            ByteBuffer sub = b.SubBuffer(4, 100);
            // The requested length of 100 is cut to the 11 bytes left after offset 4, and the
            // first read gives E4, the byte the read cursor pointed at.
            Assert.Equal(11, sub.Length);
            Assert.Equal(0xE4, sub.ReadChar());

            // The second argument false gives little-endian order: 0x1234 is stored as 34 12.
            var little = new ByteBuffer(null, false);
            little.AppendCardinal(0x1234);
            Assert.Equal(new byte[] { 0x34, 0x12 }, little.ToByteArray());
        }

        [Theory]
        [InlineData(typeof(A24CRC))]
        [InlineData(typeof(A32CRC))]
        [InlineData(typeof(LON16CRC))]
        public void CrcRemainderFedBackSucceedsAndChangedByteFails(Type type)
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789 block");
            var crc = (IntegrityTest)Activator.CreateInstance(type);
            crc.CheckBlock(data);
            // The remainder has the length the class reports, and appending it to the checked data
            // must make Successful true.
            byte[] remainder = crc.GetRemainder();
            Assert.Equal(crc.GetRemainderLength(), (uint)remainder.Length);
            Assert.True(crc.RemainderMatches(remainder));
            // byte by byte, so CheckByte has to agree with CheckBlock
            foreach (byte x in remainder)
            {
                crc.CheckByte(x);
            }
            Assert.True(crc.Successful());

            // Flips bit 4 of the fourth byte ('4', 0x34, becomes 0x24), so the old remainder no
            // longer matches after Reset.
            data[3] ^= 0x10;
            crc.Reset();
            crc.CheckBlock(data);
            crc.CheckBlock(remainder);
            Assert.False(crc.Successful());
        }

        [Fact]
        public void Lon16GivesCcittCheckValue()
        {
            var crc = new LON16CRC();
            crc.CheckBlock(Encoding.ASCII.GetBytes("123456789"));
            // "123456789" is the standard CRC check input; the expected CRC-16 value 0x31C3 comes
            // back high byte first.
            Assert.Equal(new byte[] { 0x31, 0xC3 }, crc.GetRemainder());
        }

        [Fact]
        public void HexStringToBytesSplitsBySeparatorOrPairs()
        {
            // Space is the default separator. With false, the text is split into pairs and the odd
            // trailing "B" is dropped. A custom separator can be given. A non-hex digit throws
            // FormatException.
            Assert.Equal(new byte[] { 0x0A, 0xFF }, BinaryConversions.HexStringToBytes("0A FF"));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, BinaryConversions.HexStringToBytes("0AFFB", false));
            Assert.Equal(new byte[] { 1, 2 }, BinaryConversions.HexStringToBytes("01-02", true, '-'));
            Assert.Throws<FormatException>(() => BinaryConversions.HexStringToBytes("0G"));
        }

        [Theory]
        [InlineData("2021-01-02 01:00:00.250")]
        [InlineData("2021-12-31 23:59:59.990")]
        [InlineData("2024-02-29 12:00:00.000")]
        [InlineData("2024-03-15 08:30:10.120")]
        [InlineData("2024-12-31 00:00:00.000")]
        public void TimeMarkRoundTripsAndMatchesTimeString(string text)
        {
            DateTime date = DateTime.Parse(text, CultureInfo.InvariantCulture);
            BRAVORIOTime mark = TimeFunctions.ConvertDateTimeToBravorioTime(date);
            Assert.Equal(date.Year, mark.Year);
            // The mark counts hundredths of a second since the start of the year: 8,640,000 per
            // day, and ticks / 100,000 gives hundredths. For 2021-01-02 01:00:00.250: 1 ×
            // 8,640,000 + 360,025 = 9,000,025. The largest case, 2024-12-31, gives 365 ×
            // 8,640,000, which still fits in a uint. Every sample has whole hundredths, so the
            // round trip is exact.
            Assert.Equal((uint)(date.DayOfYear - 1) * 8640000 + (uint)(date.TimeOfDay.Ticks / 100000), mark.TimeMark);
            Assert.Equal(date, TimeFunctions.ConvertBravorioTimeToDateTime(mark));
            // The string form has two digits of hundredths, which matches the mark's resolution.
            Assert.Equal(mark.TimeMark, TimeFunctions.TimeStringToTimeMark(date.ToString("dd.MM.yyyy HH:mm:ss.ff", CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void TimeStringTooShortGivesZero()
        {
            // A string without seconds is too short and gives 0, not an exception.
            Assert.Equal(0u, TimeFunctions.TimeStringToTimeMark("02.01.2021 01:00"));
        }

        [Fact]
        public void RessourceXmlRoundTripsAndFiltersByType()
        {
            // The finally block deletes the temp file even when an assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                var first = new BravorioElementType { Name = "a", Type = "Param", Value = "1", Documentation = "doc" };
                first.BravorioElement.Add(new BravorioElementType { Name = "c", Type = "Param", Value = "2" });
                // Two top-level elements are written, "a" holding the nested "c".
                new RessourceXMLHandler(file).WriteToXML(new List<BravorioElementType> { first, new BravorioElementType { Name = "b", Type = "Group" } });

                var handler = new RessourceXMLHandler(file);
                List<BravorioElementType> read = handler.ReadFromXML();
                Assert.Equal(new[] { "a", "b" }, read.Select(x => x.Name));
                Assert.Equal("doc", read[0].Documentation);
                Assert.Equal("2", read[0].BravorioElement.Single().Value);
                // Only "a" comes back, although the nested "c" is also of type Param, so the
                // filter looks at top-level elements only.
                Assert.Equal("a", Assert.Single(handler.GetAllElementsOfType("Param")).Name);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void VersionLookUpsSearchNestedComponents()
        {
            // "hw" is set both on the root ("1") and inside fw ("2"), while "crc" exists only
            // inside fw.
            var root = new VersionComponent();
            root.Properties.Add(new PropertyType { Name = "hw", Value = "1" });
            var fw = new SubVersionComponent { Name = "fw" };
            fw.Component.Properties.Add(new PropertyType { Name = "hw", Value = "2" });
            fw.Component.Properties.Add(new PropertyType { Name = "crc", Value = "x" });
            var boot = new SubVersionComponent { Name = "boot" };
            fw.Component.Components.Add(boot);
            root.Components.Add(fw);

            Assert.Same(fw, root.GetSubComponent("fw"));
            // "boot" lies two levels down, so the search descends through nested components.
            Assert.Same(boot, root.GetSubComponent("boot"));
            Assert.Null(root.GetSubComponent("app"));
            // The root's own value wins over the nested one, while "crc" is found by descending
            // into fw.
            Assert.Equal("1", root.GetProperty("hw"));
            Assert.Equal("x", root.GetProperty("crc"));
            Assert.Null(root.GetProperty("none"));
        }
    }
}
