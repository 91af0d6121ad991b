// log4net, MemoryCache.Default and LogManager are process-wide, so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
