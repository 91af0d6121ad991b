namespace Autodesk.Dorvanex.Diagnostics
{
    using System.Collections.Generic;

    /// <summary>
    /// Base facet logs fields.
    /// </summary>
    public static class BaseFacet
    {
        /// <summary>
        /// Filled once in the static constructor and exposed read-only.
        /// </summary>
        private static readonly string[] _requiredFields;

        /// <summary>
        /// API category. Ex: auth.
        /// </summary>
        public const string ApiCategory = "api_category";

        /// <summary>
        /// API level. Ex: internal | public.
        /// </summary>
        public const string ApiLevel = "api_level";

        /// <summary>
        /// API method. Ex: !authenticate, Client_Setup.
        /// </summary>
        public const string ApiMethod = "api_method";

        /// <summary>
        /// API scope. Ex: external | internal.
        /// </summary>
        public const string ApiScope = "api_scope";

        /// <summary>
        /// Consumer source. Ex: desktop, mobile, web.
        /// </summary>
        public const string ConsumerSource = "consumer_src";

        /// <summary>
        /// Context call. Ex: root.
        /// </summary>
        public const string ContextCall = "context_call";

        /// <summary>
        /// Context identity.
        /// </summary>
        public const string ContextIdentity = "context_identity";

        /// <summary>
        /// Context job.
        /// </summary>
        public const string ContextJob = "context_job";

        /// <summary>
        /// Context session.
        /// </summary>
        public const string ContextSession = "context_session";

        /// <summary>
        /// Context tenant.
        /// </summary>
        public const string ContextTenant = "context_tenant";

        /// <summary>
        /// Context user.
        /// </summary>
        public const string ContextUser = "context_user";

        /// <summary>
        /// Duration in milliseconds.
        /// </summary>
        public const string Duration = "duration";

        /// <summary>
        /// List of included facets.
        /// </summary>
        public const string FacetsIncluded = "facets_included";

        /// <summary>
        /// Not applicable string.
        /// </summary>
        public const string NotApplicable = "N.A";

        /// <summary>
        /// Origin server machine name.
        /// </summary>
        public const string OriginServer = "origin_server";

        /// <summary>
        /// Source service.
        /// </summary>
        public const string SourceService = "source_service";

        /// <summary>
        /// Start time.
        /// </summary>
        public const string StartTime = "start_time";

        /// <summary>
        /// Status, pass or fail.
        /// </summary>
        public const string Status = "status";

        /// <summary>
        /// Version code.
        /// </summary>
        public const string Version = "version";

        /// <summary>
        /// Correlation id.
        /// </summary>
        public const string CorrelationId = "correlation_id";

        /// <summary>
        /// The region for the server.
        /// </summary>
        public const string Region = "region";

        /// <summary>
        /// The server tenancy type.
        /// </summary>
        public const string ServerType = "server_type";

        static BaseFacet()
        {
            // Of these, only ConsumerSource, ContextCall and ContextIdentity also appear in the
            // inherited facet list of the execution context extensions.
            _requiredFields = new[]
            {
                BaseFacet.ApiCategory,
                BaseFacet.ApiLevel,
                BaseFacet.ApiScope,
                BaseFacet.ConsumerSource,
                BaseFacet.ContextCall,
                BaseFacet.ContextIdentity,
                BaseFacet.Duration,
                BaseFacet.OriginServer,
                BaseFacet.SourceService,
                BaseFacet.StartTime,
                BaseFacet.Status,
                BaseFacet.Version
            };
        }

        /// <summary>
        /// Gets the required fields of the <see cref="BaseFacet"/>.
        /// </summary>
        public static IEnumerable<string> RequiredFields
        {
            get { return _requiredFields; }
        }
    }
}
