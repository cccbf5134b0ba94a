/*
 * Holds the reply to a code status request: a list of status entries plus response headers. Both
 * lists are created with the object and exposed only as references, so callers fill them in place.
 * IsBad only tests for null, so an empty status list is not bad.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.CodeStatus
{
    public class CodeStatusReplyData : ICodeStatusReplyData
    {
        /// <summary>
        /// true 空数据
        /// </summary>
        public bool IsBad => CodeStatusList == null;

        /// <summary>
        /// 头
        /// </summary>
        private readonly IList<IResponseHeader> headers = new List<IResponseHeader>();

        /// <summary>
        /// 头列表
        /// </summary>
        public IList<IResponseHeader> Headers => headers;

        /// <summary>
        /// 状态列表
        /// </summary>
        private readonly IList<ICodeStatusInfo> _codeStatusList = new List<ICodeStatusInfo>();

        /// <summary>
        /// 状态列表
        /// </summary>
        public IList<ICodeStatusInfo> CodeStatusList => _codeStatusList;
    }
}
