/*
 * Converts V3 request parameters between newline-separated key=value text, a dictionary, and a
 * GBK-encoded BinaryPack body, using "instid" as the instance identifier. Parsing and serialising
 * each add an instid from InstanceIDProvider when it is absent. The JSON variant appends a JSON
 * payload after the text, behind a small binary header.
 */
using System;
using System.Collections.Generic;
using Weldalio.New.Internals;
using System.Linq;

namespace Weldalio.Core.Protocols
{
    static class ProtocolV3Rules
    {
        internal static readonly string InstanceID = "instid";

        internal static IDictionary<string, string> StringToParameterDictionary(string source_string)
        {
            Dictionary<string, string> string_kvs = WeldalioHelper.ParseKeyValueString(source_string, true, new char[] { '\n' });

            if (!string_kvs.ContainsKey(InstanceID))
            {
                var instance = InstanceIDProvider.GetNext();
                string_kvs[InstanceID] = instance.ToString();
            }

            return string_kvs;
        }

        internal static string ParameterDictionaryToString(IDictionary<string, string> parameter_directory)
        {
            string instance_str = string.Empty;
            if(!parameter_directory.TryGetValue(InstanceID, out instance_str))
            {
                instance_str = InstanceIDProvider.GetNext().ToString();
            }

            var method_text = InstanceID + "=" + instance_str;

            // Stores the id back, so the caller's dictionary carries the same instid that was
            // written out. For example {method=m} yields "instid=N\nmethod=m". A dictionary
            // holding only instid yields "instid=N\n", with a trailing newline.
            parameter_directory[InstanceID] = instance_str;

            // This filter drops only the id pair itself, which is already on the first line.
            var kvs = from kv in parameter_directory
                      where kv.Key != InstanceID
                      select kv.Key + "=" + kv.Value;
            var string_kvs = string.Join("\n", kvs);
            var source_string = method_text + "\n" + string_kvs;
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

        internal static BinaryPack ParameterDictionaryToBinaryPackWidthJsonString(IDictionary<string, string> parameter_directory,string JsonString)
        {
            string result = ParameterDictionaryToString(parameter_directory);
            byte[] data = WeldalioHelper.GbkEncoding.GetBytes(result);
            byte[] json_data = WeldalioHelper.GbkEncoding.GetBytes(JsonString);

            int json_length = json_data.Length;
            // The layout is the text bytes, one separator byte, one reserved byte, four length
            // bytes, then the JSON. For example, 10 text bytes and 20 JSON bytes give a 36-byte
            // body: 0x0a at index 10, 0x00 at 11, the length at 12 to 15, and the JSON from 16.
            byte[] body_bytes = new byte[data.Length + 4 + 1 + 1 + json_length];
            body_bytes[data.Length] = 0x0a; // 分割符
            body_bytes[data.Length + 1] = 0x00; // 预留字段

            // BitConverter writes the int in the machine's byte order. The text is copied
            // afterwards into the untouched range 0 to data.Length-1, so the order of the copies
            // does not matter.
            BitConverter.GetBytes(json_length).CopyTo(body_bytes, data.Length + 2);

            data.CopyTo(body_bytes, 0);
            json_data.CopyTo(body_bytes, data.Length + 6);

            var pack = new BinaryPack();
            pack.FillBody(body_bytes);
            return pack;
        }

    }
}
