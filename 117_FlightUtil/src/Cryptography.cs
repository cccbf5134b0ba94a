using System;

namespace Flight.Util
{
    public static class Cryptography
    {
        /// <summary>
        /// 解码 Base64 文本，len 返回有效字节数；空文本或非法文本得到空数组。
        /// </summary>
        public static byte[] GarvitiaBase64Decode(string text, ref int len)
        {
            byte[] buffer;
            try
            {
                buffer = string.IsNullOrEmpty(text) ? new byte[0] : Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                buffer = new byte[0];
            }
            len = buffer.Length;
            return buffer;
        }
    }
}
