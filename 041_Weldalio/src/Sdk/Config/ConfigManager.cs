/*
 * Saves the shared system, chart and per-device local configuration singletons in turn.
 */
namespace Weldalio.Sdk.Config
{
    public static class ConfigManager
    {
        public static void ConfigSave()
        {
            SystemConfig.Instance.Save();
            ChartConfig.Instance.Save();
            LocalSystemConfig.Current.Save();
        }
    }
}
