/*
 * Lists the serializer variants: V2, V3, V4 and telsatix.
 */
namespace Weldalio.Serialization
{
    public enum SerializerDefine
    {
        V2,
        V3,
        V4,
        telsatix
    }
}
