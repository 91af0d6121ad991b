namespace Autodesk.Dorvanex.Diagnostics
{
    /// <summary>
    /// Circuit breaking utility extensions for <see cref="IMetricsLog"/> instances.
    /// </summary>
    public static class IMetricsLogCircuitBreakerExtensions
    {
        /// <summary>
        /// Records a circuit execution outcome during the open or closed state.
        /// </summary>
        /// <param name="item">The <see cref="IMetricsLog"/> instance to record the outcome into.</param>
        /// <param name="circuitName">The name of the circuit instance.</param>
        /// <param name="success">True if the circuit execution was successful.</param>
        public static void CountCircuitOutcome(this IMetricsLog item, string circuitName, bool success)
        {
            // Produces counter names such as "orders.circuit.success" or "orders.circuit.fail",
            // incremented by 1.
            item.Count(success ? $"{circuitName}.circuit.success" : $"{circuitName}.circuit.fail", 1);
        }

        /// <summary>
        /// Records that a circuit execution went to the half-open state.
        /// </summary>
        /// <param name="item">The <see cref="IMetricsLog"/> instance to record the outcome into.</param>
        /// <param name="circuitName">The name of the circuit instance.</param>
        public static void CountCircuitHalfOpen(this IMetricsLog item, string circuitName)
        {
            // Suffix "circuit.halfopen" is kept apart from success and fail so state changes can
            // be counted on their own.
            item.Count($"{circuitName}.circuit.halfopen", 1);
        }

        /// <summary>
        /// Record that a circuit execution went to the closed state after being half open.
        /// </summary>
        /// <param name="item">The <see cref="IMetricsLog"/> instance to record the outcome into.</param>
        /// <param name="circuitName">The name of the circuit instance.</param>
        public static void CountCircuitReset(this IMetricsLog item, string circuitName)
        {
            // Counts a return to closed after half-open, as "<name>.circuit.reset".
            item.Count($"{circuitName}.circuit.reset", 1);
        }

        /// <summary>
        /// Record that a circuit execution went to the open state.
        /// </summary>
        /// <param name="item">The <see cref="IMetricsLog"/> instance to record the outcome into.</param>
        /// <param name="circuitName">The name of the circuit instance.</param>
        public static void CountCircuitBroken(this IMetricsLog item, string circuitName)
        {
            // Counts a transition to open, as "<name>.circuit.break".
            item.Count($"{circuitName}.circuit.break", 1);
        }

        /// <summary>
        /// Record that a circuit execution threw an exception while in the open state.
        /// </summary>
        /// <param name="item">The <see cref="IMetricsLog"/> instance to record the outcome into.</param>
        /// <param name="circuitName">The name of the circuit instance.</param>
        /// <param name="exceptionName">The name of the exception thrown.</param>
        public static void CountCircuitBrokenException(this IMetricsLog item, string circuitName, string exceptionName)
        {
            // The exception name goes into the metric name, for example
            // "orders.circuit.break.ex.TimeoutException", giving one counter per exception type.
            item.Count($"{circuitName}.circuit.break.ex.{exceptionName}", 1);
        }
    }
}
