/*
 * Factory contract that creates a binary pack client from a tag string.
 */
namespace Weldalio.Core.Protocols.Base
{
    public interface ISessionOperation
    {
        /// <summary>
        /// 创建IBinaryPackClient的方式
        /// </summary>
        IBinaryPackClient CreateBinaryClient(string tagString);
    }
}
