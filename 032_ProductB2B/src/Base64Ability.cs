/*
 * Provides Base64 encoding and decoding in two variants: a standard one through Convert and a
 * Garvitia one handed to Weldalio.Util. Base64Ability looks up the variant by Base64Type and
 * forwards the call to it.
 */
namespace Product.B2B
{
    using System;
    using System.Collections.Generic;
    using Weldalio.Core.Interfaces;

    internal class NormalBase64 : IInnerBase64
    {
        public byte[] Decode(string data_string)
        {
            // Malformed input makes Convert throw FormatException, and null input makes it throw
            // ArgumentNullException.
            return Convert.FromBase64String(data_string);
        }

        public string Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }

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

    internal class Base64Ability : IBase64
    {
        /// <summary>
        /// Holds one shared instance per variant; a Base64Type missing from this map makes both
        /// Decode and Encode throw ArgumentOutOfRangeException carrying the type's name.
        /// </summary>
        private readonly Dictionary<Base64Type, IInnerBase64> _base64s = new Dictionary<Base64Type, IInnerBase64>
        {
            { Base64Type.Normal, new NormalBase64() },
            { Base64Type.Garvitia, new GarvitiaBase64() },
        };


        public byte[] Decode(Base64Type type, string data_string)
        {
            if (_base64s.TryGetValue(type, out var base64))
            {
                return base64.Decode(data_string);
            }

            throw new ArgumentOutOfRangeException(type.ToString());
        }

        public string Encode(Base64Type type, byte[] data)
        {
            if (_base64s.TryGetValue(type, out var base64))
            {
                return base64.Encode(data);
            }

            throw new ArgumentOutOfRangeException(type.ToString());
        }
    }
}
