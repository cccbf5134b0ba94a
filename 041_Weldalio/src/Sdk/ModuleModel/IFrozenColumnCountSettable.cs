namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Sets how many columns stay frozen.
    /// </summary>
    public interface IFrozenColumnCountSettable
    {
        /// <summary>
        /// The number of leading columns kept fixed while the grid scrolls.
        /// </summary>
        void SetFrozenColumnCount(int count);
    }
}
