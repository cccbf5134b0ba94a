namespace Weldalio.Sdk
{
    /// <summary>
    /// Product ids with fixed numbers; they do not follow the member order.
    /// </summary>
    public enum PermissionProduction
    {

        /// <summary>
        /// Level2
        /// </summary>
        LEVEL2 = 36,
        /// <summary>
        /// 港股Level2
        /// </summary>
        HKLevel2 = 1
    }
}
