namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    /// <summary>The display texts of local conditions.</summary>
    public interface IWarnText
    {
        /// <summary>The rule's comment for a condition key and value; empty for an unknown key.</summary>
        string Comment(string conditionKey, string value);

        /// <summary>The result type shown on a triggered message; empty for an unknown key.</summary>
        string ResultType(string conditionKey);
    }
}
