namespace Weldalio.Sdk.StockWarn
{
    /// <summary>The user's named warn settings (for example "is_jihejingjia_warn").</summary>
    public interface IWarnSettings
    {
        /// <summary>The value of a setting; empty when it is not set.</summary>
        string Get(string key);

        void Set(string key, string value);
    }
}
