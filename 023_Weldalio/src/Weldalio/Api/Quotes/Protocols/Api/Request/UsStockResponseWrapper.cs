/*
 * Pairs a DataResponseV2 with the Security the request was meant for, so a parser such as
 * TickV2Parser can read both together. InstanceID and IsBad pass straight through to the inner
 * response.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request
{
    /// <summary>
    /// 当目标证券是 9 且请求是实时行情时，服务器会对行情请求进行变跟，返回的证券列表的第 N 个证券的行情。这时要这样组装请求和回包。
    /// </summary>
    internal class UsStockResponseWrapper : IResponse
    {
        public DataResponseV2 Response { get; set; }
        public int InstanceID { get => Response.InstanceID; set => Response.InstanceID = value; }

        /// <summary>
        /// Fixed at construction, while Response can still be replaced through its setter.
        /// </summary>
        public Security Security { get; }
        public bool IsBad => Response.IsBad;

        public UsStockResponseWrapper(Security security, DataResponseV2 response)
        {
            Response = response;
            Security = security;
        }
    }



}
