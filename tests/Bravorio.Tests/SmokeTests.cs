using Bravorio.Common.CRC;
using Xunit;

namespace Bravorio.Tests
{
    public class CrcTests
    {
        [Fact]
        public void Lon16RemainderFedBackGivesZero()
        {
            var crc = new LON16CRC();
            crc.CheckBlock(new byte[] { 1, 2, 3, 4 });
            byte[] r = crc.GetRemainder();
            crc.CheckBlock(r);
            Assert.True(crc.Successful());
        }
    }
}
