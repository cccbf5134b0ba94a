/*
 * Reads INI values by file, section and key, with a default, and writes them.
 */
namespace Weldalio.Context.Tools
{
    public interface IIniFileHelper : IWeldalioInterface
    {
        string ReadValue(string iniPath, string section, string key, string defaultValue);

        void WriteValue(string iniPath, string section, string key, string value);
    }
}
