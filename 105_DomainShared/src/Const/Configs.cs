/*
 * Exposes the warning system's settings and a few base settings as static properties. Each
 * property is a live lookup on the configuration that ConfigurationManager.Init builds. Nothing is
 * cached, so a reloaded file shows on the next read, and a missing key yields null. Init must run
 * before any property is read, because the configuration is unset until then.
 */
namespace Domain.Shared.Const
{
    public static class Configs
    {
        //预警系统-配置相关

        public static string WarnChannel => ConfigurationManager.Instance.Configuration["Warn:WarnChannel"];

        /// <summary>
        /// Keys use ':' as the section separator, so "Warn:AppName" reads AppName inside the Warn
        /// object of the JSON file.
        /// </summary>
        public static string WarnAppName => ConfigurationManager.Instance.Configuration["Warn:AppName"];

        public static string WarnReqtype => ConfigurationManager.Instance.Configuration["Warn:Reqtype"];

        /// <summary>
        /// The ApiKey entries sit four levels deep: Warn, then ApiKey, then WarnType, then Get.
        /// </summary>
        public static string WarnApiKeyGetWarnType => ConfigurationManager.Instance.Configuration["Warn:ApiKey:WarnType:Get"];

        public static string WarnApiKeyGetStockWarnSetting => ConfigurationManager.Instance.Configuration["Warn:ApiKey:StockWarnSetting:Get"];

        public static string WarnApiKeyAddStockWarnSetting => ConfigurationManager.Instance.Configuration["Warn:ApiKey:StockWarnSetting:Add"];

        public static string WarnApiKeyDeleteBatchWarnSetting => ConfigurationManager.Instance.Configuration["Warn:ApiKey:StockWarnSetting:DeleteBatch"];

        public static string WarnApiKeyUpdateStockWarnSetting => ConfigurationManager.Instance.Configuration["Warn:ApiKey:StockWarnSetting:Update"];

        public static string WarnApiKeyEnableStockWarn => ConfigurationManager.Instance.Configuration["Warn:ApiKey:StockWarnSetting:Enable"];

        public static string WarnApiKeyDisableStockWarn => ConfigurationManager.Instance.Configuration["Warn:ApiKey:StockWarnSetting:Disable"];

        public static string WarnApiKeyGetWarnPushSetting => ConfigurationManager.Instance.Configuration["Warn:ApiKey:WarnPushSetting:Get"];

        public static string WarnApiKeySetWarnPushSetting => ConfigurationManager.Instance.Configuration["Warn:ApiKey:WarnPushSetting:Set"];

        public static string WarnApiKeyGetWarnPushFrequency => ConfigurationManager.Instance.Configuration["Warn:ApiKey:WarnPushSetting:GetFrequency"];

        public static string WarnApiKeySetWarnPushFrequency => ConfigurationManager.Instance.Configuration["Warn:ApiKey:WarnPushSetting:SetFrequency"];

        public static string WarnApiKeyGetWarnPushRecord => ConfigurationManager.Instance.Configuration["Warn:ApiKey:WarnPushRecord:Get"];

        public static string WarnApiKeyGetDefaultValue => ConfigurationManager.Instance.Configuration["Warn:ApiKey:StockWarnSetting:GetDefaultValue"];

        public static string WarnUrl => ConfigurationManager.Instance.Configuration["Warn:WarnUri"];

        //base --start
        public static string WarnCookie => ConfigurationManager.Instance.Configuration["WarnCookie"];
        /// <summary>
        /// Returned as raw text and not parsed into a bool or number here.
        /// </summary>
        public static string DebugModel => ConfigurationManager.Instance.Configuration["DebugModel"];
        /// <summary>
        /// nameof makes the key the property's own name, which is a top-level entry with no section
        /// prefix.
        /// </summary>
        public static string MyAllowSpecificOrigins => ConfigurationManager.Instance.Configuration[nameof(MyAllowSpecificOrigins)];
        public static string HttpCookieKey => ConfigurationManager.Instance.Configuration[nameof(HttpCookieKey)];
        //base --end
    }
}
