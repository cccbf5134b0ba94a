/*
 * Encodes and decodes Base64 in one of two variants chosen by Base64Type. Normal uses the
 * framework Convert methods, and Garvitia forwards to the shared utility of that name.
 * Base64Ability looks the variant up in a fixed dictionary built per instance. An unlisted type
 * raises ArgumentOutOfRangeException named after the type; there is no fallback to a default.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;

namespace Product.Voyager
{
    internal class Base64Ability : Weldalio.Core.Interfaces.IBase64
    {
        private readonly Dictionary<Weldalio.Core.Interfaces.Base64Type, IInnerBase64> _base64s = new Dictionary<Weldalio.Core.Interfaces.Base64Type, IInnerBase64>()
        {
            {Weldalio.Core.Interfaces.Base64Type.Normal, new NormalBase64() },
            {Weldalio.Core.Interfaces.Base64Type.Garvitia, new GarvitiaBase64() },
        };
        public byte[] Decode(Weldalio.Core.Interfaces.Base64Type type, string data_string)
        {
            if (_base64s.TryGetValue(type, out var inner_base64))
            {
                return inner_base64.Decode(data_string);
            }

            throw new ArgumentOutOfRangeException(type.ToString());
        }

        public string Encode(Weldalio.Core.Interfaces.Base64Type type, byte[] data)
        {
            // Encode checks the lookup the same way Decode does, so an unknown type fails before
            // any encoding is attempted.
            if (!_base64s.TryGetValue(type, out var inner_base64))
            {
                throw new ArgumentOutOfRangeException(type.ToString());
            }
            return inner_base64.Encode(data);
        }
    }

    internal class NormalBase64 : IInnerBase64
    {
        public byte[] Decode(string data_string)
        {
            // Convert.FromBase64String throws FormatException for text that is not valid standard
            // Base64.
            return Convert.FromBase64String(data_string);
        }
        public string Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }

    /// <summary>
    /// Passes to the shared Garvitia helper for the non-standard variant.
    /// </summary>
    internal class GarvitiaBase64 : IInnerBase64
    {
        public byte[] Decode(string data_string)
        {
            return Weldalio.Util.GarvitiaBase64.Decode(data_string);
        }
        public string Encode(byte[] data)
        {
            return Weldalio.Util.GarvitiaBase64.Encode(data);
        }
    }
}
