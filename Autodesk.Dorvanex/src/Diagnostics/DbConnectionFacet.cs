namespace Autodesk.Dorvanex.Diagnostics
{
    using System.Collections.Generic;

    /// <summary>
    /// Facet fields concerning Database.
    /// </summary>
    public static class DbConnectionFacet
    {
        /// <summary>
        /// Filled once by the static constructor and exposed read-only through RequiredFields.
        /// </summary>
        private static readonly string[] _requiredFields;

        /// <summary>
        /// Gets the name of the facet section.
        /// </summary>
        public const string FacetName = "db";

        /// <summary>
        /// The database type of the database.
        /// </summary>
        public const string DatabaseType = "db_type";

        /// <summary>
        /// The database version of the database.
        /// </summary>
        public const string DatabaseVersion = "db_version";

        /// <summary>
        /// Query.
        /// </summary>
        public const string Query = "db_query";

        /// <summary>
        /// Endpoint.
        /// </summary>
        public const string Endpoint = "db";

        /// <summary>
        /// The database name.
        /// </summary>
        public const string DatabaseName = "db_database_name";

        /// <summary>
        /// The number of records affected by database operation.
        /// </summary>
        public const string RecordsAffected = "db_affected_records";

        /// <summary>
        /// Runs before first use, so RequiredFields is never null.
        /// </summary>
        static DbConnectionFacet()
        {
            // DatabaseType and RecordsAffected are settable but deliberately absent from this
            // list, so an item can satisfy it without them.
            _requiredFields = new[]
            {
                DbConnectionFacet.Query,
                DbConnectionFacet.Endpoint,
                DbConnectionFacet.DatabaseName,
                DbConnectionFacet.DatabaseVersion,
            };
        }

        /// <summary>
        /// Gets the required fields of the <see cref="DbConnectionFacet"/>.
        /// </summary>
        public static IEnumerable<string> RequiredFields
        {
            get { return _requiredFields; }
        }
    }
}
