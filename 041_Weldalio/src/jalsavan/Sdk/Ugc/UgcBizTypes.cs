namespace Jalsavan.Sdk.Ugc
{
    /// <summary>
    /// The business types and modules under which the client keeps its settings on the
    /// cloud-settings (UGC) server.
    /// </summary>
    public static class UgcBizTypes
    {
        /// <summary>The security grids' column headers.</summary>
        public const string SecurityGridHeaderSettingBizType = "SecurityGridHeaderSetting";

        /// <summary>The header schemes' XML, one module of that business type.</summary>
        public const string SecurityGridHeaderDataModule = "SecurityGridHeaderData";
    }
}
