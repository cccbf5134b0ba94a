/*
 * Exposes a read-write configuration directory name for multi-screen settings.
 */
namespace Weldalio.Sdk.MultiScreen
{
    public interface IMSConfig
    {
        string ConfigDirectoryName { get; set; }
    }


}
