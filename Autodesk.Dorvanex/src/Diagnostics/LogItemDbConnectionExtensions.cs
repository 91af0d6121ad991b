namespace Autodesk.Dorvanex.Diagnostics
{
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Extensions for <see cref="LogItem"/> instances for the db connection facet.
    /// </summary>
    public static class LogItemDbConnectionExtensions
    {
        /// <summary>
        /// Records the relevant properties of the <paramref name="dbConnection"/>, if it is
        /// not null.
        /// </summary>
        /// <param name="item">The item on which to set the property.</param>
        /// <param name="dbConnection">The database connection.</param>
        public static void DbConnection(this LogItem item, DbConnection dbConnection)
        {
            // A null connection is ignored and records no db facet.
            if (dbConnection == null)
            {
                return;
            }

            item.AddIncludedFacet(DbConnectionFacet.FacetName);

            // DataSource goes through the hiding rule, so only the part before the host suffix is
            // stored.
            item.SetDbEndpoint(dbConnection.DataSource);
            item.SetDatabaseName(dbConnection.Database);
            // ServerVersion is read only from an open connection; other states throw on reading it.
            SetDatabaseVersion(item, dbConnection.State == ConnectionState.Open ? dbConnection.ServerVersion : null);
            SetDatabaseType(item, dbConnection);
        }

        /// <summary>
        /// Sets the name of the database type.
        /// </summary>
        /// <param name="item">The log item.</param>
        /// <param name="dbConnection">The database connection.</param>
        public static void SetDatabaseType(LogItem item, DbConnection dbConnection)
        {
            if (dbConnection == null)
            {
                return;
            }

#pragma warning disable SA1118 // Parameter must not span multiple lines
            // The provider's full type name serves as the database type.
            item.Properties[DbConnectionFacet.DatabaseType] = dbConnection.GetType().FullName;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Sets the name of the database version.
        /// </summary>
        /// <param name="item">The log item.</param>
        /// <param name="value">The value.</param>
        public static void SetDatabaseVersion(LogItem item, string value)
        {
#pragma warning disable SA1118 // Parameter must not span multiple lines
            item.Properties[DbConnectionFacet.DatabaseVersion] = value;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Sets the name of the database name.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        public static void SetDatabaseName(this LogItem item, string value)
        {
#pragma warning disable SA1118 // Parameter must not span multiple lines
            item.Properties[DbConnectionFacet.DatabaseName] = value;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Sets the endpoint of the connection.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        public static void SetDbEndpoint(this LogItem item, string value)
        {
            // Uses the default suffix defined at the bottom of this class.
            item.SetDbEndpoint(value, RdsPhraseToHide);
        }

        /// <summary>
        /// Sets the endpoint of the connection.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        /// <param name="phraseToHide">The phrase to hide from the DB connection string.</param>
        public static void SetDbEndpoint(this LogItem item, string value, string phraseToHide)
        {
            // Case-insensitive search; a null value leaves the index without a value and falls
            // through to storing null.
            int? indexOfEndpoint = value?.IndexOf(phraseToHide, System.StringComparison.OrdinalIgnoreCase);
            // An index of 0 keeps the full value, so the result is never an empty endpoint.
            if (indexOfEndpoint.HasValue && indexOfEndpoint.Value > 0)
            {
#pragma warning disable SA1118 // Parameter must not span multiple lines
                // For "mydb.abc.us-east-1.rds.amazonaws.com" the stored endpoint is
                // "mydb.abc.us-east-1".
                item.Properties[DbConnectionFacet.Endpoint] = value.Substring(0, indexOfEndpoint.Value);
#pragma warning restore SA1118 // Parameter must not span multiple lines
            }
            else
            {
#pragma warning disable SA1118 // Parameter must not span multiple lines
                item.Properties[DbConnectionFacet.Endpoint] = value;
#pragma warning restore SA1118 // Parameter must not span multiple lines
            }
        }

        /// <summary>
        /// Sets the query.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        public static void SetDbQuery(this LogItem item, string value)
        {
#pragma warning disable SA1118 // Parameter must not span multiple lines
            item.Properties[DbConnectionFacet.Query] = value;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Sets the records affected.
        /// </summary>
        /// <param name="item">The instance this method extends.</param>
        /// <param name="value">The value.</param>
        public static void SetDbRecordsAffected(this LogItem item, int value)
        {
#pragma warning disable SA1118 // Parameter must not span multiple lines
            item.Properties[DbConnectionFacet.RecordsAffected] = value;
#pragma warning restore SA1118 // Parameter must not span multiple lines
        }

        /// <summary>
        /// Host suffix trimmed from endpoints by the single-argument SetDbEndpoint.
        /// </summary>
        private static readonly string RdsPhraseToHide = ".rds.amazonaws.com";
    }
}
