
namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Binds a module to its function and turns data collection on or off.
    /// </summary>
    public interface IFunctionSettable
    {
        /// <summary>
        /// The function the module represents.
        /// </summary>
        weldalio_function weldalio_func { get; set; }

        /// <summary>
        /// Whether the module should collect data.
        /// </summary>
        bool IsNeedCollectData { get; set; }
    }
}
