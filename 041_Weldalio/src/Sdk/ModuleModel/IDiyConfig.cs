namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A DIY widget whose settings are kept with the DIY layout as one string.
    /// </summary>
    public interface IDiyConfig
    {
        string GetConfig();

        void SetConfig(string config);
    }
}
