/*
 * Converts between an ampersand-separated key/value request string and a parameter dictionary for
 * version 2 requests, and packs the serialized text as GBK bytes. Parse fills in a version entry
 * and an instance id when they are missing. Serialize adds the id if it is absent, then writes the
 * value of one designated key first, behind a fixed prefix, followed by every other pair.
 */
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Weldalio.Core.Protocols;
using Weldalio.New.Internals;

namespace DataProtocolHandlers
{
    internal static class RequestStringV2Codec
    {
        internal static IDictionary<string, string> Parse(string requestString, string version = "2")
        {
            Dictionary<string, string> pairs = WeldalioHelper.ParseKeyValueString(requestString, true, new char[] { '&' });
            string currentVersion = string.Empty;
            pairs.TryGetValue(StringTable.GetString610(), out currentVersion);
            // A version key with an empty value counts as missing, so it is replaced by the
            // version argument, which defaults to "2".
            if (string.IsNullOrEmpty(currentVersion))
            {
                pairs[StringTable.GetString610()] = version;
            }
            if (!pairs.ContainsKey(StringTable.GetString611()))
            {
                int instanceId = (int)InstanceIDProvider.GetNext();
                pairs[StringTable.GetString611()] = instanceId.ToString();
            }
            return pairs;
        }

        internal static string Serialize(IDictionary<string, string> parameters)
        {
            if (!parameters.ContainsKey(StringTable.GetString611()))
            {
                int instanceId = (int)InstanceIDProvider.GetNext();
                parameters[StringTable.GetString611()] = instanceId.ToString();
            }
            // Indexing throws KeyNotFoundException when this key is absent, so callers must have
            // set it. The key is left out of the remaining pairs so that its value is not written
            // twice.
            string head = StringTable.GetString460() + parameters[StringTable.Text276()];
            IEnumerable<string> rest = parameters
                .Where(pair => pair.Key != StringTable.Text276())
                .Select(pair => pair.Key + StringTable.GetString462() + pair.Value);
            string body = string.Join(StringTable.GetString461(), rest);
            return head + StringTable.GetString461() + body;
        }

        internal static BinaryPack ToBinaryPack(IDictionary<string, string> parameters)
        {
            string text = Serialize(parameters);
            byte[] bytes = WeldalioHelper.GbkEncoding.GetBytes(text);
            BinaryPack pack = new BinaryPack();
            pack.FillBody(bytes);
            return pack;
        }
    }
}
