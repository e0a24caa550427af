namespace IXVEVO.Diagnostics.Abstractions
{
    /// <summary>
    /// One detected problem, pairing its identifier with a readable text.
    /// </summary>
    public class DetectedProblemInfo
    {
        /// <summary>
        /// Gets or sets the problem identifier.
        /// </summary>
        /// <value>The problem identifier.</value>
        public DetectedProblemId ProblemId { get; set; }

        /// <summary>
        /// Gets or sets the problem string.
        /// </summary>
        /// <value>The problem string.</value>
        public string ProblemStr { get; set; }
    }
}
