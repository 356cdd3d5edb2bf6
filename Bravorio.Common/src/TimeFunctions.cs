using log4net;
using System;
using System.Globalization;
using System.Reflection;

namespace Bravorio.Common
{
/// <summary>
/// Class to provide functions dealing with the time mark
/// conversion from and to string, time mark and date time
/// representation.
/// </summary>
public class TimeFunctions
{
   /// <summary>
   /// The time mark unit is 1/100 s, so one day is 8,640,000 units.
   /// </summary>
   private const uint cOneDay = (uint)100 * 60 * 60 * 24;
   private const uint cOneHour = (uint)100 * 60 * 60;
   private const uint cOneMinute = (uint)100 * 60;
   private const uint cOneSecond = (uint)100;

   /// <summary>
   /// Index 0 is unused so that a month number can index the table directly. February holds 28, and
   /// leap days are added separately.
   /// </summary>
   private static byte[] DaysOfMonth => sDaysOfMonth == null ? sDaysOfMonth = new byte[] { 0, 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 } : sDaysOfMonth;
    private static Byte[] sDaysOfMonth;

    /// <summary>
    /// Get the current time mark from the system clock.
    /// </summary>
    /// <returns>Returns the current time</returns>
    public static uint GetCurrentTimeMark()
   {
      return ConvertDateTimeToBravorioTime(DateTime.Now).TimeMark;
   }

   /// <summary>
   /// Converts a date time object to the bravorioTime structure.
   /// </summary>
   /// <param name="date">The date time object to be converted.</param>
   /// <returns>The bravorio time representation of the date time object.</returns>
   public static BRAVORIOTime ConvertDateTimeToBravorioTime(DateTime date)
   {
      int days = 0;
      int monthInc = 1;
      // Adds the full months before the current one. monthInc ends as the last month added, so it
      // is 2 or more from March on, when February is counted.
      for (int i = 1; i < date.Month; i++)
      {
         days += DaysOfMonth[i];
         monthInc = i;
      }
      days += (date.Day - 1);
      if (DateTime.IsLeapYear(date.Year) && monthInc >= 2)
      {
         days++;
      }

      // Milliseconds are cut to hundredths. For example, 2 January 01:00:00.250 gives 1*8,640,000
      // + 360,000 + 25 = 9,000,025.
      return new BRAVORIOTime((uint)(days * cOneDay) + (uint)(date.Hour * cOneHour) + (uint)(date.Minute * cOneMinute) + (uint)(date.Second * cOneSecond) + (uint)(date.Millisecond / 10), (ushort)date.Year);
   }

   /// <summary>
   /// Converts the bravorio time representation ot a date time object.
   /// </summary>
   /// <param name="timeMark">The time to be converted.</param>
   /// <returns>The DateTime object representing the bravorioTime.</returns>
   public static DateTime TimeMarkToTime(uint timeMark)
   {
      // The current year is assumed, so a mark from another year converts with the wrong leap-year
      // rule.
      BRAVORIOTime bravorioTime = new BRAVORIOTime(timeMark, (ushort)DateTime.Now.Year);

      return ConvertBravorioTimeToDateTime(bravorioTime);
   }

   public static DateTime ConvertBravorioTimeToDateTime(BRAVORIOTime bravorioTime)
   {
      uint timemark = bravorioTime.TimeMark;
      int year = bravorioTime.Year;
      int monthIndex;
      bool isLeapYear = DateTime.IsLeapYear(year);
      uint days = timemark / cOneDay;
      uint hundredths = timemark % cOneDay;

      if (isLeapYear)
      {
         // A day count one year too large is wrapped once. For example, day 365 in a non-leap year
         // becomes day 0.
         if (days > 365)
         {
            days -= 366;
         }
      }
      else
      {
         if (days > 364)
         {
            days -= 365;
         }
      }

      int month = 0;
      int remainingDays = (int)days;
      // Whole months are subtracted until the count goes negative. That month is the result, and
      // the negative rest gives the day within it.
      for (monthIndex = 1; monthIndex <= 12; monthIndex++)
      {
         remainingDays -= DaysOfMonth[monthIndex];
         if (monthIndex == 2 & isLeapYear)
         {
            remainingDays -= 1;
         }

         if (remainingDays < 0)
         {
            month = monthIndex;
            break;
         }
      }

      // Adds the month length back to get a zero-based day, then adds 1 to make it one-based.
      int dayOfMonth = remainingDays + DaysOfMonth[monthIndex] + 1;
      if (monthIndex == 2 & isLeapYear)
      {
         dayOfMonth += 1;
      }

      days = hundredths / cOneHour;
      hundredths = hundredths % cOneHour;
      int hour = (int)days;

      days = hundredths / cOneMinute;
      hundredths = hundredths % cOneMinute;
      int minute = (int)days;

      days = hundredths / cOneSecond;
      hundredths = hundredths % cOneSecond;
      int second = (int)days;

      // Hundredths are turned back into milliseconds, so precision below 10 ms is lost.
      int millisecond = (int)hundredths * 10;

      return new DateTime(year, month, dayOfMonth, hour, minute, second, millisecond);
   }

   /// <summary>
   /// Converts the string representation of the time-mark to a value of uint.
   /// The input must be formated as Day.Month.Year(4-digit) Hour:Minute:Second.Millisecond
   /// </summary>
   public static uint TimeStringToTimeMark(string strTime)
   {
      uint res = 0;

      // Needs "dd.MM.yyyy HH:mm:ss.ff" at fixed positions, which is 22 characters. Shorter input
      // is logged and gives 0.
      if (strTime.Length < 22)
      {
         if (sLog.IsErrorEnabled)
         {
            sLog.ErrorFormat("Length of the time mark string is to short. Min length 22 char \nTime mark= {0} Length= {1}", strTime, strTime.Length);
         }
         return 0;
      }

      uint newMonth = uint.Parse(strTime.Substring(3, 2));
      int monthInc = 0;
      for (int i = 1; i < newMonth; i++)
      {
         res += DaysOfMonth[i];
         monthInc = i;
      }

      res += uint.Parse(strTime.Substring(0, 2));
      if (DateTime.IsLeapYear(int.Parse(strTime.Substring(6, 4))) && monthInc >= 2)
      {
         res++;
      }

      // The day of the month is one-based, so 1 is subtracted to make day 1 the start of the day
      // count.
      res--;

      res *= cOneDay;
      res += uint.Parse(strTime.Substring(11, 2)) * cOneHour;
      res += uint.Parse(strTime.Substring(14, 2)) * cOneMinute;
      res += uint.Parse(strTime.Substring(17, 2)) * cOneSecond;
      // The last two digits are taken as hundredths of a second and added directly.
      res += uint.Parse(strTime.Substring(20, 2));

      return res;
   }

   /// <summary>
   /// This method converts the TimeMark value to a readable string.
   /// </summary>
   /// <param name="timeMark">The time-mark</param>
   /// <returns>The string expression containing day.month.year hour:milliseconds</returns>
   public static string TimeMarkToTimeString(uint timeMark)
   {
      DateTime convertedTime = TimeMarkToTime(timeMark);

      // DateTime.ToString() uses the current culture, so only the appended hundredths part has a
      // fixed format.
      return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", convertedTime.ToString(), (convertedTime.Millisecond / 10).ToString("00"));
   }

      private static readonly ILog sLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
}
}
