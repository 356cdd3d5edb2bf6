/*
 * Holds a time mark, hundredths of a second into the year, with that year.
 */
namespace Bravorio.Common
{
    public class BRAVORIOTime
    {
        public uint TimeMark { get; set; }
        public ushort Year { get; set; }

        public BRAVORIOTime(uint timeMark, ushort year)
        {
            TimeMark = timeMark;
            Year = year;
        }
    }
}
