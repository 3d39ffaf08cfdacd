/*
 * Number, byte-size and date text helpers built on .NET format strings. Formatting uses a freshly
 * constructed NumberFormatInfo with its culture-independent defaults, so grouping uses "," and the
 * decimal point is ".". Parsing goes through Double.Parse with the current culture. Every int and
 * float overload widens its value and forwards to the long or double version.
 */
using System;
using System.Globalization;

namespace Dalrarel.Tools
{
    class MathFormat
    {
        internal MathFormat() { }

        /// <summary>
        /// Format "n" with zero decimals groups thousands: 1234567 becomes "1,234,567".
        /// </summary>
        internal static string Format(long v)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalDigits = 0;
            return v.ToString("n", nfi);
        }

        internal static string Format(int v)
        {
            return Format((long)v);
        }

        /// <summary>
        /// With noTrailingDecimalZero the "g" format drops trailing zeros and grouping, and digits
        /// is then ignored; otherwise "n" pads to exactly digits decimals.
        /// </summary>
        internal static string Format(double d, int digits, bool noTrailingDecimalZero)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalDigits = digits;
            if (noTrailingDecimalZero)
            {
                return d.ToString("g", nfi);
            }
            else
            {
                return d.ToString("n", nfi);
            }
        }

        internal static string Format(float f, int digits, bool noTrailingDecimalZero)
        {
            return Format((double)f, digits, noTrailingDecimalZero);
        }

        internal static string Format(double d, int digits)
        {
            return Format(d, digits, false);
        }

        internal static string Format(float f, int digits)
        {
            return Format((double)f, digits);
        }

        /// <summary>
        /// A group size of 0 turns off thousands grouping: 1234.5 with 2 digits gives "1234.50"
        /// instead of "1,234.50". As with Format, choosing no trailing zeros switches to "g" and
        /// ignores digits.
        /// </summary>
        internal static string PlainFormat(double d, int digits, bool noTrailingDecimalZero)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberGroupSizes = new int[] { 0 };
            nfi.NumberDecimalDigits = digits;
            if (noTrailingDecimalZero)
            {
                return d.ToString("g", nfi);
            }
            else
            {
                return d.ToString("n", nfi);
            }
        }

        internal static string PlainFormat(float f, int digits, bool noTrailingDecimalZero)
        {
            return PlainFormat((double)f, digits, noTrailingDecimalZero);
        }

        internal static string PlainFormat(double d, int digits)
        {
            return PlainFormat(d, digits, false);
        }

        internal static string PlainFormat(float f, int digits)
        {
            return PlainFormat((double)f, digits);
        }

        /// <summary>
        /// Parses with the current culture, then rounds: "3.14159" with 2 digits gives 3.14. Null
        /// or malformed text throws.
        /// </summary>
        internal static double ToDouble(string text, int digits)
        {
            return Math.Round(Double.Parse(text), digits);
        }

        /// <summary>
        /// Any exception from parsing or rounding gives back def.
        /// </summary>
        internal static double ToDoubleDef(string text, int digits, double def)
        {
            try
            {
                return MathFormat.ToDouble(text, digits);
            }
            catch
            {
                return def;
            }
        }

        /// <summary>
        /// Rounding happens on the double before it is narrowed, so the result is the float nearest
        /// the rounded value.
        /// </summary>
        internal static float ToFloat(string text, int digits)
        {
            return (float)MathFormat.ToDouble(text, digits);
        }

        internal static float ToFloatDef(string text, int digits, float def)
        {
            try
            {
                return MathFormat.ToFloat(text, digits);
            }
            catch
            {
                return def;
            }
        }

        internal static string SmartFormat(int size)
        {
            return SmartFormat((long)size);
        }

        internal static string SmartFormat(int size, string unit)
        {
            return SmartFormat((long)size, unit);
        }

        internal static string SmartFormat(long size)
        {
            return SmartFormat(size, String.Empty);
        }

        /// <summary>
        /// Moves up a unit only once the absolute size reaches 6 of it. So 6143 gives "6,143" and
        /// 6144 gives "6K". Division truncates, so 10000 gives 10000/1024 = 9, that is "9K".
        /// Negative sizes keep their sign.
        /// </summary>
        internal static string SmartFormat(long size, string unit)
        {
            long absSize = Math.Abs(size);
            if (absSize < 6 * 1024) { return Format(size) + unit; }
            else if (absSize < 6 * 1024 * 1024) { return Format(size / 1024) + "K" + unit; }
            else if (absSize < 6L * 1024L * 1024L * 1024L) { return Format(size / 1024 / 1024) + "M" + unit; }
            else if (absSize < 6L * 1024L * 1024L * 1024L * 1024L) { return Format(size / 1024 / 1024 / 1024) + "G" + unit; }
            else { return Format(size / 1024 / 1024 / 1024 / 1024) + "T" + unit; }
        }

        /// <summary>
        /// A fixed 24-hour pattern that ignores the culture's date order.
        /// </summary>
        internal static string FormatTime(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        internal static string FormatDate(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }
    }
}
