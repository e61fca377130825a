/*
 * Conversions of values that a save document has no type for: a DateTime is kept as its
 * round-trip text.
 */
using System;
using System.Globalization;

public class SaveUtils
{
    public static object SaveDateTime(DateTime time)
    {
        return time.ToString("o", CultureInfo.InvariantCulture);
    }

    public static DateTime LoadDateTime(object value)
    {
        return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }
}
