using System;
using System.Globalization;

namespace Bralerio.Shared
{
    /// <summary>
    /// Helpers for values read from the database.
    /// </summary>
    public static class DBLibrary
    {
        /// <summary>
        /// The value, or the type's default (0 for a number) when it is null or DBNull.
        /// </summary>
        public static object IsNull(object value, Type type)
        {
            return IsNull(value, type, type.IsValueType ? Activator.CreateInstance(type) : null);
        }

        /// <summary>
        /// The value, or the replacement when it is null or DBNull.
        /// </summary>
        public static object IsNull(object value, Type type, object replacement)
        {
            return (value == null || value == DBNull.Value) ? replacement : value;
        }
    }

    /// <summary>
    /// Helpers for text.
    /// </summary>
    public static class StringLibrary
    {
        /// <summary>
        /// Each word with a capital first letter and the rest small: "ravi KUMAR" gives "Ravi Kumar".
        /// </summary>
        public static string ConvertToTitleCase(string value)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.ToLowerInvariant());
        }

        /// <summary>
        /// The value as one quoted literal, each quote in it preceded by the escape: ("O'Neil",
        /// "'", "'") gives 'O''Neil'.
        /// </summary>
        public static string ConvertToEscapeQuote(string value, string quote, string escape)
        {
            return quote + value.Replace(quote, escape + quote) + quote;
        }
    }

    /// <summary>
    /// Helpers for dates.
    /// </summary>
    public static class DateLibrary
    {
        /// <summary>
        /// The date as yyyyMMdd, which a server reads the same whatever its language.
        /// </summary>
        public static string ConvertDateToInternational(DateTime date)
        {
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
