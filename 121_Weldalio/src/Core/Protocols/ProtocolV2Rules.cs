/*
 * Converts V2 request parameters between three forms: an ampersand-separated key=value string, a
 * dictionary, and a GBK-encoded BinaryPack body. Both directions make sure an "instance" entry
 * exists, taking a fresh number from InstanceIDProvider when it is absent. Parsing also defaults
 * "zipversion" to "2".
 */
using System.Collections.Generic;
using Weldalio.New.Internals;
using System.Linq;

namespace Weldalio.Core.Protocols
{
    static class ProtocolV2Rules
    {
        internal static IDictionary<string, string> StringToParameterDictionary(string source_string)
        {
            var string_kvs = WeldalioHelper.ParseKeyValueString(source_string, true, new char[] { '&' });
            string version;
            string_kvs.TryGetValue("zipversion", out version);
            // Covers both a missing key, where TryGetValue leaves version null, and a key that is
            // present with an empty value.
            if (string.IsNullOrEmpty(version))
                string_kvs["zipversion"] = "2";

            if (!string_kvs.ContainsKey("instance"))
                string_kvs["instance"] = InstanceIDProvider.GetNext().ToString();

            return string_kvs;
        }
        
        internal static string ParameterDictionaryToString(IDictionary<string, string> parameter_directory)
        {
            // Writes into the caller's dictionary, so the generated instance stays with the
            // request after serialising.
            if (!parameter_directory.ContainsKey("instance"))
                parameter_directory["instance"] = InstanceIDProvider.GetNext().ToString();

            // The "id" entry must exist, or the indexer throws KeyNotFoundException, and it always
            // goes first. For example {id=5, code=A} becomes "id=5&code=A&instance=N", with the
            // other pairs in the dictionary's enumeration order. Because "instance" is always
            // present, the part after the first ampersand is never empty.
            var key = "id=" + parameter_directory["id"];
            var kvs = from kv in parameter_directory
                      where kv.Key != "id"
                      select kv.Key + "=" + kv.Value;
            var string_kvs = string.Join("&", kvs);
            var source_string = key + "&" + string_kvs;
            
            return source_string;
        }

        internal static BinaryPack ParameterDictionaryToBinaryPack(IDictionary<string, string> parameter_directory)
        {
            var result = ParameterDictionaryToString(parameter_directory);
            var data = WeldalioHelper.GbkEncoding.GetBytes(result);
            var pack = new BinaryPack();
            pack.FillBody(data);
            return pack;
        }
    }
}
