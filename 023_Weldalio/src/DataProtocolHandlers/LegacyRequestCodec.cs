/*
 * Converts between newline-separated key/value request text and a parameter dictionary, and packs
 * that text into binary packets. Parse and Serialize both make sure an instance id entry exists,
 * taking a new one from InstanceIDProvider when it is absent. Serialize always writes the id pair
 * first. ToBinaryPack wraps the text with a head supplied by the caller, while
 * ToBinaryPackWithBody appends a length-prefixed GBK body after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Weldalio.Core.Protocols;
using InstanceIDProvider = Weldalio.New.Internals.InstanceIDProvider;

namespace DataProtocolHandlers
{
    internal static class LegacyRequestCodec
    {
        /// <summary>
        /// Parse and Serialize store and look up the instance id under this key, and DataRequestV1
        /// reads it through the same lookup.
        /// </summary>
        internal static readonly string InstanceIdKey = StringTable.GetString593();

        internal static IDictionary<string, string> Parse(string requestString)
        {
            Dictionary<string, string> pairs = WeldalioHelper.ParseKeyValueString(requestString, true, new char[] { '\n' });
            if (!pairs.ContainsKey(InstanceIdKey))
            {
                // The id is added only when it is missing, so an id already present in the parsed
                // text survives.
                int instanceId = (int)InstanceIDProvider.GetNext();
                pairs[InstanceIdKey] = instanceId.ToString();
            }
            return pairs;
        }

        internal static string Serialize(IDictionary<string, string> parameters)
        {
            string instanceId = string.Empty;
            if (!parameters.TryGetValue(InstanceIdKey, out instanceId))
            {
                instanceId = InstanceIDProvider.GetNext().ToString();
            }
            string head = InstanceIdKey + StringTable.GetString462() + instanceId;
            // Writing the id back changes the caller's dictionary, so an id generated here is
            // reused by later Serialize calls.
            parameters[InstanceIdKey] = instanceId;
            // The id pair is always written first by hand, so the pair whose key is the id key is
            // filtered out to avoid writing it twice.
            IEnumerable<string> rest = parameters
                .Where(pair => pair.Key != InstanceIdKey)
                .Select(pair => pair.Key + StringTable.GetString462() + pair.Value);
            string body = string.Join(StringTable.GetString434(), rest);
            return head + StringTable.GetString434() + body;
        }

        internal static IBinaryPack ToBinaryPack(IDictionary<string, string> parameters, UltiDataHead head)
        {
            string text = Serialize(parameters);
            GarvitiaBinaryPack pack = new GarvitiaBinaryPack();
            pack.FillBody(new UltiAskMetaData[]
            {
                new UltiAskMetaData() { Head = head, AskData = new UltiAskData(text) }
            });
            return pack;
        }

        internal static BinaryPack ToBinaryPackWithBody(IDictionary<string, string> parameters, string body)
        {
            string text = Serialize(parameters);
            byte[] textBytes = WeldalioHelper.GbkEncoding.GetBytes(text);
            byte[] bodyBytes = WeldalioHelper.GbkEncoding.GetBytes(body);
            int bodyLength = bodyBytes.Length;
            // Layout is the text bytes, two separator bytes, a 4-byte body length, then the body.
            // For a 5-byte text and a 3-byte body the buffer is 5+2+4+3 = 14 bytes: the separator
            // sits at 5–6, the length at 7–10 and the body at 11–13.
            byte[] buffer = new byte[textBytes.Length + 2 + 4 + bodyLength];
            buffer[textBytes.Length] = 10;
            buffer[textBytes.Length + 1] = 0;
            // BitConverter uses the machine's byte order, so the length prefix follows
            // BitConverter.IsLittleEndian.
            byte[] lengthBytes = BitConverter.GetBytes(bodyLength);
            lengthBytes.CopyTo(buffer, textBytes.Length + 2);
            textBytes.CopyTo(buffer, 0);
            bodyBytes.CopyTo(buffer, textBytes.Length + 6);
            BinaryPack pack = new BinaryPack();
            pack.FillBody(buffer);
            return pack;
        }
    }
}
