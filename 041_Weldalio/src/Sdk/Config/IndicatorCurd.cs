namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// CRUD--Remove
    /// </summary>
    public enum IndicatorCurd
    {
        /// <summary>
        /// Whether an indicator is being added or removed.
        /// </summary>
        Add,
        Remove
    }
}
