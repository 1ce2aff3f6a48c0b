/*
 * Static helpers for converting strings, formatting time spans and numbers, and working out time
 * left relative to TeamData.initServerTime.
 */
using UnityEngine;
using System;
using System.Globalization;

public class Helper {

    static CultureInfo culture = new CultureInfo("hr-HR");

    public static T Convert<T>(string value)
    {
            // An enum accepts only an exact member name; an undefined name, including a numeric
            // string, gives the enum's default instead of throwing. Other types go through
            // ChangeType with the invariant culture, so "1.5" parses with a dot decimal.
            if (typeof(T).IsEnum)
            {
                if (Enum.IsDefined(typeof(T), value))
                    return (T)Enum.Parse(typeof(T), value);
                return default(T);
            }
            else
        return (T) System.Convert.ChangeType(value, typeof (T),System.Globalization.CultureInfo.InvariantCulture);

    }

    public static string GetTimeString(TimeSpan time, string prefix = "",string day = "day",string hour = "hour",string min = "min", string sec = "sec")
    {
        // Shows the largest nonzero unit and the next one down: 1 day 5 h 30 min with prefix "in "
        // gives "in 1 day 5 hour". A negative span falls through to the seconds branch.
        if (time.Days > 0)
            return String.Format("{2}{0} {3} {1} {4}", time.Days, time.Hours, prefix, day, hour);
        if (time.Hours > 0)
            return String.Format("{2}{0} {3} {1} {4}", time.Hours, time.Minutes,prefix,hour,min);
        if (time.Minutes > 0)
            return String.Format("{2}{0} {3} {1} {4}", time.Minutes, time.Seconds, prefix, min, sec);
        return String.Format("{1}{0} {2}", time.Seconds, prefix, sec);
    }

    public static string GetShortTimeString(TimeSpan time, string prefix = "",string day = "day", string hour = "hour", string min = "min", string sec = "sec")
    {
        if (time.Days > 0)
            return String.Format("{1}{0} {2}", time.Days, prefix, day);
        if (time.Hours > 0)
            return String.Format("{1}{0} {2}", time.Hours, prefix, hour);
        if (time.Minutes > 0)
            return String.Format("{1}{0} {2}", time.Minutes, prefix, min);
        return String.Format("{1}{0} {2}", time.Seconds, prefix, sec);
    }

    public static string GetShortTimeString3(TimeSpan time, string prefix = "")
    {
        // Every field has two digits: 2 days 3 h 4 min gives "02:03:04" with the seconds dropped,
        // and under one hour the result is "MM:SS".
        if (time.Days > 0)
            return String.Format(culture, "{0}{1:00}:{2:00}:{3:00}", prefix, time.Days, time.Hours, time.Minutes);
        if (time.Hours > 0)
            return String.Format(culture, "{0}{1:00}:{2:00}:{3:00}", prefix, time.Hours, time.Minutes, time.Seconds);
        return String.Format(culture, "{0}{1:00}:{2:00}", prefix, time.Minutes, time.Seconds);
    }

    public static TimeSpan GetCurrentTimeLeft(float timeLeftMinutes)
    {
        // The stored minutes count from initServerTime, so the local time elapsed since then is
        // subtracted. With 90 minutes stored and 30 elapsed, 60 are left; the result turns
        // negative once the time has passed.
        TimeSpan time = TimeSpan.FromMinutes(timeLeftMinutes);
        TimeSpan curTime = (DateTime.Now - TeamData.initServerTime);
        return TimeSpan.FromMinutes(time.TotalMinutes - curTime.TotalMinutes);
    }

    public static string GetShortNumber(float num)
    {
        // The thresholds are strict: 1,500,000 gives "1.5M" and 12,345 gives "12.3k", but 10,000
        // itself stays "10000".
        if (num > 1000000000)
        {
           return System.Math.Round(num / 1000000000, 1) + "B";
        }
        if (num > 1000000)
        {
            return System.Math.Round(num / 1000000, 1) + "M";
        }
        if (num > 10000)
        {
            return System.Math.Round(num / 1000, 1) + "k";
        }
        return System.Math.Round(num, 1).ToString();
    }

    public static float GetProgress(float cur, float max,  float min)
    {
        float range = max - min;
        // Equals (cur - min) / (max - min) and is not clamped: cur 75, min 50 and max 150 give
        // 0.25.
        return (range - (max - cur)) / range;
    }
}
