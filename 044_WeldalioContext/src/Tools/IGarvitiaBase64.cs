/*
 * Encodes bytes to text or to bytes, and decodes text back, optionally reporting a length.
 */
namespace Weldalio.Context.Tools
{
    public interface IGarvitiaBase64 : IWeldalioInterface
    {
        string Encode(byte[] data);
        byte[] EncodeToBytes(byte[] data);
        byte[] Decode(string data_string);
        byte[] Decode(string data_string, ref int dst_length);
    }
}
