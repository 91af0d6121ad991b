namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Practices.Unity;

    /// <summary>
    /// Extensions for <see cref="IExecutionContext"/> allowing support for analytics and diagnostics.
    /// Also provides a means for digital assets implementing DORVANEX to leverage these logging tools
    /// within their related ExecutionContext.
    /// </summary>
    public static class IExecutionContextDiagnosticsExtensions
    {
        private const string AnalyticsName = "DorvanexAnalytics";
        private const string DiagnosticName = "DorvanexDiagnostic";

        /// <summary>
        /// Registers defaults only where nothing is registered yet, so registrations made earlier
        /// in the container take precedence.
        /// </summary>
        internal static void InitializeDiagnostics(this IExecutionContext context)
        {
            IUnityContainer container = context.Container;

            // Analytics and Diagnostics LogItem registrations
            container.TryRegisterType<LogItem>(IExecutionContextDiagnosticsExtensions.AnalyticsName, new HierarchicalLifetimeManager());
            // Hierarchical lifetime gives each child container its own item, which is what lets
            // contexts keep separate diagnostic items.
            container.TryRegisterType<LogItem>(IExecutionContextDiagnosticsExtensions.DiagnosticName, new HierarchicalLifetimeManager());
            // The unnamed registration is transient, so GetNewLogItem gets a fresh item on every
            // call.
            container.TryRegisterType<LogItem>();

            // MetricsLog registrations
            container.TryRegisterType<IMetricsLog, NullMetricsLog>(new ContainerControlledLifetimeManager());

            // Analytics, Diagnostics and Log registrations
            container.TryRegisterType<ILog, NullLog>(
                IExecutionContextDiagnosticsExtensions.AnalyticsName,
                new ContainerControlledLifetimeManager(),
                new InjectionConstructor());
            // This name differs from DiagnosticName, which is used only for LogItem; GetLogger
            // resolves this one.
            container.TryRegisterType<ILog, NullLog>(
                "DorvanexDiagnostics",
                new ContainerControlledLifetimeManager(),
                new InjectionConstructor());
            // Registered as container-controlled, so the name passed through ParameterOverride in
            // GetLogger(string) affects only the first resolution in that container.
            container.TryRegisterType<ILog, NullLog>(
                "DorvanexNamed",
                new ContainerControlledLifetimeManager(),
                new InjectionConstructor());

            container.TryRegisterType<IMetricsMetadata, MetricsMetadata>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Walks from this context up through its parents, copying inherited facet properties the
        /// item lacks; the nearest context wins because keys already present are never overwritten.
        /// </summary>
        private static void AssignInheritedProperties(IExecutionContext context, LogItem item)
        {
            // Each level resolves its own diagnostic item, which requires every ancestor container
            // to have one registered.
            for (IExecutionContext currentContext = context; currentContext != null; currentContext = currentContext.Parent)
            {
                LogItem currentItem = currentContext.Container.Resolve<LogItem>(IExecutionContextDiagnosticsExtensions.DiagnosticName);
                // The first Where is evaluated lazily per property, so a key copied from a nearer
                // context is not replaced by a more distant one.
                IEnumerable<string> inheritedProperties = IExecutionContextDiagnosticsExtensions.InheritedFacetProperties
                    .Where(p => !item.Properties.ContainsKey(p))
                    .Where(p => currentItem.Properties.ContainsKey(p));
                foreach (var property in inheritedProperties)
                {
                    item.Properties[property] = currentItem.Properties[property];
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="LogItem"/> associated with the <see cref="IExecutionContext"/>
        /// for analytics purposes.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The <see cref="LogItem"/>.</returns>
        public static LogItem GetAnalyticsLogItem(this IExecutionContext context)
        {
            return context.Container.Resolve<LogItem>(IExecutionContextDiagnosticsExtensions.AnalyticsName);
        }

        /// <summary>
        /// Gets the <see cref="ILog"/> associated with the <see cref="IExecutionContext"/>
        /// for analytics purposes.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The analytics <see cref="ILog"/>.</returns>
        public static ILog GetAnalyticsLogger(this IExecutionContext context)
        {
            return context.Container.Resolve<ILog>(IExecutionContextDiagnosticsExtensions.AnalyticsName);
        }

        /// <summary>
        /// Gets the <see cref="LogItem"/> associated with the given <see cref="IExecutionContext"/>
        /// for diagnostic purposes, if exists; otherwise a new one will be created.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The <see cref="LogItem"/>.</returns>
        public static LogItem GetLogItem(this IExecutionContext context)
        {
            // Returns the same instance per container, with inherited properties filled in on
            // every call.
            LogItem logItem = context.Container.Resolve<LogItem>(IExecutionContextDiagnosticsExtensions.DiagnosticName);
            IExecutionContextDiagnosticsExtensions.AssignInheritedProperties(context, logItem);
            return logItem;
        }

        /// <summary>
        /// Gets a new <see cref="LogItem"/> associated with the given <see cref="IExecutionContext"/>
        /// for diagnostic purposes. This will always return a new instance.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The <see cref="LogItem"/>.</returns>
        public static LogItem GetNewLogItem(this IExecutionContext context)
        {
            // A new item each time, but it still receives inherited context properties from the
            // chain.
            LogItem logItem = context.Container.Resolve<LogItem>();
            IExecutionContextDiagnosticsExtensions.AssignInheritedProperties(context, logItem);
            return logItem;
        }

        /// <summary>
        /// Gets the <see cref="ILog"/> associated with the given <see cref="IExecutionContext"/>
        /// for diagnostic purposes.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The <see cref="ILog"/>.</returns>
        public static ILog GetLogger(this IExecutionContext context)
        {
            return context.Container.Resolve<ILog>("DorvanexDiagnostics");
        }

        /// <summary>
        /// Creates the <see cref="ILog"/> associated with the given <see cref="IExecutionContext"/>
        /// for diagnostic purposes.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="name">The name for the logger.</param>
        /// <returns>The <see cref="ILog"/>.</returns>
        public static ILog GetLogger(this IExecutionContext context, string name)
        {
            return context.Container.Resolve<ILog>("DorvanexNamed", new ParameterOverride("name", name));
        }

        /// <summary>
        /// Creates a new <see cref="ILog"/> associated with the given <see cref="IExecutionContext"/>
        /// for diagnostic purposes. The log item will contain the <paramref name="type"/> name as the name.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="type">The type whose element log item will use.</param>
        /// <returns>The <see cref="ILog"/>.</returns>
        public static ILog GetLogger(this IExecutionContext context, Type type)
        {
            // Checks type before using FullName; the named logger is then resolved as in
            // GetLogger(string).
            Guard.IsNull(type, nameof(type));
            return context.GetLogger(type.FullName);
        }

        /// <summary>
        /// Gets the <see cref="IMetricsMetadata"/> associated with the given <see cref="IExecutionContext"/>
        /// for analytics and diagnostics purposes.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The unity defined <see cref="IMetricsMetadata"/>.</returns>
        public static IMetricsMetadata GetMetricsMetadata(this IExecutionContext context)
        {
            return context.Container.Resolve<IMetricsMetadata>();
        }

        /// <summary>
        /// Gets the <see cref="IMetricsLog"/> associated with the given <see cref="IExecutionContext"/>
        /// for metric data stream purposes.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The <see cref="IMetricsLog"/>.</returns>
        public static IMetricsLog GetMetricsLogger(this IExecutionContext context)
        {
            return context.Container.Resolve<IMetricsLog>();
        }

        /// <summary>
        /// Gets the <see cref="IMetricsLog"/> associated with the given <see cref="IExecutionContext"/>
        /// for metric data stream purposes and with a given name.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="name">The supplied name to give the metrics log.</param>
        /// <returns>The <see cref="IMetricsLog"/>.</returns>
        /// <remarks>Please be aware that using this method may result in a exception resolving the interface.</remarks>
        [Obsolete("Named MetricsLog registrations have been deprecated. Please use GetMetricsLogger without the string argument.")]
        public static IMetricsLog GetMetricsLogger(this IExecutionContext context, string name)
        {
            try
            {
                // Any resolution failure, such as an unregistered name, yields a null metrics log
                // instead of throwing.
                return context.Container.Resolve<IMetricsLog>(name);
            }
            catch (Exception)
            {
                return new NullMetricsLog();
            }
        }

        /// <summary>
        /// Starts the timer for the execution context.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <returns>The <see cref="LogTimer"/>.</returns>
        public static LogTimer StartTimer(this IExecutionContext context)
        {
            // Times against the context's shared diagnostic item, so the duration lands on that
            // item.
            LogItem logItem = context.GetLogItem();
            return context.StartTimer(logItem);
        }

        /// <summary>
        /// Starts the timer for the execution context.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="item">The <see cref="LogItem"/> to record duration upon.</param>
        /// <returns>The <see cref="LogTimer"/>.</returns>
        public static LogTimer StartTimer(this IExecutionContext context, LogItem item)
        {
            // Each StartTimer overload checks its arguments first and returns an already started
            // timer.
            Guard.IsNull(item, "log item");

            LogTimer logTimer = new LogTimer(item);
            logTimer.Start();

            return logTimer;
        }

        /// <summary>
        /// Starts the timer for the execution context.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="item">The <see cref="LogItem"/> to record duration upon.</param>
        /// <param name="key">The property key associated with the timer.</param>
        /// <returns>The <see cref="LogTimer"/>.</returns>
        public static LogTimer StartTimer(this IExecutionContext context, LogItem item, string key)
        {
            Guard.IsNull(item, "log item");
            Guard.IsNullOrWhiteSpace(key, "log item key");

            LogTimer logTimer = new LogTimer(item, key);
            logTimer.Start();

            return logTimer;
        }

        /// <summary>
        /// Starts the timer for the execution context.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="metrics">The <see cref="IMetricsLog"/> to record duration upon.</param>
        /// <param name="metricName">The metric name.</param>
        /// <returns>The <see cref="LogTimer"/>.</returns>
        public static LogTimer StartTimer(this IExecutionContext context, IMetricsLog metrics, string metricName)
        {
            Guard.IsNull(metrics, "metrics logger");
            Guard.IsNullOrWhiteSpace(metricName, "metric name");

            LogTimer logTimer = new LogTimer(metrics, metricName);
            logTimer.Start();

            return logTimer;
        }

        /// <summary>
        /// Starts the timer for the execution context.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="item">The <see cref="LogItem"/> to record duration upon.</param>
        /// <param name="metrics">The <see cref="IMetricsLog"/> to record duration upon.</param>
        /// <param name="metricName">The metric name.</param>
        /// <returns>The <see cref="LogTimer"/>.</returns>
        public static LogTimer StartTimer(this IExecutionContext context, LogItem item, IMetricsLog metrics, string metricName)
        {
            Guard.IsNull(item, "log item");
            Guard.IsNull(metrics, "metrics logger");
            Guard.IsNullOrWhiteSpace(metricName, "metric name");

            // Writes to the standard duration key on the item and also to the named metric.
            LogTimer logTimer = new LogTimer(item, BaseFacet.Duration, metrics, metricName);
            logTimer.Start();

            return logTimer;
        }

        /// <summary>
        /// Starts the timer for the execution context.
        /// </summary>
        /// <param name="context">The <see cref="IExecutionContext"/>.</param>
        /// <param name="item">The <see cref="LogItem"/> to record duration upon.</param>
        /// <param name="key">The property key associated with the timer.</param>
        /// <param name="metrics">The <see cref="IMetricsLog"/> to record duration upon.</param>
        /// <param name="metricName">The metric name.</param>
        /// <returns>The <see cref="LogTimer"/>.</returns>
        public static LogTimer StartTimer(this IExecutionContext context, LogItem item, string key, IMetricsLog metrics, string metricName)
        {
            Guard.IsNull(item, "log item");
            Guard.IsNullOrWhiteSpace(key, "log item key");
            Guard.IsNull(metrics, "metrics logger");
            Guard.IsNullOrWhiteSpace(metricName, "metric name");

            LogTimer logTimer = new LogTimer(item, key, metrics, metricName);
            logTimer.Start();

            return logTimer;
        }

        /// <summary>
        /// Only these keys flow from parent contexts into child log items; anything else stays with
        /// its own context.
        /// </summary>
        private static readonly string[] InheritedFacetProperties = new[]
        {
            BaseFacet.ConsumerSource,
            BaseFacet.ContextCall,
            BaseFacet.ContextIdentity,
            BaseFacet.ContextSession,
            BaseFacet.ContextTenant,
            BaseFacet.ContextUser,
            BaseFacet.OriginServer,
            BaseFacet.SourceService,
            BaseFacet.ContextJob,
            BaseFacet.CorrelationId,
            BaseFacet.Region,
            BaseFacet.ServerType,
        };
    }
}
