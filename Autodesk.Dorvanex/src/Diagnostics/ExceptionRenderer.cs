/*
 * Renders an exception and everything reachable from it as indented text. DescribeException writes
 * a header and an async-friendly stack trace, hands the exception to DescribeProperties for its
 * remaining public properties, then recurses into inner exceptions. DescribeProperties recurses
 * through AttemptDescribeProperty into properties that are neither value types nor strings. Both
 * recursions carry a shared level that sets the tab indentation and is capped by MaxNestingDepth,
 * and properties whose names match RedactedPropertyNames are masked.
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    using AsyncFriendlyStackTrace;

    /// <summary>
    /// Provides static methods for processing and outputting a friendly string for an Exception.
    /// </summary>
    public static class ExceptionRenderer
    {
        /// <summary>
        /// Shared cap for exception and property nesting; levels 0 to 11 are rendered and level 12
        /// only emits a marker line, which bounds recursion through self-referencing property
        /// graphs.
        /// </summary>
        private const int MaxNestingDepth = 12;

        /// <summary>
        /// Gets a list of names that are not allowed to be logged.
        /// </summary>
        public static IList<string> RedactedPropertyNames { get; private set; } = new List<string>
        {
            "credentials",
            "secret",
            "authorization",
            "context_identity"
        };

        /// <summary>
        /// Processes an <see cref="Exception"/> instance into a friendly <see cref="string"/>.
        /// </summary>
        /// <param name="e">The <paramref name="e"/> instance to be rendered.</param>
        /// <returns>A rendered <see cref="Exception"/> <see cref="string"/>.</returns>
        public static string DescribeException(Exception e)
        {
            StringBuilder builder = new StringBuilder();
            // The top level gets no prefix; nested exceptions pass "Inner ".
            DescribeException(builder, string.Empty, 0, e);

            // Trim drops the newlines appended after the last section.
            return builder.ToString().Trim();
        }

        private static void DescribeException(StringBuilder builder, string start, int level, Exception e)
        {
            // At the cap a marker replaces the exception, and its properties and inner exceptions
            // are not visited.
            if (level >= MaxNestingDepth)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "Exceeded maximum exception nesting level of {0}", level);
                builder.Append(Environment.NewLine);
                return;
            }

            // One tab per level, so level 2 yields two tabs before each header and trace line.
            StringBuilder levelBuilder = new StringBuilder();
            for (int i = 0; i < level; i++)
            {
                levelBuilder.Append("\t");
            }

            StackTrace trace = new StackTrace(e, true);

            // For example, at level 1: a tab, then "Inner IOException: Disk full from System.IO",
            // then the trace on its own line with the same tab.
            builder.AppendFormat(CultureInfo.InvariantCulture, 
                "{0}{1}{2}: {3} from {4}" + Environment.NewLine +
                "{5}{6}",
                levelBuilder,
                start,
                e.GetType().Name,
                e.Message,
                string.IsNullOrEmpty(e.Source) ? "<no source>" : e.Source,
                levelBuilder,
                trace.ToAsyncString());
            builder.Append(Environment.NewLine);

            // Properties use the exception's own level, so their lines share its indentation.
            DescribeProperties(builder, level, e);

            // An AggregateException with a single inner exception falls to the else branch, where
            // InnerException yields that one inner, so it is described without the "Inner
            // exceptions:" heading.
            if (e is AggregateException && ((AggregateException)e).InnerExceptions.Count > 1)
            {
                builder.Append(levelBuilder + "Inner exceptions:" + Environment.NewLine);
                
                foreach (Exception innerException in ((AggregateException)e).InnerExceptions)
                {
                    DescribeException(
                        builder,
                        "Inner ",
                        level + 1,
                        innerException);
                    builder.Append(Environment.NewLine);
                }
            }
            else if (e.InnerException != null)
            {
                DescribeException(builder, "Inner ", level + 1, e.InnerException);
            }
        }

        /// <summary>
        /// Value types and strings are printed inline and other reference types are expanded
        /// recursively. Getter failures become "Skipped" lines instead of aborting the whole
        /// rendering.
        /// </summary>
        private static void DescribeProperties(StringBuilder builder, int level, object obj)
        {
            if (level >= MaxNestingDepth)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "Exceeded maximum property nesting level of {0}", level);
                builder.Append(Environment.NewLine);
                return;
            }

            // The runtime type is used, so properties added by derived exception types are
            // included.
            Type actualType = obj.GetType();
            StringBuilder levelBuilder = new StringBuilder();
            for (int i = 0; i < level; i++)
            {
                levelBuilder.Append("\t");
            }

            PropertyInfo[] properties = actualType.GetProperties(
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);

            for (int i = 0; i < properties.Length; ++i)
            {
                PropertyInfo info = properties[i];
                if (obj is Exception &&
                    (info.Name == "Source" ||
                     info.Name == "Message" ||
                     info.Name == "StackTrace" ||
                     info.Name == "InnerException"))
                {
                    // Avoid useless duplication of the details that are handled
                    // in the main body of the exception description.
                    continue;
                }

                // Avoid unnecessary iteration.
                if (info.PropertyType.GetInterfaces().Contains(typeof(ICollection)) ||
                    info.PropertyType.IsSubclassOf(typeof(MemberInfo)))
                {
                    // Collection-typed properties, such as an IDictionary, and reflection members
                    // such as a MethodBase are omitted entirely, with no line at all.
                    continue;
                }

                // Matching is case-insensitive and by substring, so a property named
                // "ClientSecret" matches "secret" and is written as "ClientSecret: ***". Its
                // getter is never called.
                if (RedactedPropertyNames.Any(x => info.Name.ToLower(CultureInfo.InvariantCulture).Contains(x.ToLower(CultureInfo.InvariantCulture))))
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}: {2}" + Environment.NewLine, levelBuilder, info.Name, "***");
                }
                else if (info.PropertyType.IsValueType)
                {
                    object propertyValue;
                    try
                    {
                        // A throwing getter is caught here so one bad property does not lose the
                        // rest.
                        propertyValue = info.GetValue(obj);
                    }
                    catch (Exception)
                    {
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}: Skipped due to failure to get property data" + Environment.NewLine, levelBuilder, info.Name);
                        continue;
                    }

                    // Avoid truly useless noise.
                    if (info.Name == "HResult" && 
                        propertyValue is int && 
                        (int)propertyValue == -2146233088)
                    {
                        // An HResult with exactly this value is left out; any other HResult is
                        // printed.
                        continue;
                    }

                    builder.AppendFormat("{0}{1}: {2}" + Environment.NewLine, levelBuilder, info.Name, propertyValue);
                }
                else if (info.PropertyType == typeof(string))
                {
                    string propertyString;
                    try
                    {
                        propertyString = (string)info.GetValue(obj);
                    }
                    catch (Exception)
                    {
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}: Skipped due to failure to get property data" + Environment.NewLine, levelBuilder, info.Name);
                        continue;
                    }

                    // Null or empty strings produce no line.
                    if (!string.IsNullOrEmpty(propertyString))
                    {
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}: {2}" + Environment.NewLine, levelBuilder, info.Name, propertyString);
                    }
                }
                else
                {
                    // A false result means the getter was missing or it or the nested rendering
                    // threw.
                    if (!AttemptDescribeProperty(builder, level, obj, info))
                    {
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}: Skipped due to failure to get property data" + Environment.NewLine, levelBuilder, info.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the value was rendered or was null; a null value writes nothing. It
        /// returns false when no getter exists, including non-public ones, or when anything throws.
        /// </summary>
        private static bool AttemptDescribeProperty(StringBuilder builder, int level, object obj, PropertyInfo info)
        {
            // Nested output goes to a separate builder and is appended only after it completes, so
            // an exception midway leaves no partial block in the main output.
            StringBuilder deeperBuilder = new StringBuilder();
            bool isFailure = true;

            try
            {
                MethodInfo getMethod = info.GetGetMethod(true);
                if (getMethod != null)
                {
                    object value = getMethod.Invoke(obj, null);
                    if (value != null)
                    {
                        DescribeProperties(deeperBuilder, level + 1, value);
                        // The header line is indented with level tabs, and the nested lines carry
                        // level + 1 tabs from the recursive call.
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}: " + Environment.NewLine + "{2}", new string('\t', level), info.Name, deeperBuilder);
                    }

                    isFailure = false;
                }
            }
            catch (Exception)
            {
                isFailure = true;
            }

            return !isFailure;
        }
    }
}
