/*
 * Returns a list of string key/value pairs for a given section name.
 */
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    public interface IStockLink : IWeldalioInterface
    {
        List<KeyValuePair<string, string>> GetStockLink(string section_name);
    }
}
