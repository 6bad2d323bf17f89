/*
 * Converts between application values and display or storage strings. Most Format methods are
 * paired with a parser that reads the same form back, for example FormatDuration with
 * StringToDuration, FormatSystemDate with StringToSystemDate, and each range formatter with its
 * range parser. Most display methods follow the current culture, while the System and Sql methods
 * fix en-US so their text does not depend on the machine's settings. Parsers report trouble
 * through a bool result or a fallback value, tracing or logging through EventManager where
 * duration parsing meets an unknown unit or an overflow. Bit-field work goes through
 * MathUtility.SetBit and TestBit, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Drawing;

namespace TORSATRA.Framework.SDK
{
    using Type = System.Type;

    /// <summary>
    /// Performs the formatting and string conversions used throughout the application: names,
    /// addresses, lists, durations, dates and times, decimals, doubles and percentages, colors
    /// and product keys.
    /// 
    /// Number, letter and tooth ranges such as "5", "1,5,7" or "4-7" are encoded into bit fields
    /// where each set bit marks an included value.  Tooth ranges use a long value whose lower half
    /// holds the numbered teeth and whose upper half holds the lettered teeth.
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// These labels are shared by FormatDuration and StringToDuration, so changing a spelling
        /// changes both the output and what the parser accepts.
        /// </summary>
        private const string labelWeek = "week";
        private const string labelWeeks = "weeks";
        private const string labelDay = "day";
        private const string labelDays = "days";
        private const string labelHour = "hour";
        private const string labelHours = "hours";
        private const string labelMinute = "minute";
        private const string labelMinutes = "minutes";

        /// <summary>
        /// Selects the part order that FormatName uses; any other value makes FormatName return an
        /// empty string.
        /// </summary>
        public enum FormatNameOptions
        {
            LastFirst,
            FirstLast
        }

        /// <summary>
        /// Appends each non-empty part after the separator left by the previous part, and Length is
        /// read on every part, so none may be null. With LastFirst and all parts set, the result is
        /// "Last, Sal First Middle Suffix". The comma follows the last name only, so without a last
        /// name no comma appears.
        /// </summary>
        public static string FormatName(string salutation, string firstName, string middleName, string lastName, string nameSuffix, FormatNameOptions options)
        {
            string name = string.Empty;
            string separator = string.Empty;

            if (options == FormatNameOptions.LastFirst)
            {
                if (lastName.Length > 0)
                {
                    name += separator + lastName;
                    separator = ", ";
                }

                if (salutation.Length > 0)
                {
                    name += separator + salutation;
                    separator = " ";
                }

                if (firstName.Length > 0)
                {
                    name += separator + firstName;
                    separator = " ";
                }

                if (middleName.Length > 0)
                {
                    name += separator + middleName;
                    separator = " ";
                }

                if (nameSuffix.Length > 0)
                {
                    name += separator + nameSuffix;
                    separator = " ";
                }
            }
            else if (options == FormatNameOptions.FirstLast)
            {
                if (salutation.Length > 0)
                {
                    name += separator + salutation;
                    separator = " ";
                }

                if (firstName.Length > 0)
                {
                    name += separator + firstName;
                    separator = " ";
                }

                if (middleName.Length > 0)
                {
                    name += separator + middleName;
                    separator = " ";
                }

                if (lastName.Length > 0)
                {
                    name += separator + lastName;
                    separator = " ";
                }

                if (nameSuffix.Length > 0)
                {
                    name += separator + nameSuffix;
                    separator = " ";
                }
            }
            // Trim only affects the two ends of the whole string, such as blanks carried at the
            // start of the first part.
            return name.Trim();
        }

        /// <summary>
        /// Short form with no salutation, middle name or suffix: "Last, First", or just whichever
        /// of the two parts is non-empty.
        /// </summary>
        public static string FormatName(string firstName, string lastName)
        {
            return Formatter.FormatName(string.Empty, firstName, string.Empty, lastName, string.Empty, FormatNameOptions.LastFirst);
        }

        /// <summary>
        /// Produces up to three lines: the address, then "City, State  Postal", then the country
        /// code. Each later piece is attached only to a non-empty earlier one, so an empty city
        /// drops the state and postal code, and an empty address returns an empty string whatever
        /// else is given.
        /// </summary>
        public static string FormatAddress(string address, string city, string state, string postalCode, string countryCode)
        {
            string cityStateZip = city;

            if (cityStateZip.Length > 0 && state.Length > 0)
            {
                cityStateZip += ", " + state;
            }

            if (cityStateZip.Length > 0 && postalCode.Length > 0)
            {
                // Two spaces separate the state from the postal code.
                cityStateZip += "  " + postalCode;
            }

            string formattedAddress = address;

            if (formattedAddress.Length > 0 && cityStateZip.Length > 0)
            {
                formattedAddress += Environment.NewLine + cityStateZip;
            }

            if (formattedAddress.Length > 0 && countryCode.Length > 0)
            {
                formattedAddress += Environment.NewLine + countryCode;
            }

            return formattedAddress;
        }

        public static string FormatList(List<string> items)
        {
            return FormatList(items.ToArray());
        }

        /// <summary>
        /// Joins with "; " but inserts the separator only before a non-empty item once text exists,
        /// so { "a", "", "b" } gives "a; b" and a leading empty item adds nothing.
        /// </summary>
        public static string FormatList(params string[] items)
        {
            string text = "";
            for (int i = 0; i < items.Length; i++)
            {
                if (text.Length > 0 && items[i].Length > 0)
                {
                    text += "; ";
                }
                text += items[i];
            }
            return text;
        }

        /// <summary>
        /// Same joining rule as the array overload, applied to a Collection.
        /// </summary>
        public static string FormatList(Collection<string> items)
        {
            string text = "";
            foreach (string item in items)
            {
                if (text.Length > 0 && item.Length > 0)
                {
                    text += "; ";
                }
                text += item;
            }
            return text;
        }

        /// <summary>
        /// Same joining rule with a separator chosen by the caller.
        /// </summary>
        public static string FormatList(List<string> items, string separator)
        {
            string text = "";
            foreach (string item in items)
            {
                if (text.Length > 0 && item.Length > 0)
                {
                    text += separator;
                }
                text += item;
            }
            return text;
        }

        /// <summary>
        /// Splits on "; ", the separator FormatList writes. Empty items dropped while joining do
        /// not come back, and an item that itself contained "; " splits in two.
        /// </summary>
        public static string[] StringToList(string text)
        {
            string[] separator = new string[]{"; "};

            return text.Split(separator, StringSplitOptions.None);
        }

        public static string FormatHours(TimeSpan duration)
        {
            // Total hours with two decimals, so 90 minutes gives "1.50"; the decimal symbol
            // follows the current culture.
            return duration.TotalHours.ToString("0.00");
        }

        public static string FormatShortDuration(TimeSpan duration)
        {
            // Days are folded into hours, so the hour part can exceed 23: 1 day, 2 hours and 5
            // minutes gives "26:05". Seconds are dropped.
            return string.Format(
                "{0:00}:{1:00}",
                duration.Days * 24 + duration.Hours,
                duration.Minutes);
        }

        public static string FormatDuration(TimeSpan duration)
        {
            // MinValue and MaxValue stand for "no duration" and format as an empty string.
            if (duration == TimeSpan.MinValue || duration == TimeSpan.MaxValue)
            {
                return string.Empty;
            }

            string text = string.Empty;

            // Days / 7 is already integer division, so weeks is the whole number of weeks: 10 days
            // gives 1 week and 3 days remaining.
            int weeks = (int)Math.Floor((double)(duration.Days / 7));
            int days = duration.Days - weeks * 7;

            if (weeks > 0)
            {
                text += string.Format(
                    "{0}{1} {2}",
                    text.Length > 0 ? " " : string.Empty,
                    weeks,
                    (weeks == 1) ? labelWeek : labelWeeks);
            }

            if (days > 0)
            {
                text += string.Format(
                    "{0}{1} {2}",
                    text.Length > 0 ? " " : string.Empty,
                    days,
                    (days == 1) ? labelDay : labelDays);
            }

            // Seconds and milliseconds are never shown: 10 days and 3 hours formats as "1 week 3
            // days 3 hours".
            if (duration.Hours > 0)
            {
                text += string.Format(
                    "{0}{1} {2}",
                    text.Length > 0 ? " " : string.Empty,
                    duration.Hours,
                    (duration.Hours == 1) ? labelHour : labelHours);
            }

            // Minutes are forced when nothing else was written, so a zero or sub-minute duration
            // gives "0 minutes" rather than an empty string.
            if (duration.Minutes > 0 || text == string.Empty)
            {
                text += string.Format(
                    "{0}{1} {2}",
                    text.Length > 0 ? " " : string.Empty,
                    duration.Minutes,
                    (duration.Minutes == 1) ? labelMinute : labelMinutes);
            }

            return text;
        }

        /// <summary>
        /// Reads the text as number-label pairs in the form FormatDuration writes, so "1 week 3
        /// days 2 hours" adds 7 days, 3 days and 2 hours.
        /// </summary>
        public static TimeSpan StringToDuration(string text)
        {
            TimeSpan duration = TimeSpan.Zero;

            try
            {
                string[] tokens = text.Split(' ');
                for (int i = 0; i < tokens.Length; i += 2)
                {
                    int value = 0;
                    string uom = string.Empty;

                    // A trailing token without a label leaves uom empty, so it is traced as an
                    // unexpected interval rather than added.
                    if (tokens.Length >= i + 2)
                    {
                        // A count that is not a number leaves value at zero, so its pair adds
                        // nothing and is reported only if its label is unknown.
                        Formatter.StringToInteger(tokens[i], out value);
                        uom = tokens[i + 1];
                    }

                    switch (uom)
                    {
                        case labelWeek:
                        case labelWeeks:
                            duration += new TimeSpan(value * 7, 0, 0, 0);
                            break;
                        case labelDay:
                        case labelDays:
                            duration += new TimeSpan(value, 0, 0, 0);
                            break;
                        case labelHour:
                        case labelHours:
                            duration += new TimeSpan(0, value, 0, 0);
                            break;
                        case labelMinute:
                        case labelMinutes:
                            duration += new TimeSpan(0, 0, value, 0);
                            break;
                        default:
                            EventManager.TraceError(string.Format("Unexpected interval '{0}'.", uom));
                            break;
                    }
                }
            }
            catch (ArgumentOutOfRangeException exception)
            {
                // The TimeSpan constructors and additions throw ArgumentOutOfRangeException on
                // overflow; the whole result is then discarded and zero is returned.
                EventManager.LogException(exception);
                duration = TimeSpan.Zero;
            }

            return duration;
        }

        public static string FormatSqlDateTime(DateTime dateTime)
        {
            // The fixed en-US culture and the "yyyyMMdd HH:mm:ss:fff" pattern keep the text the
            // same on any machine. The surrounding single quotes make it a ready SQL string
            // literal.
            DateTimeFormatInfo format = new CultureInfo("en-US", false).DateTimeFormat;
            return "'" + dateTime.ToString("yyyyMMdd HH:mm:ss:fff", format) + "'";
        }

        public static string FormatTime(TimeSpan time)
        {
            if (time == TimeSpan.MinValue || time == TimeSpan.MaxValue)
            {
                return string.Empty;
            }

            // Anchors the span to today's date so the DateTime formatter can be used; a span of 24
            // hours or more rolls into a later day, and only its time of day is shown.
            DateTime timeOfDay = DateTime.Today;
            timeOfDay = timeOfDay.Add(time);

            return FormatTime(timeOfDay);
        }

        public static string FormatShortTime(TimeSpan time)
        {
            if (time == TimeSpan.MinValue || time == TimeSpan.MaxValue)
            {
                return string.Empty;
            }

            DateTime timeOfDay = DateTime.Today;
            timeOfDay = timeOfDay.Add(time);

            return FormatShortTime(timeOfDay);
        }

        public static string FormatTime(DateTime time)
        {
            return time.ToLongTimeString();
        }

        /// <summary>
        /// Uses the current culture's long time pattern with the seconds removed; see
        /// GetShortTimePattern.
        /// </summary>
        public static string FormatShortTime(DateTime time)
        {
            return time.ToString(GetShortTimePattern());
        }

        /// <summary>
        /// Derives a pattern from the long time pattern by deleting the seconds, for example
        /// "h:mm:ss tt" becomes "h:mm tt". Forms that include a separator go first, because
        /// removing a bare "s" first would leave "h:mm: tt" with a dangling separator.
        /// </summary>
        public static string GetShortTimePattern()
        {
            string format = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;

            // (:s)(ss)
            format = format.Replace(string.Format("{0}ss", CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator), "");
            format = format.Replace(":ss", "");
            format = format.Replace(".ss", "");
            // Bare "ss" and "s" are removed last, for patterns where the seconds have no separator
            // in front of them.
            format = format.Replace("ss", "");

            // (:s)(s)
            format = format.Replace(string.Format("{0}s", CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator), "");
            format = format.Replace(":s", "");
            format = format.Replace(".s", "");
            format = format.Replace("s", "");

            return format;
        }

        public static string FormatDate(DateTime date)
        {
            return date.ToLongDateString();
        }

        public static string FormatShortMonth(DateTime date)
        {
            return date.ToString("MMM");
        }

        public static string FormatDayOfWeek(DateTime date)
        {
            return date.ToString("dddd");
        }
        public static string FormatDayOfWeek(DayOfWeek dayOfWeek)
        {
            DateTime today = DateTime.Today;
            // Moves to the date in the current week that has the requested day, so the culture's
            // day name can be formatted. The enum difference is a signed day count: Monday (1)
            // minus Wednesday (3) moves back two days.
            today = today.AddDays(dayOfWeek - today.DayOfWeek);

            return FormatDayOfWeek(today);
        }

        public static string FormatShortDayOfWeek(DateTime date)
        {
            return date.ToString("ddd");
        }

        public static string FormatShortDayOfWeek(DayOfWeek dayOfWeek)
        {
            DateTime today = DateTime.Today;
            // Same date lookup as FormatDayOfWeek, giving the abbreviated day name.
            today = today.AddDays(dayOfWeek - today.DayOfWeek);

            return FormatShortDayOfWeek(today);
        }

        public static string FormatShortDayAndDate(DateTime date)
        {
            // The abbreviated day name followed by the short date, both in the current culture.
            return date.ToString("ddd") + " " + date.ToShortDateString();
        }

        public static string FormatShortDate(DateTime date)
        {
            return date.ToShortDateString();
        }

        public static string FormatSystemDate(DateTime date)
        {
            DateTimeFormatInfo format = new CultureInfo("en-US", false).DateTimeFormat;
            // Uses en-US with its general date and time pattern, independent of the machine's
            // culture; StringToSystemDate reads this form back.
            return date.ToString(format);
        }

        public static string FormatShortShortDate(DateTime date)
        {
            string format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // Shortens a four-digit year in the culture's short pattern, so "M/d/yyyy" becomes
            // "M/d/yy"; a pattern already using "yy" passes unchanged.
            format = format.Replace("yyyy", "yy");
            return date.ToString(format);
        }

        public static string FormatMonthAndDay(DateTime date)
        {
            string format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // The four-digit year forms are removed before the two-digit ones; otherwise "/yy"
            // would match inside "/yyyy" and leave "yy" behind. "M/d/yyyy" becomes "M/d".
            format = format.Replace("/yyyy", "");
            format = format.Replace("/yy", "");
            format = format.Replace(", yyyy", "");
            format = format.Replace(", yy", "");
            return date.ToString(format);
        }

        public static string FormatLongMonthAndDay(DateTime date)
        {
            string format = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
            format = format.Replace("/yyyy", "");
            format = format.Replace("/yy", "");
            format = format.Replace(", yyyy", "");
            format = format.Replace(", yy", "");
            // Also drops a leading weekday, so "dddd, MMMM d, yyyy" becomes "MMMM d".
            format = format.Replace("dddd, ", "");
            return date.ToString(format);
        }

        public static string FormatDay(DateTime date)
        {
            return date.ToString("dd");
        }

        public static string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString();
        }
        public static string FormatLongDateTime(DateTime dateTime)
        {
            return dateTime.ToLongDateString() + " " + dateTime.ToLongTimeString();
        }

        public static string FormatLongDate(DateTime dateTime)
        {
            return dateTime.ToLongDateString();
        }

        private static bool ContainsOnlyDigits(string text)
        {
            // Also true for an empty string, since no character is tested; StringToTimeSpan adds
            // its own length check.
            bool containsOnlyDigits = true;

            for (int i = 0; i < text.Length; i++)
            {
                containsOnlyDigits &= char.IsDigit(text, i);
            }

            return containsOnlyDigits;
        }

        public static TimeSpan StringToTimeSpan(string text)
        {
            //See defect 8422 and some corporate clinic requirements for this
            //format available in some cultures.
            if (ContainsOnlyDigits(text) && (text.Length >= 3))
            {
                // A run of three or more digits is read as hours then minutes by inserting the
                // culture's time separator before the last two digits: "830" becomes "8:30" and
                // "1745" becomes "17:45".
                text = text.Substring(0, text.Length - 2) +
                       DateTimeFormatInfo.CurrentInfo.TimeSeparator +
                       text.Substring(text.Length - 2);
            }

            DateTime timeOfDay = DateTime.Today;

            // If parsing fails, TryParse writes DateTime.MinValue, whose time of day is zero, so
            // unreadable text gives TimeSpan.Zero. Any date part in the text is ignored.
            DateTime.TryParse(
                text,
                null,
                System.Globalization.DateTimeStyles.AssumeLocal,
                out timeOfDay);

            return timeOfDay.TimeOfDay;
        }

        public static DateTime StringToDate(string text)
        {
            return StringToDate(text, DateTime.Today);
        }

        public static DateTime StringToDate(string text, DateTime defaultDate)
        {
            DateTime date = defaultDate;

            // Reads with the current culture, because the provider is null, and treats text
            // without a time zone as local time.
            DateTime.TryParse(
                text,
                null,
                System.Globalization.DateTimeStyles.AssumeLocal,
                out date);

            return date;
        }

        public static DateTime StringToSystemDate(string text)
        {
            DateTimeFormatInfo format = new CultureInfo("en-US", false).DateTimeFormat;

            DateTime date = DateTime.Today;

            // Parses with en-US rules, so text written by FormatSystemDate reads back the same
            // under any current culture.
            DateTime.TryParse(
                text,
                format,
                 DateTimeStyles.AssumeLocal,
                out date);

            return date;
        }

        public static double StringToSystemDouble(string text)
        {
            NumberFormatInfo format = new CultureInfo("en-US", false).NumberFormat;

            double value = 0.00;

            // NumberStyles.Any with en-US accepts group separators, a currency sign, an exponent
            // and parentheses, so "1,234.5" gives 1234.5 on any machine; unparsable text gives 0.
            double.TryParse(
                text,
                NumberStyles.Any,
                format,
                out value);

            return value;
        }

        public static string FormatDecimal(decimal value)
        {
            // Currency in the current culture, with that culture's symbol and number of decimals.
            return value.ToString("C");
        }

        public static string FormatDecimalLong(decimal value)
        {
            // A fixed dollar sign with two to four decimals: 1234.5 gives "$1,234.50" and 1.23456
            // gives "$1.2346". The group and decimal symbols still follow the current culture.
            return value.ToString("$#,##0.00##");
        }

        /// <summary>
        /// Parses lists like "1,4-6" into a bit field in which number n sets bit n-1, so bits 0, 3,
        /// 4 and 5 give 57. Each comma piece is either a single number or a from-to pair, and a
        /// reversed pair such as "6-4" sets no bits.
        /// </summary>
        public static bool StringToNumberRange(string text, out int value)
        {
            value = 0;
            bool valid = true;

            foreach (string range in text.Split(','))
            {
                string[] items = range.Split('-');
                int firstValue = 0;
                int lastValue = 0;

                if (items.Length == 1)
                {
                    valid &= Formatter.StringToInteger(items[0], out firstValue);
                    valid &= Formatter.StringToInteger(items[0], out lastValue);
                }
                else if (items.Length == 2)
                {
                    valid &= Formatter.StringToInteger(items[0], out firstValue);
                    valid &= Formatter.StringToInteger(items[1], out lastValue);
                }

                // Numbers are 1-based and bits are 0-based, so "4-6" sets bits 3 through 5.
                for (int i = firstValue - 1; i < lastValue; i++)
                {
                    valid &= MathUtility.SetBit(ref value, i);
                }
            }

            return true;
        }

        /// <summary>
        /// Writes each run of set bits as its start number and, for a run of two or more, "-" and
        /// its end number: bits 0, 1, 2 and 4 give "1-3,5". The end printed at a clear bit is
        /// bitOffset, which is the 1-based number of the bit before it.
        /// </summary>
        public static string FormatNumberRange(int bitField)
        {
            string formatted = string.Empty;
            string separator = string.Empty;
            int series = 0;

            // A run that reaches bit 31 has no clear bit after it, so it is closed after the loop.
            for (int bitOffset = 0; bitOffset < 32; bitOffset++)
            {
                if (MathUtility.TestBit(bitField, bitOffset))
                {
                    if (series == 0)
                    {
                        formatted += separator + (bitOffset + 1).ToString();
                        separator = ",";
                    }

                    // series counts the length of the current run; a run of one closes without a
                    // "-" suffix.
                    series++;
                }
                else
                {
                    if (series > 1)
                    {
                        formatted += "-" + bitOffset.ToString();
                    }

                    series = 0;
                }
            }

            if (series > 1)
            {
                formatted += "-" + 32.ToString();
            }

            return formatted;
        }

        /// <summary>
        /// Letter counterpart of StringToNumberRange: "A,C-E" sets bits 0, 2, 3 and 4, giving 29.
        /// </summary>
        public static bool StringToLetterRange(string text, out int value)
        {
            value = 0;
            bool valid = true;

            foreach (string range in text.Split(','))
            {
                string[] items = range.Split('-');
                int firstValue = 0;
                int lastValue = 0;

                if (items.Length == 1)
                {
                    valid &= Formatter.CharStringToInteger(items[0], out firstValue);
                    valid &= Formatter.CharStringToInteger(items[0], out lastValue);
                }
                else if (items.Length == 2)
                {
                    valid &= Formatter.CharStringToInteger(items[0], out firstValue);
                    valid &= Formatter.CharStringToInteger(items[1], out lastValue);
                }

                // Letters map A to 0, so letter L sets bit L-'A', the bit FormatLetterRange reads
                // back for the same letter.
                for (int i = firstValue; i <= lastValue; i++)
                {
                    valid &= MathUtility.SetBit(ref value, i);
                }
            }

            return true;
        }

        /// <summary>
        /// Writes runs of set bits as letters, so bits 0, 2, 3 and 4 give "A,C-E". At the first
        /// clear bit after a run of two or more, the previous bit's letter closes the run.
        /// </summary>
        public static string FormatLetterRange(int bitField)
        {
            string formatted = string.Empty;
            string separator = string.Empty;
            int series = 0;

            for (int bitOffset = 0; bitOffset < 32; bitOffset++)
            {
                if (MathUtility.TestBit(bitField, bitOffset))
                {
                    if (series == 0)
                    {
                        formatted += separator + Char.ToString((char)("A".ToCharArray()[0] + bitOffset));
                        separator = ",";
                    }

                    series++;
                }
                else
                {
                    if (series > 1)
                    {
                        formatted += "-" + Char.ToString((char)("A".ToCharArray()[0] + bitOffset - 1));
                    }

                    series = 0;
                }
            }

            return formatted;
        } 

        /// <summary>
        /// Accepts numbered teeth, lettered teeth or both in one list. Number n sets bit n-1 in the
        /// low half, and letter L sets bit 32 plus its offset from "A" in the high half, so "1-3,A"
        /// sets bits 0 to 2 and bit 32.
        /// </summary>
        public static bool StringToToothRange(string text, out long value)
        {
            value = 0;
            bool valid = true;
            foreach (string range in text.Split(','))
            {
                string[] items = range.Split('-');
                int firstValue = 0;
                int lastValue = 0;

                if (items.Length == 1)
                {
                    if (StringToInteger(items[0], out firstValue))
                    {
                        valid &= true;
                    }
                    else if (CharStringToInteger(items[0], out firstValue))
                    {
                        // Letters shift by 33 so, after the minus-one step below, they land in the
                        // upper half of the long, which FormatToothRange reads back as the letter
                        // range.
                        firstValue += 33;
                        valid &= true;
                    }
                    else
                    {
                        valid = false;
                    }

                    lastValue = firstValue;
                }
                else if (items.Length == 2)
                {
                    // The numeric branch needs both ends to parse as numbers; otherwise both ends
                    // are read as letters.
                    if (StringToInteger(items[0], out firstValue) &&
                        StringToInteger(items[1], out lastValue))
                    {
                        valid &= true;
                    }
                    else if (CharStringToInteger(items[0], out firstValue) &&
                             CharStringToInteger(items[1], out lastValue))
                    {
                        firstValue += 33;
                        lastValue += 33;
                        valid &= true;
                    }
                    else
                    {
                        valid = false;
                    }

                }

                for (int i = firstValue - 1; i < lastValue; i++)
                {
                    valid &= MathUtility.SetBit(ref value, i);
                }
            }
            return true;
        }
        public static string FormatToothRange(long toothRange)
        {
            // The low 32 bits hold the numbered teeth and are formatted as a number range.
            int lowerHalf = (int)((toothRange & 0x00000000FFFFFFFF));
            string formattedNumberRange = Formatter.FormatNumberRange(lowerHalf);

            // The mask after the shift removes the copied sign bits that an arithmetic right shift
            // puts into a negative long, leaving only the letter bits.
            int upperHalf = (int)((toothRange >> 32) & 0x00000000FFFFFFFF);
            string formattedLetterRange = Formatter.FormatLetterRange(upperHalf);

            // Letters come first: bits 0 to 2 plus bit 32 give "A,1-3".
            if (formattedLetterRange.Length > 0 && formattedNumberRange.Length > 0)
            {
                return formattedLetterRange + "," + formattedNumberRange;
            }
            else if (formattedLetterRange.Length > 0)
            {
                return formattedLetterRange;
            }
            else
            {
                return formattedNumberRange;
            }
        }

        public static bool StringToDecimal(string text, out decimal value)
        {
            //We need to preserve NULL which is what we use to initialize the decimal fields
            //in all scheduling structures so we are willing to accept empty string as a
            //valid "number" to be handled appropriately by the business logic.
            if (text == string.Empty)
            {
                value = new decimal(0);
                return true;
            }
            else
            {
                // Currency style in the current culture accepts that culture's symbol, group
                // separators and parentheses for negatives. Whitespace-only text is not equal to
                // string.Empty, so it reaches TryParse and fails.
                return decimal.TryParse(
                    text,
                    NumberStyles.Currency,
                    null,
                    out value);
            }
        }

        public static string FormatBoolean(bool value)
        {
            return value.ToString();
        }

        public static string FormatDouble(double value)
        {
            return value.ToString();
        }

        public static string FormatDouble(double value, int precision)
        {
            // Builds a fixed-decimal pattern: precision 2 gives "0.00", which formats 3.14159 as
            // "3.14", and precision 0 gives "0.", which shows no decimals.
            String format = "0.".PadRight(precision + 2, '0');

            return value.ToString(format);
        }

        public static bool StringToDouble(string text, out double value)
        {
            // Number style accepts a sign, group separators and a decimal point in the current
            // culture, but no currency symbol or exponent.
            return double.TryParse(
                text,
                NumberStyles.Number,
                null,
                out value);
        }

        public static string FormatPercent(double value)
        {
            // Standard "P" multiplies by 100 and appends the culture's percent sign with two
            // decimals, so 0.256 shows as 25.60 with a sign whose spacing depends on the culture.
            return value.ToString("P");
        }

        public static string FormatShortPercent(double value)
        {
            // A "%" in a custom pattern also multiplies by 100, here with no decimals: 0.256 gives
            // "26%".
            return value.ToString("0%");
        }

        public static bool StringToPercent(string text, out double value)
        {
            // Reverses the percent formatters: "15%" and "15" both give 0.15. A failed parse
            // leaves value at 0, which stays 0 after the division, and returns false.
            string withoutPercent = text.Replace("%", "");

            bool success = double.TryParse(
                withoutPercent,
                NumberStyles.Number,
                null,
                out value);

            value = value / 100;

            return success;
        }

        public static bool StringToBoolean(string text, out bool value)
        {
            return bool.TryParse(
                text,
                out value);
        }

        public static bool StringToInteger(string text, out int value)
        {
            return int.TryParse(
                text,
                NumberStyles.Integer,
                null,
                out value);
        }

        public static bool StringToHTMLColor(string text, out int value)
        {
            // Drops "#" and reads the rest as hex, so "#FF8000" gives 0xFF8000 (16744448), with
            // red in the high byte, the layout FormatHTMLColor writes.
            return int.TryParse(
                text.Replace("#", ""),
                NumberStyles.HexNumber,
                null,
                out value);
        }

        public static string FormatCharString(int value)
        {
            // Inverse of CharStringToInteger for 0 to 25, so 2 gives "C"; other values give
            // characters outside A to Z.
            return Char.ToString((char)("A".ToCharArray()[0] + value));
        }

        public static bool CharStringToInteger(string text, out int value)
        {
            value = 0;

            text = text.Trim();
            if (text.Length > 0)
            {
                // The first non-blank character is measured from 'A' (65), so "A" gives 0 and "C"
                // gives 2; further characters are ignored, and lowercase or digits give
                // out-of-range values that are still reported as success.
                value = text.ToCharArray()[0] - 65;
                return true;
            }
            else
            {
                return false;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////
        #region Formatter math functions

        public static double DurationToHours(int duration)
        {
            // Durations are whole minutes: 90 gives 1.5 hours.
            return ((double)duration) / 60;
        }

        public static double DurationToDays(int duration)
        {
            // 1440 minutes gives 1.0 day.
            return ((double)duration) / 60 / 24;
        }

        public static int HoursToDuration(double hours)
        {
            // The cast truncates toward zero, so 1.999 hours gives 119 minutes, not 120.
            return (int)(hours * 60);
        }

        public static TimeSpan DurationToTimeSpan(int duration)
        {
            // The minutes argument may exceed 59 and rolls over: 90 gives 1 hour 30 minutes.
            return new TimeSpan(0, duration, 0);
        }

        public static int TimeSpanToDuration(TimeSpan timeSpan)
        {
            // Any seconds are truncated: 2 minutes 59 seconds gives 2.
            return (int)timeSpan.TotalMinutes;
        }

        public static DayOfWeek IntegerToDayOfWeek(int workWeekStartDay)
        {
            // Maps a 1-based code in which Sunday is 1 onto DayOfWeek, where Sunday is 0; any code
            // outside 1 to 7 falls back to Sunday.
            switch (workWeekStartDay)
            {
                case 1:
                    return DayOfWeek.Sunday;
                case 2:
                    return DayOfWeek.Monday;
                case 3:
                    return DayOfWeek.Tuesday;
                case 4:
                    return DayOfWeek.Wednesday;
                case 5:
                    return DayOfWeek.Thursday;
                case 6:
                    return DayOfWeek.Friday;
                case 7:
                    return DayOfWeek.Saturday;
                default:
                    return DayOfWeek.Sunday;
            }
        }

        public static int DayOfWeekToInteger(DayOfWeek workWeekStartDay)
        {
            // Inverse of IntegerToDayOfWeek, so the two round-trip for codes 1 to 7; an undefined
            // DayOfWeek value maps to 1.
            switch (workWeekStartDay)
            {
                case DayOfWeek.Sunday:
                    return 1;
                case DayOfWeek.Monday:
                    return 2;
                case DayOfWeek.Tuesday:
                    return 3;
                case DayOfWeek.Wednesday:
                    return 4;
                case DayOfWeek.Thursday:
                    return 5;
                case DayOfWeek.Friday:
                    return 6;
                case DayOfWeek.Saturday:
                    return 7;
                default:
                    return 1;
            }
        }

        #endregion Formatter math functions
        /////////////////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////////////////////////
        public static string FormatInteger(int value)
        {
            return value.ToString();
        }

        public static string FormatIntegerList(List<int> values)
        {
            // Joins with ", " rather than FormatList's "; ", and every value is written: [1, 2, 3]
            // gives "1, 2, 3".
            string formattedText = string.Empty;

            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                {
                    formattedText += ", ";
                }

                formattedText += values[i].ToString();
            }

            return formattedText;
        }

        #region Character width control

        public static string EnsureLengthLeft(string text, int length)
        {
            // Pads on the left and then cuts to exactly length characters, keeping the leftmost:
            // ("ab", 4) gives "  ab" and ("abcdef", 3) gives "abc".
            return text.PadLeft(length).Substring(0, length);
        }

        public static string EnsureLengthRight(string text, int length)
        {
            // Pads on the right: ("ab", 4) gives "ab  "; longer text is cut to its first length
            // characters.
            return text.PadRight(length).Substring(0, length);
        }
        #endregion Character width control
        /////////////////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////////////////////////
        #region Color conversion

        public static string FormatHTMLColor(Color color)
        {
            // Alpha is dropped and each channel is written as two uppercase hex digits, so RGB
            // 255, 128, 0 gives "#FF8000".
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
        #endregion  Color conversion
        /////////////////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////////////////////////
        #region Licensed product key formatting functions

        public static string FormatProductKey(string rawKey)
        {
            string formattedKey = string.Empty;

            // Groups the key in fives joined by "-": a 12-character key gives "ABCDE-FGHIJ-KL",
            // and an empty key gives an empty string.
            for (int i = 0; i < rawKey.Length; i += 5)
            {
                if (formattedKey.Length > 0)
                {
                    formattedKey += "-";
                }

                // When five or fewer characters remain, the rest is taken to the end instead of a
                // fixed five, so Substring never reads past the key.
                if (i + 5 < rawKey.Length)
                {
                    formattedKey += rawKey.Substring(i, 5);
                }
                else
                {
                    formattedKey += rawKey.Substring(i);
                }
            }

            return formattedKey;
        }

        #endregion Licensed product key formatting functions
        /////////////////////////////////////////////////////////////////////////////////////

    }
}
