namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Modules that report a security name.
    /// </summary>
    public interface IGetSecurityNameStock
    {
        /// <summary>
        /// Raised with the security name.
        /// </summary>
        event GetSecurityNameHandle GetSecurityName;
    }
}
