/*
 * Converts between DateTime values and the fixed-width digit strings of the sync protocol:
 * yyyyMMddHHmmss, yyyyMMdd and HHmmss. A DateTime with zero ticks stands for no value. It is
 * written as an empty string, and both an empty string and the text null read back as zero ticks.
 * The writers convert to UTC and the readers back to local time, unless the AConvert flag is false
 * or a method handles the day itself.
 */
using System;

namespace AlnoRo.Tools
{
    public class DateTimeConverter
    {
        #region Date&Time

        public static String DateTimeToSync(DateTime ADateTime, bool AConvert = true) {
            if (ADateTime.Ticks == 0) return "";
            if (AConvert) return ADateTime.ToUniversalTime().ToString("yyyyMMddHHmmss");
            return ADateTime.ToString("yyyyMMddHHmmss");
        }

        public static DateTime SyncToDateTime(String ASync, bool AConvert = true) {
            if ((ASync.ToLower()).Equals("null")) return new DateTime(0);
            if ((ASync).Equals("")) return new DateTime(0);
            // Any other length throws. Non-digit characters make Convert.ToInt32 throw, and
            // out-of-range parts make the DateTime constructor throw.
            if (ASync.Length != 14) throw new Exception("SyncToDateTime -> Length does not match 14!");
            int Year = Convert.ToInt32(ASync.Substring(0, 4));
            int Month = Convert.ToInt32(ASync.Substring(4, 2));
            int Day = Convert.ToInt32(ASync.Substring(6, 2));

            int Hour = Convert.ToInt32(ASync.Substring(8, 2));
            int Minute = Convert.ToInt32(ASync.Substring(10, 2));
            int Second = Convert.ToInt32(ASync.Substring(12, 2));

            // The parsed value has Kind Unspecified, which ToLocalTime treats as UTC, so with
            // AConvert the digits are read as a UTC time.
            DateTime tmp = new DateTime(Year, Month, Day, Hour, Minute, Second);
            if (AConvert) return tmp.ToLocalTime();
            return tmp;
        }

        public static String DateToSync(DateTime ADate) {
            if (ADate.Ticks == 0) return "";
            return ADate.ToUniversalTime().ToString("yyyyMMdd");
        }

        public static DateTime SyncToDate(String ASync) {
            if ((ASync.ToLower()).Equals("null")) return new DateTime(0);
            if ((ASync).Equals("")) return new DateTime(0);
            if (ASync.Length != 8) throw new Exception("SyncToDateTime -> Length does not match 8!");
            int Year = Convert.ToInt32(ASync.Substring(0, 4));
            int Month = Convert.ToInt32(ASync.Substring(4, 2));
            int Day = Convert.ToInt32(ASync.Substring(6, 2));

            DateTime tmp = new DateTime(Year, Month, Day);

            DateTime nowLocal = DateTime.Now;

            // When local time is ahead of UTC, the parsed date moves one day forward. A local
            // midnight written by DateToSync in such a zone converts to UTC on the previous day,
            // and this step turns it back into the original day.
            var comparison = nowLocal.CompareTo(nowLocal.ToUniversalTime());
            if (comparison > 0) {
                tmp = tmp.AddDays(1);
            }
            
            return tmp;
        }

        public static String TimeToSync(DateTime ATime) {
            if (ATime.Ticks == 0) return "";
            return ATime.ToUniversalTime().ToString("HHmmss");
        }

        public static DateTime SyncToTime(String ASync, DateTime AConvDate) {
            if ((ASync.ToLower()).Equals("null")) return new DateTime(0);
            if ((ASync).Equals("")) return new DateTime(0);
            if (ASync.Length != 6) throw new Exception("SyncToDateTime -> Length does not match 6!");

            int Hour = Convert.ToInt32(ASync.Substring(0, 2));
            int Minute = Convert.ToInt32(ASync.Substring(2, 2));
            int Second = Convert.ToInt32(ASync.Substring(4, 2));

            int Year = AConvDate.Year;
            int Month = AConvDate.Month;
            int Day = AConvDate.Day;

            // The time digits are put on the calendar day of AConvDate and read as UTC by
            // ToLocalTime, so that day decides which offset, including daylight saving, applies.
            DateTime tmp = new DateTime(Year, Month, Day, Hour, Minute, Second);
            return tmp.ToLocalTime();
        }
        #endregion

    }
}
