namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Extensions for <see cref="LogItem"/> instances for the base facet.
    /// </summary>
    public static class LogItemBaseExtensions
    {
        /// <summary>
        /// Adds the context call.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        public static void AddContextCall(this LogItem item, string value)
        {
            // Rejects null or whitespace before appending to the existing call chain.
            Guard.IsNullOrWhiteSpace(value, "context call");

            string currentValue = item.GetProperty<string>(BaseFacet.ContextCall);
            if (!string.IsNullOrWhiteSpace(currentValue))
            {
                // Appends with a single space, so "root" then "child" becomes "root child".
                currentValue = $"{currentValue} {value}";
            }
            else
            {
                currentValue = value;
            }

            // Writes directly, bypassing SetProperty and its NotApplicable handling.
            item.Properties[BaseFacet.ContextCall] = currentValue;
        }

        /// <summary>
        /// Adds the included facet.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="facetName">Name of the facet.</param>
        public static void AddIncludedFacet(this LogItem item, string facetName)
        {
            // Names are kept as one comma-joined string, so a name containing a comma would split
            // on the next read.
            Guard.IsNullOrWhiteSpace(facetName, "facet name");

            List<string> includedFacetNames = new List<string>();
            string joinedList = item.GetProperty<string>(BaseFacet.FacetsIncluded);
            if (joinedList != null)
            {
                // An existing value of "db,error" becomes the list ["db", "error"].
                includedFacetNames.AddRange(joinedList.Split(','));
            }

            // A duplicate name is not added again, so repeated calls leave the list unchanged.
            if (!includedFacetNames.Contains(facetName))
            {
                includedFacetNames.Add(facetName);
            }

            item.SetIncludedFacets(includedFacetNames);
        }

        /// <summary>
        /// Sets the name of the api category.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetApiCategory(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ApiCategory, value, overwrite);
        }

        /// <summary>
        /// Sets the api level.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The api level.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing value.</param>
        public static void SetApiLevel(this LogItem item, ApiLevel value, bool overwrite = true)
        {
            // Stores the enum name in lower case, for example "internal".
            item.SetProperty(BaseFacet.ApiLevel, value.ToString().ToLowerInvariant(), overwrite);
        }

        /// <summary>
        /// Sets the name of the api method.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetApiMethod(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ApiMethod, value, overwrite);
        }

        /// <summary>
        /// Sets the API scope.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The api scope.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetApiScope(this LogItem item, ApiScope value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ApiScope, value.ToString().ToLowerInvariant(), overwrite);
        }

        /// <summary>
        /// Sets the name of the consumer source.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetConsumerSource(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ConsumerSource, value, overwrite);
        }

        /// <summary>
        /// Sets the name of the context call.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetContextCall(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ContextCall, value, overwrite);
        }

        /// <summary>
        /// Sets the name of the context identity.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetContextIdentity(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ContextIdentity, value, overwrite);
        }

        /// <summary>
        /// Sets the name of the context job.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetContextJob(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ContextJob, value, overwrite);
        }

        /// <summary>
        /// Sets the name of the context session.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetContextSession(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ContextSession, value, overwrite);
        }

        /// <summary>
        /// Sets the name of the context tenant.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetContextTenant(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ContextTenant, value, overwrite);
        }

        /// <summary>
        /// Sets the name of the context user.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetContextUser(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.ContextUser, value, overwrite);
        }

        /// <summary>
        /// Sets the duration.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The duration. Must be a positive number.</param>
        /// <param name="overwrite">True to overwrite, otherwise false.</param>
        /// <exception cref="ArgumentOutOfRangeException">If the parameter value is below zero.</exception>
        public static void SetDuration(this LogItem item, long value, bool overwrite = true)
        {
            // Rejects negative values; zero is allowed.
            Guard.NegativeValue(value, "duration");

            item.SetProperty(BaseFacet.Duration, value, overwrite);
        }
        
        /// <summary>
        /// Sets the included facets.
        /// </summary>
        /// <param name="item">The log item.</param>
        /// <param name="value">The included facets.</param>
        /// <param name="overwrite">True to overwrite, otherwise false.</param>
        /// <exception cref="ArgumentNullException">If the parameter value is null.</exception>
        public static void SetIncludedFacets(this LogItem item, IEnumerable<string> value, bool overwrite = true)
        {
            Guard.IsNull(value, "included facets");

            // ["db","error"] is stored as "db,error", the form AddIncludedFacet splits back into a
            // list.
            var facetList = string.Join(",", value);
            item.SetProperty(BaseFacet.FacetsIncluded, facetList, overwrite);
        }

        /// <summary>
        /// Sets the name of the origin server.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetOriginServer(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.OriginServer, value, overwrite);
        }

        /// <summary>
        /// Sets the name of the source service.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public static void SetSourceService(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.SourceService, value, overwrite);
        }

        /// <summary>
        /// Sets the start time.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The start time.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing value.</param>
        public static void SetStartTime(this LogItem item, DateTime value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.StartTime, value, overwrite);
        }

        /// <summary>
        /// Sets the log status.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The status.</param>
        /// <param name="overwrite">True to overwrite, otherwise false.</param>
        public static void SetStatus(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.Status, value, overwrite);
        }

        /// <summary>
        /// Sets the version of this digital product.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The version.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing value.</param>
        public static void SetVersion(this LogItem item, Version value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.Version, value?.ToString(), overwrite);
        }

        /// <summary>
        /// Sets the correlation id for the log item.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The correlation id.</param>
        /// <param name="overwrite">Whether or not to overwrite an existing value.</param>
        public static void SetCorrelationId(this LogItem item, string value, bool overwrite = true)
        {
            item.SetProperty(BaseFacet.CorrelationId, value, overwrite);
        }

        /// <summary>
        /// Sets the region in which this item is recorded to.
        /// </summary>
        /// <param name="item">The item on which to set the property.</param>
        /// <param name="value">The value to record.</param>
        public static void SetRegion(this LogItem item, string value)
        {
            // Overwrites any existing region.
            item.SetRegion(value, true);
        }

        /// <summary>
        /// Sets the region in which this item is recorded to.
        /// </summary>
        /// <param name="item">The item on which to set the property.</param>
        /// <param name="value">The value to record.</param>
        /// <param name="overwrite">True to overwrite, otherwise false.</param>
        public static void SetRegion(this LogItem item, string value, bool overwrite)
        {
            item.SetProperty(BaseFacet.Region, value, overwrite);
        }

        /// <summary>
        /// Records the type of server that produced this log item.
        /// </summary>
        /// <param name="item">The item on which to set the property.</param>
        /// <param name="value">The value to record.</param>
        public static void SetServerType(this LogItem item, string value)
        {
            // Overwrites any existing server type.
            item.SetServerType(value, true);
        }

        /// <summary>
        /// Records the type of server that produced this log item.
        /// </summary>
        /// <param name="item">The item on which to set the property.</param>
        /// <param name="value">The value to record.</param>
        /// <param name="overwrite">True to overwrite, otherwise false.</param>
        public static void SetServerType(this LogItem item, string value, bool overwrite)
        {
            item.SetProperty(BaseFacet.ServerType, value, overwrite);
        }
    }
}
