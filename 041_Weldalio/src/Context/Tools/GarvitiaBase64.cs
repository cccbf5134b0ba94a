/*
 * A singleton that exposes the encode and decode routines of Weldalio.Util.GarvitiaBase64 through
 * IGarvitiaBase64, passing each argument on unchanged.
 */
using Weldalio.Util;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class GarvitiaBase64 : Singleton<GarvitiaBase64>, IGarvitiaBase64
    {
        /// <summary>
        /// Encode and EncodeToBytes forward to Weldalio.Util.GarvitiaBase64; Decode reverses them.
        /// </summary>
        public string Encode(byte[] data)
        {
            return Weldalio.Util.GarvitiaBase64.Encode(data);
        }

        public byte[] EncodeToBytes(byte[] data)
        {
            return Weldalio.Util.GarvitiaBase64.EncodeToBytes(data);
        }

        public byte[] Decode(string data_string)
        {
            return Weldalio.Util.GarvitiaBase64.Decode(data_string);
        }

        /// <summary>
        /// dst_length is passed by ref, so any value the helper writes into it reaches the caller's
        /// variable.
        /// </summary>
        public byte[] Decode(string data_string, ref int dst_length)
        {
            return Weldalio.Util.GarvitiaBase64.Decode(data_string,ref dst_length);
        }
    }
}
