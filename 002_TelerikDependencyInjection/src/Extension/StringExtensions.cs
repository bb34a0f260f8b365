/*
 * String helpers used by the container: culture-aware formatting, a blank check that treats
 * whitespace-only text as empty, and ordinal equality tests with or without case.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection.Extension
{
    internal static class StringExtensions
    {
        [DebuggerStepThrough]
        public static string FormatWith(this string instance, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, instance, args);
        }

        [DebuggerStepThrough]
        public static bool IsEmpty(this string instance)
        {
            // Null, empty and whitespace-only strings all count as empty; for example "  " trims
            // to "" and returns true.
            return string.IsNullOrEmpty(instance) || string.IsNullOrEmpty(instance.Trim());
        }

        [DebuggerStepThrough]
        public static bool IsCaseInsensitiveEqual(this string instance, string other)
        {
            // The comparison is ordinal and ignores culture, and two null strings compare as
            // equal.
            return string.Compare(instance, other, StringComparison.OrdinalIgnoreCase) == 0;
        }

        [DebuggerStepThrough]
        public static bool IsCaseSensitiveEqual(this string instance, string other)
        {
            return string.Compare(instance, other, StringComparison.Ordinal) == 0;
        }
    }
}
