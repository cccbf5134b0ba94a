/*
 * Contract pairing Decode from a string to bytes with Encode from bytes to a string.
 */
namespace Product.Voyager
{
    interface IInnerBase64
    {
        byte[] Decode(string data_string);
        string Encode(byte[] data);
    }
}
