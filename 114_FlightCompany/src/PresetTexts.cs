using System.Resources;
using System.Runtime.CompilerServices;

namespace Flight.Company
{
    /// <summary>
    /// The preset firms' texts (names, IDs, broker and auth codes, server addresses), read by key
    /// ("class.member") from the resource table PresetTexts.resx beside this file. The table holds no
    /// entries, so every key reads null.
    /// </summary>
    internal static class PresetTexts
    {
        private static readonly ResourceSet Texts = new ResourceSet(typeof(PresetTexts).Assembly.GetManifestResourceStream("Flight.Company.PresetTexts.resources"));

        internal static string Get(string table, [CallerMemberName] string key = null)
        {
            return Texts.GetString(table + "." + key);
        }
    }
}
