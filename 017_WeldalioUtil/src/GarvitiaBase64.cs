using System.Text;

namespace Weldalio.Util
{
    /// <summary>
    /// The client's own Base64 variant, coded by the native library behind CBase64
    /// (mac_address.dll); bytes travel as ANSI text, as CBase64 hands them over.
    /// </summary>
    public static class GarvitiaBase64
    {
        public static string Encode(byte[] data)
        {
            return new CBase64().Encode(Encoding.Default.GetString(data), data.Length);
        }

        public static byte[] EncodeToBytes(byte[] data)
        {
            return Encoding.Default.GetBytes(Encode(data));
        }

        public static byte[] Decode(string data_string)
        {
            int dst_length = 0;
            return Decode(data_string, ref dst_length);
        }

        /// <summary>
        /// dst_length receives the decoded length that the library reports.
        /// </summary>
        public static byte[] Decode(string data_string, ref int dst_length)
        {
            byte[] decoded = Encoding.Default.GetBytes(new CBase64().Decode(data_string, data_string.Length, ref dst_length));
            if (dst_length >= 0 && dst_length < decoded.Length)
            {
                System.Array.Resize(ref decoded, dst_length);
            }
            return decoded;
        }
    }
}
