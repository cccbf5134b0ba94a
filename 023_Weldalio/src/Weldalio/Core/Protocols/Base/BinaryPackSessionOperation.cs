
/*
 * Session operation that hands out a new BinaryPackClient per call, ignoring the tag.
 */
namespace Weldalio.Core.Protocols.Base
{
    public class BinaryPackSessionOperation : ISessionOperation
    {
        public IBinaryPackClient CreateBinaryClient(string tagString)
        {
            return new BinaryPackClient();
        }
    }
}
