/*
 * Static argument checks that throw on the failing condition and return silently otherwise: null
 * values, blank strings, negative numbers and two boolean checks.
 */
namespace Autodesk.Dorvanex
{
    using System;

    /// <summary>
    /// Argument checks; each method throws when its condition holds.
    /// </summary>
    public static class Guard
    {
        public static void IsNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void IsNullOrWhiteSpace(string value, string name)
        {
            // Null and whitespace-only strings such as "  " both throw ArgumentException, not
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException($"{name} must not be null or blank.", name);
            }
        }

        /// <summary>
        /// Throws when the condition is true, so the condition states the failure: IsTrue(count
        /// &gt; 10, msg) throws for 11 and passes for 10.
        /// </summary>
        public static void IsTrue(bool condition, string message)
        {
            if (condition)
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// The opposite case: throws when the condition is false.
        /// </summary>
        public static void IsFalse(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }

        public static void NegativeValue(long value, string name)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(name, value, $"{name} must not be negative.");
            }
        }
    }
}
