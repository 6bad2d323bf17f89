using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace TORSATRA.Framework
{
    /// <summary>
    /// Provides methods to convert types to and from text formats.
    /// </summary>
    internal static class Formatter
    {
        #region Enumerations

        /// <summary>
        /// Options used by the FormatName method.
        /// </summary>
        public enum FormatNameOptions
        {
            /// <summary>
            /// Format the name with the last name first, then first, then middle: {lastname}, {salutation} {firstname} {middlename} {Suffix}.
            /// </summary>
            LastFirst,

            /// <summary>
            /// Format the name {salutation} {firstname} {middlename} {lastname} {Suffix}.
            /// </summary>
            FirstLast
        }

        #endregion

        /// <summary>
        /// StringToDuration matches these exact labels, so FormatDuration output parses back only
        /// while both use these constants.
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
        /// Format the full name of the formatted name of a person.
        /// </summary>
        /// <param name="salutation">Person's salutation.</param>
        /// <param name="firstName">Person's first name</param>
        /// <param name="middleName">Person's middle name</param>
        /// <param name="lastName">Person's last name.</param>
        /// <param name="options">Options by which to format the specified names.</param>
        public static string FormatName(string salutation, string firstName, string middleName, string lastName, string nameSuffix, Formatter.FormatNameOptions options)
        {
            // The separator is empty until something has been written, so a missing leading part
            // leaves no stray ", " or space.
            string formattedName = string.Empty;
            string currentSeparator = string.Empty;

            // No argument is checked for null, so each name part must be at least an empty string
            // or Length throws.
            if (options == Formatter.FormatNameOptions.LastFirst)
            {
                // Add the last name
                if (lastName.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + lastName;
                    // The comma follows only the last name. With no last name, "Mr John" is
                    // written with a plain space.
                    currentSeparator = ", ";
                }

                // Add the salutation, or title
                if (salutation.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + salutation;
                    currentSeparator = " ";
                }

                // add the first name
                if (firstName.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + firstName;
                    currentSeparator = " ";
                }

                // Add the middle name.
                if (middleName.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + middleName;
                    currentSeparator = " ";
                }

                if (nameSuffix.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + nameSuffix;
                    currentSeparator = " ";
                }
            }
            else if (options == Formatter.FormatNameOptions.FirstLast)
            {
                // Add the salutation, or title
                if (salutation.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + salutation;
                    currentSeparator = " ";
                }

                // Add the first name.
                if (firstName.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + firstName;
                    currentSeparator = " ";
                }

                // add the middle name.
                if (middleName.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + middleName;
                    currentSeparator = " ";
                }

                // add the last name.
                if (lastName.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + lastName;
                    currentSeparator = " ";
                }

                // Add the suffix.
                if (nameSuffix.Length > 0)
                {
                    formattedName = formattedName + currentSeparator + nameSuffix;
                    currentSeparator = " ";
                }
            }

            // An unrecognised options value matches neither branch and returns an empty string.
            return formattedName.Trim();
        }

        /// <summary>
        /// Format the name of a person with the last name first.
        /// </summary>
        /// <param name="firstName">Person's first name</param>
        /// <param name="lastName">Person's last name.</param>
        /// <returns>The formatted name.</returns>
        public static string FormatName(string firstName, string lastName)
        {
            return Formatter.FormatName(string.Empty, firstName, string.Empty, lastName, string.Empty, Formatter.FormatNameOptions.LastFirst);
        }

        /// <summary>
        /// Format an address into a single string to be displayed on one line.
        /// </summary>
        /// <param name="address">Address line 1.</param>
        /// <param name="city">Cit of the address.</param>
        /// <param name="state">State or providence of the address.</param>
        /// <param name="postalCode">Postal Code ( ZIP code ) of the address.</param>
        /// <param name="countryCode">Country code of the address.</param>
        /// <returns>A formatted address on a single line.</returns>
        public static string FormatAddress(string address, string city, string state, string postalCode, string countryCode)
        {
            // Build the first portion, city, state, zip
            string citystatezip = city;
            // With no city, state and postal code are dropped entirely, not joined alone.
            if (citystatezip.Length > 0 && state.Length > 0)
            {
                citystatezip = citystatezip + ", " + state;
            }

            if (citystatezip.Length > 0 && postalCode.Length > 0)
            {
                // Two spaces separate the state from the postal code, as in "Springfield, IL
                // 62701".
                citystatezip = citystatezip + "  " + postalCode;
            }

            // Put it all together
            string formattedAddress = address;
            // When address line 1 is empty the city line and country are never added, so the
            // result is empty.
            if (formattedAddress.Length > 0 && citystatezip.Length > 0)
            {
                formattedAddress = formattedAddress + Environment.NewLine + citystatezip;
            }

            if (formattedAddress.Length > 0 && countryCode.Length > 0)
            {
                formattedAddress = formattedAddress + Environment.NewLine + countryCode;
            }

            return formattedAddress;
        }

        /// <summary>
        /// Format a list of string objects into one string.
        /// </summary>
        /// <param name="items"></param>
        /// <returns>The formatted list.</returns>
        public static string FormatList(List<string> items)
        {
            return Formatter.FormatList(items.ToArray());
        }

        /// <summary>
        /// Format a list of string objects into one string.
        /// </summary>
        /// <param name="items"></param>
        /// <returns>The formatted list.</returns>
        public static string FormatList(params string[] items)
        {
            string list = "";

            // Items are joined with "; ", which StringToList splits on. A non-empty item's own ";
            // " would split into extra entries when read back.
            for (int i = 0; i < items.Length; i++)
            {
                // if this item is not the first item, and not an empty string, append the delimiter first before the next item.
                if (list.Length > 0 && items[i].Length > 0)
                {
                    list += "; ";
                }

                list += items[i];
            }

            return list;
        }

        /// <summary>
        /// Format a list of string objects into one string.
        /// </summary>
        /// <param name="items"></param>
        /// <returns>The formatted list.</returns>
        public static string FormatList(Collection<string> items)
        {
            string list = "";
            foreach (string item in items)
            {
                // if this item is not the first item, and not an empty string, append the delimiter first before the next item.
                if (list.Length > 0 && item.Length > 0)
                {
                    list += "; ";
                }

                list += item;
            }

            return list;
        }

        /// <summary>
        /// Format a string object into a list of strings.
        /// </summary>
        /// <param name="text"></param>
        /// <returns>The formatted list.</returns>
        public static string[] StringToList(string text)
        {
            // An empty text returns one empty element, not an empty array.
            return text.Split(new string[] { "; " }, System.StringSplitOptions.None);
        }

        /// <summary>
        /// Format a TimeSpan as an hour string.
        /// </summary>
        /// <param name="duration"></param>
        /// <returns>A formatted number of hours "12.50".</returns>
        public static string FormatHours(TimeSpan duration)
        {
            return (duration.TotalHours).ToString("0.00");
        }

        /// <summary>
        /// Format a TimeSpan in a short form
        /// </summary>
        /// <param name="duration"></param>
        /// <returns>A formatted time in a single line "12:30".</returns>
        public static string FormatShortDuration(TimeSpan duration)
        {
            // Days are folded into the hour count, so 1 day 2 hours 5 minutes prints "26:05".
            // Seconds are dropped.
            return string.Format("{0:00}:{1:00}", (duration.Days * 24) + duration.Hours, duration.Minutes);
        }

        /// <summary>
        /// Format a TimeSpan as a duration string.
        /// </summary>
        /// <param name="duration"></param>
        /// <returns>A formatted time in a single line "4 weeks 2 days 3 hours 17 minutes".</returns>
        public static string FormatDuration(TimeSpan duration)
        {
            // MinValue and MaxValue are treated as "no duration" and print as an empty string.
            if (duration == TimeSpan.MinValue || duration == TimeSpan.MaxValue)
            {
                return string.Empty;
            }

            string formattedDuration = string.Empty;

            // Days split into whole weeks plus leftover days, so 16 days becomes 2 weeks and 2
            // days.
            int weeks = duration.Days / 7;
            int days = duration.Days % 7;

            // Add Weeks.
            if (weeks > 0)
            {
                formattedDuration += string.Format(
                    "{0}{1} {2}", 
                    formattedDuration.Length > 0 ? " " : string.Empty, 
                    weeks,
                    weeks == 1 ? Formatter.labelWeek : Formatter.labelWeeks);
            }

            // Add Days
            if (days > 0)
            {
                formattedDuration += string.Format(
                    "{0}{1} {2}",
                    formattedDuration.Length > 0 ? " " : string.Empty,
                    days,
                    days == 1 ? Formatter.labelDay : Formatter.labelDays);
            }

            // Add Hours
            if (duration.Hours > 0)
            {
                formattedDuration += string.Format(
                    "{0}{1} {2}",
                    formattedDuration.Length > 0 ? " " : string.Empty,
                    duration.Hours,
                    duration.Hours == 1 ? Formatter.labelHour : Formatter.labelHours);
            }

            // Add Minutes
            if (duration.Minutes > 0 || formattedDuration == string.Empty)
            {
                formattedDuration += string.Format(
                    "{0}{1} {2}",
                    formattedDuration.Length > 0 ? " " : string.Empty,
                    duration.Minutes,
                    duration.Minutes == 1 ? Formatter.labelMinute : Formatter.labelMinutes);
            }

            return formattedDuration;
        }

        /// <summary>
        /// Format a string into a duration object.
        /// </summary>
        /// <param name="text">Text to convert, "4 weeks 2 days 3 hours 17 minutes".</param>
        /// <returns>The parsed duration.</returns>
        public static TimeSpan StringToDuration(string text)
        {
            TimeSpan duration = TimeSpan.Zero;

            try
            {
                int number = 0;
                string label = string.Empty;

                // The text is read as pairs: even indexes hold numbers and odd indexes hold
                // labels. Double spaces shift the pairing.
                string[] parts = text.Split(' ');

                for (int i = 0; i < parts.Length; i = i + 2)
                {
                    number = 0;
                    label = string.Empty;

                    // A trailing number with no label leaves the label empty, which reaches the
                    // default branch and is only traced.
                    if (parts.Length >= (i + 2))
                    {
                        // An unparsable number counts as 0, so "x hours" adds nothing but still
                        // consumes the pair.
                        Formatter.StringToInteger(parts[i], out number);
                        label = parts[i + 1];
                    }

                    switch (label)
                    {
                        case Formatter.labelWeek:
                        case Formatter.labelWeeks:
                            // Week counts are turned into days, so 3 weeks adds 21 days.
                            duration += new TimeSpan((number * 7), 0, 0, 0);
                            break;

                        case Formatter.labelDay:
                        case Formatter.labelDays:
                            duration += new TimeSpan(number, 0, 0, 0);
                            break;

                        case Formatter.labelHour:
                        case Formatter.labelHours:
                            duration += new TimeSpan(0, number, 0, 0);
                            break;

                        case Formatter.labelMinute:
                        case Formatter.labelMinutes:
                            duration += new TimeSpan(0, 0, number, 0);
                            break;
                        default:
                            TORSATRA.Framework.EventManager.TraceError(string.Format("Unexpected interval '{0}'.", label));
                            break;
                    }
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                EventManager.LogException(ex);
                duration = TimeSpan.Zero;
            }

            return duration;
        }

        /// <summary>
        /// Format a DateTime into a SQL DateTime string.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>A formatted date time.</returns>
        public static string FormatSqlDateTime(DateTime dateTime)
        {
            // The time separator before the milliseconds is a colon, in the style SQL Server
            // accepts. Quotes are included because the result is meant to be placed straight into
            // SQL text.
            return "'" + dateTime.ToString("yyyyMMdd HH:mm:ss:fff", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// Format a TimeSpan as a Time.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>A formatted time "12:30:00 AM".</returns>
        public static string FormatTime(TimeSpan time)
        {
            if (time == TimeSpan.MinValue || time == TimeSpan.MaxValue)
            {
                return string.Empty;
            }

            // The time is laid onto today's date only to reuse the DateTime formatting. Spans of
            // 24 hours or more roll into the next day and print only the time of day.
            DateTime dateTime = DateTime.Today;
            dateTime = dateTime.Add(time);

            return Formatter.FormatTime(dateTime);
        }

        /// <summary>
        /// Format a TimeSpan as a Time.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>A formatted time "12:30 AM".</returns>
        public static string FormatShortTime(TimeSpan time)
        {
            if (time == TimeSpan.MinValue || time == TimeSpan.MaxValue)
            {
                return string.Empty;
            }

            DateTime dateTime = DateTime.Today;
            dateTime = dateTime.Add(time);

            return Formatter.FormatShortTime(dateTime);
        }

        /// <summary>
        /// Format a DateTime object as a Time.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>A formatted time "12:30:00 AM".</returns>
        public static string FormatTime(DateTime time)
        {
            return time.ToLongTimeString();
        }

        /// <summary>
        /// Format a DateTime object as a Time.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>A formatted time "12:30 AM".</returns>
        public static string FormatShortTime(DateTime time)
        {
            return time.ToString(Formatter.GetShortTimePattern());
        }

        /// <summary>
        /// Get the pattern for a short time.
        /// </summary>
        /// <returns>The pattern.</returns>
        public static string GetShortTimePattern()
        {
            // The short pattern is built from the culture's long pattern by removing seconds.
            // Specific separators are removed before the bare "s" so no separator is left
            // dangling.
            string pattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            pattern = pattern.Replace(string.Format("{0}ss", CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator), string.Empty);
            pattern = pattern.Replace(":ss", string.Empty);
            pattern = pattern.Replace(".ss", string.Empty);
            pattern = pattern.Replace("ss", string.Empty);
            pattern = pattern.Replace(string.Format("{0}s", CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator), string.Empty);
            pattern = pattern.Replace(":s", string.Empty);
            pattern = pattern.Replace(".s", string.Empty);
            // Removes any "s" left in the pattern, including literal text that contains the
            // letter.
            pattern = pattern.Replace("s", string.Empty);

            return pattern;
        }

        /// <summary>
        /// Format a DateTime object as a long date.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>A formatted date. "Saturday, July 5, 2003".</returns>
        public static string FormatDate(DateTime date)
        {
            return date.ToLongDateString();
        }

        /// <summary>
        /// Format a DateTime's day of week.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>The day of week, "Saturday".</returns>
        public static string FormatDayOfWeek(DateTime date)
        {
            return date.ToString("dddd");
        }

        /// <summary>
        /// Format a DayOfWeek object.
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <returns>The day of week, "Saturday".</returns>
        public static string FormatDayOfWeek(DayOfWeek dayOfWeek)
        {
            // The "F" enum format gives the English member name, not the localized day name that
            // the DateTime overload returns.
            return dayOfWeek.ToString("F");
        }

        /// <summary>
        /// Format a DateTime's day of week.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>The short day of week, "Sat".</returns>
        public static string FormatShortDayOfWeek(DateTime date)
        {
            return date.ToString("ddd");
        }

        /// <summary>
        /// Format a DayOfWeek object.
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <returns>The name of the day of week.</returns>
        public static string FormatShortDayOfWeek(DayOfWeek dayOfWeek)
        {
            // The "f" format also gives the full English member name, not a short form.
            return dayOfWeek.ToString("f");
        }

        /// <summary>
        /// Format a DateTime object as a day and date.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>A formatted date. "Sat 7/5/2003".</returns>
        public static string FormatShortDayAndDate(DateTime date)
        {
            return date.ToString("ddd") + " " + date.ToShortDateString();
        }

        /// <summary>
        /// Format a DateTime object as a short date.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>A formatted date. "7/5/2003".</returns>
        public static string FormatShortDate(DateTime date)
        {
            return date.ToShortDateString();
        }

        /// <summary>
        /// Format a DateTime object as a system date.
        /// </summary>
        /// <param name="date">The date to systemize.</param>
        /// <returns>The formatted system date.</returns>
        public static string FormatSystemDate(DateTime date)
        {
            // A fixed en-US culture with user overrides disabled keeps stored dates readable
            // whatever the machine's settings are.
            DateTimeFormatInfo systemFormat = new CultureInfo("en-US", false).DateTimeFormat;

            return date.ToString(systemFormat);
        }

        /// <summary>
        /// Format a DateTime object as a short, two digit year date pattern.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>A formatted date. "07/05/03".</returns>
        public static string FormatShortShortDate(DateTime date)
        {
            string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // Patterns with a single "y" or "yy" are left as they are.
            pattern = pattern.Replace("yyyy", "yy");

            return date.ToString(pattern);
        }

        /// <summary>
        /// Format a DateTime object as a date without the year.
        /// </summary>
        /// <param name="date"></param>
        /// <returns>A formatted date in the format "MM/dd".</returns>
        public static string FormatMonthAndDay(DateTime date)
        {
            string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // Only a year preceded by "/" is removed, so cultures with year-first or dotted
            // patterns keep the year.
            pattern = pattern.Replace("/yyyy", "");

            return date.ToString(pattern);
        }

        /// <summary>
        /// Format a DateTime object as just "dd".
        /// </summary>
        /// <param name="date"></param>
        /// <returns>"26","01","02", etc.</returns>
        public static string FormatDay(DateTime date)
        {
            return date.ToString("dd");
        }

        /// <summary>
        /// Format a DateTime as a DateTime.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>A formatted date time "6/1/2002 12:15:03 PM".</returns>
        public static string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString();
        }

        /// <summary>
        /// Format a DateTime as a long DateTime.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>A formatted date time "Saturday, July 5, 2003 12:30:00 AM".</returns>
        public static string FormatLongDateTime(DateTime dateTime)
        {
            return dateTime.ToLongDateString() + " " + dateTime.ToLongTimeString();
        }

        /// <summary>
        /// Format a DateTime as a Date.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>A formatted date "Sunday, March 01, 2002".</returns>
        public static string FormatLongDate(DateTime dateTime)
        {
            return dateTime.ToLongDateString();
        }

        /// <summary>
        /// Convert a time string into a TimeSpan object.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <returns>The parsed time.</returns>
        public static TimeSpan StringToTimeSpan(string text)
        {
            DateTime date = DateTime.Today;
            // A failed parse leaves date at DateTime.MinValue, so invalid text gives midnight
            // (TimeSpan.Zero), not the current time.
            DateTime.TryParse(text, null, DateTimeStyles.AssumeLocal, out date);

            return date.TimeOfDay;
        }

        /// <summary>
        /// Convert a text string into a DateTime. If it fails to convert, the default date is today.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <returns>The parsed date time.</returns>
        public static DateTime StringToDate(string text)
        {
            return StringToDate(text, DateTime.Today);
        }

        /// <summary>
        /// Convert a text string into a DateTime.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <param name="defaultDate">Default date if the convert fails.</param>
        /// <returns>The parsed date time.</returns>
        public static DateTime StringToDate(string text, DateTime defaultDate)
        {
            DateTime date = defaultDate;
            // TryParse overwrites date with MinValue on failure, so the default must be assigned
            // again.
            if (!DateTime.TryParse(text, null, DateTimeStyles.AssumeLocal, out date))
            {
                date = defaultDate;
            }

            return date;
        }

        /// <summary>
        /// Format a string text that represents a date in the SYSTEM format into a DateTime.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <returns>The parsed date in the standard date time format.</returns>
        public static DateTime StringToSystemDate(string text)
        {
            DateTimeFormatInfo systemFormat = new CultureInfo("en-US", false).DateTimeFormat;
            DateTime date = DateTime.Today;
            // On failure this returns DateTime.MinValue, not today, because TryParse overwrites
            // the starting value.
            DateTime.TryParse(text, systemFormat, DateTimeStyles.AssumeLocal, out date);

            return date;
        }

        /// <summary>
        /// Convert a string into a double value formatted in the SYSTEM format.
        /// </summary>
        /// <param name="text"></param>
        public static double StringToSystemDouble(string text)
        {
            NumberFormatInfo systemFormat = new CultureInfo("en-US", false).NumberFormat;
            double value = 0;

            // NumberStyles.Any accepts currency symbols, thousands separators and exponents.
            // Unparsable text gives 0.
            double.TryParse(text, NumberStyles.Any, systemFormat, out value);

            return value;
        }

        /// <summary>
        /// Format a decimal as a short currency.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>A formatted price value "$12,813.00".</returns>
        public static string FormatDecimal(decimal value)
        {
            return value.ToString("C");
        }

        /// <summary>
        /// Format a decimal as a long currency.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>A formatted price value "$12,813.1234".</returns>
        public static string FormatDecimalLong(decimal value)
        {
            // The "$" is literal text, so it does not follow the culture's currency symbol. Two to
            // four decimals show, so 12.1 prints "$12.10".
            return value.ToString("$#,##0.00##");
        }

        /// <summary>
        /// Format a numberical range into an integer ordinal, 1-4, 8, 9, 12-2.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <param name="value">the parsed integer</param>
        /// <returns>Always true.</returns>
        public static bool StringToNumberRange(string text, out int value)
        {
            // Each number n sets bit n - 1, so "1-4, 8" sets bits 0 to 3 and 7. Numbers outside 1
            // to 32 are skipped by SetBit.
            value = 0;
            bool result = true;

            foreach (string range in text.Split(','))
            {
                // A range with more than one "-" leaves both ends at 0 and sets nothing.
                string[] values = range.Split('-');
                int startValue = 0;
                int endValue = 0;
                if (values.Length == 1)
                {
                    result &= Formatter.StringToInteger(values[0], out startValue);
                    result &= Formatter.StringToInteger(values[0], out endValue);
                }
                else if (values.Length == 2)
                {
                    result &= Formatter.StringToInteger(values[0], out startValue);
                    result &= Formatter.StringToInteger(values[1], out endValue);
                }

                for (int item = startValue - 1; item < endValue; item++)
                {
                    result &= MathUtility.SetBit(ref value, item);
                }
            }

            // Always returns true, so failures collected in result do not reach the caller.
            return true;
        }

        /// <summary>
        /// Format a 32 bit integer as a number range string.
        /// </summary>
        /// <param name="bitField">32-bit integer.</param>
        /// <returns>Formatted number range string.</returns>
        public static string FormatNumberRange(int bitField)
        {
            string formattedNumberRange = string.Empty;
            string oddSeparator = string.Empty;
            int rangeCount = 0;

            // This reverses StringToNumberRange: a set bit i prints as i + 1. A run of two or more
            // closes as "start-end" when the next bit is clear.
            for (int i = 0; i < 32; i++)
            {
                if (MathUtility.TestBit(bitField, i))
                {
                    if (rangeCount == 0)
                    {
                        formattedNumberRange = formattedNumberRange + oddSeparator + (i + 1).ToString();
                        oddSeparator = ",";
                    }

                    rangeCount++;
                }
                else
                {
                    if (rangeCount > 1)
                    {
                        // Index i is the first clear bit, so i is the one-based number of the last
                        // set bit. For example, bits 0 to 3 print "1-4".
                        formattedNumberRange = formattedNumberRange + "-" + i.ToString();
                    }

                    rangeCount = 0;
                }
            }

            if (rangeCount > 1)
            {
                formattedNumberRange = formattedNumberRange + "-" + 32.ToString();
            }

            return formattedNumberRange;
        }

        /// <summary>
        /// Format a letter range into an integer.
        /// </summary>
        /// <param name="text">Text to convert, A-C, E, G, Q-T.</param>
        /// <param name="value">the parsed integer</param>
        /// <returns>Always true.</returns>
        public static bool StringToLetterRange(string text, out int value)
        {
            value = 0;
            bool result = true;

            // Letters map by offset from 'A', so 'A' (0) sets bit 0, matching FormatLetterRange.
            foreach (string range in text.Split(','))
            {
                string[] values = range.Split('-');
                int startValue = 0;
                int endValue = 0;
                if (values.Length == 1)
                {
                    result &= Formatter.CharStringToInteger(values[0], out startValue);
                    result &= Formatter.CharStringToInteger(values[0], out endValue);
                }
                else if (values.Length == 2)
                {
                    result &= Formatter.CharStringToInteger(values[0], out startValue);
                    result &= Formatter.CharStringToInteger(values[1], out endValue);
                }

                for (int item = startValue; item <= endValue; item++)
                {
                    result &= MathUtility.SetBit(ref value, item);
                }
            }

            return true;
        }

        /// <summary>
        /// Format a 32 bit integer as a letter range string.
        /// </summary>
        /// <param name="bitField">32-bit integer.</param>
        /// <returns>Formatted letter range string.</returns>
        public static string FormatLetterRange(int bitField)
        {
            string formattedLetterRange = string.Empty;
            string oddSeparator = string.Empty;
            int letterCount = 0;

            // A run reaching bit 31 has no clear bit after it, so its end is never written.
            // FormatNumberRange closes such a run after its loop.
            for (int i = 0; i < 32; i++)
            {
                if (MathUtility.TestBit(bitField, i))
                {
                    if (letterCount == 0)
                    {
                        // Bit i prints as 'A' + i, with no one-based shift as in the number form.
                        formattedLetterRange = formattedLetterRange + oddSeparator + Char.ToString((char)('A' + i));
                        oddSeparator = ",";
                    }

                    letterCount++;
                }
                else
                {
                    if (letterCount > 1)
                    {
                        formattedLetterRange = formattedLetterRange + "-" + Char.ToString((char)('A' + (i - 1)));
                    }

                    letterCount = 0;
                }
            }

            return formattedLetterRange;
        }

        /// <summary>
        /// Format a letter string into an 64 bit integer.
        /// </summary>
        /// <param name="text">GUI string</param>
        /// <param name="value">the parsed integer</param>
        /// <returns>Always true.</returns>
        public static bool StringToToothRange(string text, out long value)
        {
            value = 0;
            bool result = true;

            foreach (string range in text.Split(','))
            {
                string[] values = range.Split('-');
                int startValue = 0;
                int endValue = 0;
                if (values.Length == 1)
                {
                    // A token is tried as a number first and then as a letter. Letter values are
                    // moved up by 33 so, after the minus-one step, they land in the high half of
                    // the 64-bit field.
                    if (Formatter.StringToInteger(values[0], out startValue))
                    {
                        result &= true;
                    }
                    else if (Formatter.CharStringToInteger(values[0], out startValue))
                    {
                        // letters are ordinially the high 32 bits.
                        startValue += 33;
                        result &= true;
                    }
                    else
                    {
                        result = false;
                    }

                    endValue = startValue;
                }
                else if (values.Length == 2)
                {
                    // Both ends must be numbers, or both letters. A mixed range such as "3-C" sets
                    // nothing.
                    if (Formatter.StringToInteger(values[0], out startValue) && Formatter.StringToInteger(values[1], out endValue))
                    {
                        result &= true;
                    }
                    else if (Formatter.CharStringToInteger(values[0], out startValue) && Formatter.CharStringToInteger(values[1], out endValue))
                    {
                        // letters are ordinially the high 32 bits.
                        startValue += 33;
                        endValue += 33;
                        result &= true;
                    }
                    else
                    {
                        result = false;
                    }
                }

                for (int item = startValue - 1; item < endValue; item++)
                {
                    result &= MathUtility.SetBit(ref value, item);
                }
            }

            return true;
        }

        /// <summary>
        /// Format a 64 bit integer as a tooth range string.
        /// </summary>
        /// <param name="toothRange">64-bit integer.</param>
        /// <returns>Formatted tooth range string, letters first, then numbers.</returns>
        public static string FormatToothRange(long toothRange)
        {
            // The low 32 bits hold the number range and the high 32 bits hold the letter range.
            // The pieces are formatted separately and joined with letters first.
            int lowerTeeth = (int)(toothRange & 0xFFFFFFFF);
            string numberString = Formatter.FormatNumberRange(lowerTeeth);

            int highTeeth = (int)((toothRange >> 32) & 0xFFFFFFFF);
            string letterString = Formatter.FormatLetterRange(highTeeth);

            if (letterString.Length > 0 && numberString.Length > 0)
            {
                return letterString + "," + numberString;
            }

            if (letterString.Length > 0)
            {
                return letterString;
            }

            return numberString;
        }

        /// <summary>
        /// Format a string into a decimal.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <param name="value">the parsed decimal</param>
        /// <returns>True if the string is valid, and could be parsed.</returns>
        public static bool StringToDecimal(string text, out decimal value)
        {
            // An empty string counts as a valid zero. A null string is passed on to TryParse,
            // which returns false.
            if (text == string.Empty)
            {
                value = 0;

                return true;
            }

            // NumberStyles.Currency accepts the current culture's currency symbol, grouping and
            // parentheses for negatives.
            return decimal.TryParse(text, NumberStyles.Currency, null, out value);
        }

        /// <summary>
        /// Format a double into a single line of text.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <returns>The formatted double to a string.</returns>
        public static string FormatDouble(double value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Format a double into a single line of text.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="precision">Number of digits after the decimal point.</param>
        /// <returns>The formatted double to a string.</returns>
        public static string FormatDouble(double value, int precision)
        {
            // "0." padded to precision + 2 gives, for example, "0.00" for precision 2. Precision 0
            // leaves "0.", which prints no decimals.
            return value.ToString("0.".PadRight(precision + 2, '0'));
        }

        /// <summary>
        /// Format a string into a double.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <param name="value">The parsed double.</param>
        /// <returns>True if the string is valid, and could be parsed.</returns>
        public static bool StringToDouble(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Number, null, out value);
        }

        /// <summary>
        /// Format a double to a percentage.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <returns>The formatted string "10.00%".</returns>
        public static string FormatPercent(double value)
        {
            // multiply by 100 to convert from decimal percent to integer percent.
            return value.ToString("P");
        }

        /// <summary>
        /// Format a double to a percentage.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <returns>The formatted string "10%".</returns>
        public static string FormatShortPercent(double value)
        {
            // multiply by 100 to convert from decimal percent to integer percent.
            return value.ToString("0%");
        }

        /// <summary>
        /// Format a string into a percentage double 1.0 = 100%.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <param name="value">The parsed double.</param>
        /// <returns>True if the string is valid, and could be parsed.</returns>
        public static bool StringToPercent(string text, out double value)
        {
            // The percent sign is removed and the value divided by 100, so "12.5%" becomes 0.125.
            // A failed parse still returns 0.
            string percent = text.Replace("%", "");
            bool result = double.TryParse(percent, System.Globalization.NumberStyles.Number, null, out value);
            value = value / 100;

            return result;
        }

        /// <summary>
        /// Convert a text string into an integer.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <param name="value">The parsed value.</param>
        /// <returns>True if the string is valid, and could be parsed.</returns>
        public static bool StringToInteger(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, null, out value);
        }

        /// <summary>
        /// Convert an char value into it's charactor string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>Characters A-Z, A = 0</returns>
        public static string FormatCharString(int value)
        {
            return Char.ToString((char)('A' + value));
        }

        /// <summary>
        /// Convert a text string into an integer.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <param name="value">The parsed value.</param>
        /// <returns>True if the string is not empty.</returns>
        public static bool CharStringToInteger(string text, out int value)
        {
            value = 0;

            text = text.Trim();
            if (text.Length > 0)
            {
                // Only the first non-blank character is read, and it is case sensitive: "a" gives
                // 32 and "Cat" gives 2.
                value = text.ToCharArray()[0] - 'A';
                return true;
            }

            return false;
        }

        /// <summary>
        /// Convert a duration in minutes into a double value in hours.
        /// </summary>
        /// <param name="duration">amount of minutes to convert.</param>
        /// <returns>Hours equal to minutes specified.</returns>
        public static double DurationToHours(int duration)
        {
            return duration / 60d;
        }

        /// <summary>
        /// Convert a double value into a duration in minutes;
        /// </summary>
        /// <param name="hours">hours to convert.</param>
        /// <returns>Minutes equal to hours specified.</returns>
        public static int HoursToDuration(double hours)
        {
            // Truncates toward zero, so 1.999 hours gives 119 minutes, not 120.
            return (int)(hours * 60);
        }

        /// <summary>
        /// Convert duration into a timespan object.
        /// </summary>
        /// <param name="duration">minutes to convert from.</param>
        /// <returns>TimeSpan object of minutes specified</returns>
        public static TimeSpan DurationToTimeSpan(int duration)
        {
            return new TimeSpan(0, duration, 0);
        }

        /// <summary>
        /// Convert a TimeSpan into a duration.
        /// </summary>
        /// <param name="timeSpan">minutes to convert from.</param>
        /// <returns>minutes as specified in the TimeSpan object.</returns>
        public static int TimeSpanToDuration(TimeSpan timeSpan)
        {
            // Seconds and smaller parts are truncated away.
            return (int)(timeSpan.TotalMinutes);
        }

        /// <summary>
        /// Convert an integer to a DayOfWeek object.
        /// </summary>
        /// <param name="workWeekStartDay">integer day of week: Sun=1, Mon=2</param>
        /// <returns>DayOfWeek value.</returns>
        public static DayOfWeek IntegerToDayOfWeek(int workWeekStartDay)
        {
            // Out-of-range inputs fall back to Sunday, so the mapping does not round-trip for
            // them.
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

        /// <summary>
        /// Convert a DayOfWeek object to an integer.
        /// </summary>
        /// <param name="workWeekStartDay">DayOfWeek value.</param>
        /// <returns>integer day of week: Sun=1, Mon=2</returns>
        public static int DayOfWeekToInteger(DayOfWeek workWeekStartDay)
        {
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

        /// <summary>
        /// Format an integer as a string.
        /// </summary>
        /// <param name="value">integer value.</param>
        /// <returns>The formatted integer to a string.</returns>
        public static string FormatInteger(int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Format a list of integers as a string.
        /// </summary>
        /// <param name="values">integer values.</param>
        /// <returns>The integers separated by ", ".</returns>
        public static string FormatIntegerList(List<int> values)
        {
            string formattedList = string.Empty;

            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                {
                    formattedList += ", ";
                }

                formattedList += values[i].ToString();
            }

            return formattedList;
        }

        /// <summary>
        /// Format a string and enforce fixed length.
        /// </summary>
        /// <param name="text">Value to conform.</param>
        /// <param name="length">Length</param>
        /// <returns>String same length then length specified.</returns>
        public static string EnsureLengthLeft(string text, int length)
        {
            // Short text is padded with spaces on the left and long text keeps only its first
            // length characters. For example, "abcdef" with length 3 gives "abc".
            return text.PadLeft(length).Substring(0, length);
        }

        /// <summary>
        /// Format a string and enforce fixed length.
        /// </summary>
        /// <param name="text">Value to conform.</param>
        /// <param name="length">Length</param>
        /// <returns>String same length then length specified.</returns>
        public static string EnsureLengthRight(string text, int length)
        {
            return text.PadRight(length).Substring(0, length);
        }

        /// <summary>
        /// Format a Color into a Hex value complient with the HTML specification.
        /// </summary>
        /// <param name="color">The color to convert.</param>
        /// <returns>Color value in Hex ie #FF00FF</returns>
        public static string FormatHTMLColor(Color color)
        {
            // Alpha is ignored, so a transparent color prints as its opaque RGB value.
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
    }
}
