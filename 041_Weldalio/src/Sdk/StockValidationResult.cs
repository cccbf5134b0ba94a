/*
 * Holds the outcome of checking a stock entry: validity, resolved code, market and name, an error
 * message, and candidate matches in a list that starts empty.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class StockValidationResult
    {
        public bool IsValid { get; set; }
        public string Code { get; set; }
        public string Market { get; set; }
        public string Name { get; set; }
        public string ErrorMessage { get; set; }
        public List<StockSearchResult> Candidates { get; set; } = new List<StockSearchResult>();
    }
}
