/*
 * Converts raw database values, treating null and DBNull alike, and lists an enum's members with
 * their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Encore.Utilities
{
    public static class Utility
    {
        private static bool IsNull(object value)
        {
            return value == null || value == DBNull.Value;
        }

        /// <summary>
        /// A missing value becomes 0, so it cannot be told apart from a stored 0;
        /// GetSafeNullableInt keeps that difference. Convert.ToInt32 turns a long 5 into 5 and
        /// throws OverflowException for values outside the int range.
        /// </summary>
        public static int GetSafeInt(object value)
        {
            return IsNull(value) ? 0 : Convert.ToInt32(value);
        }

        public static int? GetSafeNullableInt(object value)
        {
            return IsNull(value) ? (int?)null : Convert.ToInt32(value);
        }

        public static bool GetSafeBoolean(object value)
        {
            return !IsNull(value) && Convert.ToBoolean(value);
        }

        public static string GetSafeString(object value)
        {
            return IsNull(value) ? null : Convert.ToString(value);
        }

        /// <summary>
        /// Each member of the enum with its display name.
        /// </summary>
        public static Dictionary<T, string> ConvertEnumToStringDictionary<T>() where T : struct, Enum
        {
            return Enum.GetValues<T>().ToDictionary(value => value, value => value.ToString());
        }
    }
}
