namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An instance to represent data concerning an entry into a log file.
    /// </summary>
    /// <remarks>
    /// This class should be unique per thread, it is not thread safe.
    /// </remarks>
    public class LogItem
    {
        /// <summary>
        /// Initializes static members of the <see cref="LogItem"/> class.
        /// </summary>
        static LogItem()
        {
            // Shared by every item and concurrent, so process-wide values can be set from any
            // thread.
            LogItem.GlobalProperties = new ConcurrentDictionary<string, object>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogItem"/> class.
        /// </summary>
        public LogItem()
        {
            this.Properties = new ConcurrentDictionary<string, object>();
            // Reset stamps the start time, so every new item already carries one.
            this.Reset();
        }

        /// <summary>
        /// Gets the global properties.
        /// </summary>
        /// <value>
        /// The global properties.
        /// </value>
        public static IDictionary<string, object> GlobalProperties { get; private set; }

        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        public IDictionary<string, object> Properties { get; private set; }

        /// <summary>
        /// Gets a dictionary of the full set of properties for this log item including shared global
        /// propertires. Note global properties are overruled by duplicate keys defined in the log item.
        /// </summary>
        public IDictionary<string, object> CompleteProperties
        {
            get
            {
                // Built fresh on each access: item values win over global ones for the same key,
                // and the result is a copy, so edits to it are lost.
                return this.Properties.Concat(LogItem.GlobalProperties.Where(x => !this.Properties.ContainsKey(x.Key))).ToDictionary(x => x.Key, x => x.Value);
            }
        }

        /// <summary>
        /// Checks if the log item contains the fields.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <returns>True if all log properties are present, otherwise false.</returns>
        /// <exception cref="ArgumentNullException">If the parameter fields is null.</exception>
        public bool ContainsFields(IEnumerable<string> fields)
        {
            Guard.IsNull(fields, "fields");

            // Rebuilds CompleteProperties for each field checked; an empty field list returns
            // true.
            return fields.All(x => this.CompleteProperties.ContainsKey(x));
        }

        /// <summary>
        /// Gets a property from the Properties container.
        /// </summary>
        /// <typeparam name="T">The object type.</typeparam>
        /// <param name="key">The key used to query a property from the Properties container.</param>
        /// <returns>The property if matching key exists; otherwise null.</returns>
        public T GetProperty<T>(string key)
        {
            // Linear scan with a direct cast, so a value of another type throws
            // InvalidCastException; a missing key gives default(T).
            return this.Properties.Where(x => x.Key.Equals(key)).Select(x => (T)x.Value).FirstOrDefault();
        }

        /// <summary>
        /// Sets a property in the Properties container.
        /// </summary>
        /// <param name="key">The key used to reference the value.</param>
        /// <param name="value">The value to set the key property.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing property.</param>
        public void SetProperty(string key, object value, bool overwrite)
        {
            // Without overwrite, a stored NotApplicable placeholder still counts as unset and is
            // replaced.
            if (overwrite || !this.Properties.ContainsKey(key) || BaseFacet.NotApplicable.Equals(this.Properties[key]))
            {
                // Null is stored as NotApplicable, so a later write without overwrite can still
                // fill the slot.
                this.Properties[key] = value ?? BaseFacet.NotApplicable;
            }
        }

        /// <summary>
        /// Resets the log item to the default state. Typically the this method
        /// should not be called but is made public for cases its deemed necessary.
        /// </summary>
        public void Reset()
        {
            // Clears every property, inherited ones included, then sets a new start time.
            this.Properties.Clear();
            this.SetStartTime(DateTime.UtcNow, true);
        }
    }
}
