/**
 * @brief parameter name
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// Names of parameters passed to the browser monitor.
    /// </summary>
    public enum ParamName
    {
        URLTEXT,
    }
}
