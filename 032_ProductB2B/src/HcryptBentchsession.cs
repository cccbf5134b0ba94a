using System;
using System.IO;
using System.Text;

namespace Product.B2B
{
    /// <summary>
    /// Reads the sign-in server's reply (<see cref="HcryptEncryptSocket"/>'s plain frame) into its passport text: the
    /// reply holds the result code (a 32-bit number), its message and the passport, each text written with its length
    /// (<see cref="BinaryWriter.Write(string)"/>, UTF-8).
    /// </summary>
    internal static class HcryptBentchsession
    {
        public static string OnSessionNotify(byte[] data, ref int errorCode, ref string errorMessage)
        {
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(data ?? new byte[0]), Encoding.UTF8))
                {
                    errorCode = reader.ReadInt32();
                    errorMessage = reader.ReadString();
                    return reader.ReadString();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is FormatException)
            {
                errorCode = -1;
                errorMessage = "认证回包无法读取: " + ex.Message;
                return string.Empty;
            }
        }
    }
}
