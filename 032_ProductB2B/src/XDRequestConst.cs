/*
 * Element names shared by request serialization and reply parsing.
 */
namespace Product.B2B
{
    public class XDRequestConst
    {
        public const string LOCAL = "local";
        public const string QUERY_ID = "query_id";
    }
}
