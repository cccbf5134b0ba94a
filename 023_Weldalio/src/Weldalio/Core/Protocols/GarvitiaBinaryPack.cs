namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The binary pack of the V1 session. Its callers (DataResponseV1's reply
    /// packer, DataSessionV1's reply parsing) read only the head that starts a pack, which is
    /// 121's <see cref="BinaryPack"/> head (16 bytes, the body length at its start, the plain-body
    /// flag last).
    /// </summary>
    public partial class GarvitiaBinaryPack : BinaryPack
    {
        /// <summary>Where the head holds the body's length.</summary>
        public const int BodyLengthStart = 0;

        /// <summary>A new head of a plain pack with an empty body.</summary>
        public static byte[] GarvitiaHead
        {
            get
            {
                var pack = new BinaryPack();
                pack.FillBody(new byte[0]);
                return pack.FullBytes;
            }
        }
    }
}
