namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The security this module is linked to.
    /// </summary>
    public interface ILinkSecuritySettable
    {
        /// <summary>
        /// Get and set both go through this one property.
        /// </summary>
        Core.Security link_security { get; set; }
    }
}
