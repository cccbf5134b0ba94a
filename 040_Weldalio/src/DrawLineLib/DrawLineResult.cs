using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Represents the outcome of attempting to draw multiple lines.
    /// </summary>
    public class DrawLineResult
    {
        /// <summary>
        /// Gets the number of successfully drawn lines.
        /// </summary>
        public int SuccessCount => Results.Count(r => r.IsSuccess);

        /// <summary>
        /// Gets the number of failed line draw attempts.
        /// </summary>
        public int FailedCount => Results.Count(r => !r.IsSuccess);

        /// <summary>
        /// Gets the total number of lines that were requested for drawing.
        /// </summary>
        public int TotalCount => Results.Count;

        /// <summary>
        /// Indicates whether the operation completed without any failed line draws.
        /// </summary>
        public bool IsAllSuccess => FailedCount == 0 && TotalCount > 0;

        /// <summary>
        /// Detailed result collection for each requested line.
        /// </summary>
        public List<DrawLineItemResult> Results { get; set; } = new List<DrawLineItemResult>();

        /// <summary>
        /// Helper that returns only the successfully drawn line results.
        /// </summary>
        public List<DrawLineItemResult> GetSuccessfulLines()
        {
            // Builds a new list on each call, so adding to or removing from it leaves Results
            // unchanged. The counts above are also recomputed from Results on every read.
            // IsAllSuccess is false when Results is empty, even though nothing failed.
            return Results.Where(r => r.IsSuccess).ToList();
        }

        /// <summary>
        /// Helper that returns only the failed line results.
        /// </summary>
        public List<DrawLineItemResult> GetFailedLines()
        {
            // Both helpers split on the same IsSuccess flag, so together they always cover every
            // entry of Results exactly once.
            return Results.Where(r => !r.IsSuccess).ToList();
        }
    }

    /// <summary>
    /// Represents the outcome of an individual drawn line.
    /// </summary>
    public class DrawLineItemResult
    {
        /// <summary>
        /// Indicates whether drawing this specific line succeeded.
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Human readable status message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Raw result type code reported for failures.
        /// </summary>
        public string ErrorType { get; set; }

        /// <summary>
        /// Optional identifier of the drawn line.
        /// </summary>
        public string LineId { get; set; }
    }
}
