/*
 * Text and time helpers the screens share: a countdown as clock text, an amount shortened with a
 * unit letter, and a date as whole seconds.
 */
using System;

public static class GameCommon
{
    private static readonly string[] MoneyUnits = { "", "K", "M", "B", "T", "P", "E" };
    private static readonly DateTime TimeOrigin = new DateTime(1970, 1, 1);

    /// <summary>
    /// Seconds as "mm:ss", or "h:mm:ss" from an hour up: 75 gives "01:15", 3725 gives "1:02:05".
    /// Negative time shows as "00:00".
    /// </summary>
    public static string FormatTime(long Seconds)
    {
        if (Seconds < 0)
        {
            Seconds = 0;
        }
        long Hours = Seconds / 3600;
        long Minutes = Seconds / 60 % 60;
        long Secs = Seconds % 60;
        if (Hours > 0)
        {
            return string.Format("{0}:{1:D2}:{2:D2}", Hours, Minutes, Secs);
        }
        return string.Format("{0:D2}:{1:D2}", Minutes, Secs);
    }

    /// <summary>
    /// Below 1000 the plain number; above, thousands steps with K, M, B, T, P, E and at most two
    /// decimals, cut rather than rounded: 999 gives "999", 12345 gives "12.34K", 2000000 "2M".
    /// </summary>
    public static string MoneyConvertUnitToText(long Money)
    {
        string Sign = Money < 0 ? "-" : "";
        decimal Value = Math.Abs((decimal)Money);
        int Unit = 0;
        while (Value >= 1000 && Unit < MoneyUnits.Length - 1)
        {
            Value /= 1000;
            Unit++;
        }
        Value = Math.Truncate(Value * 100) / 100;
        return Sign + Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + MoneyUnits[Unit];
    }

    /// <summary>
    /// Whole seconds from 1970-01-01 on the date's own clock; differences of two give seconds apart.
    /// </summary>
    public static long ConvertDataTimeToLong(DateTime Time)
    {
        return (long)(Time - TimeOrigin).TotalSeconds;
    }
}
