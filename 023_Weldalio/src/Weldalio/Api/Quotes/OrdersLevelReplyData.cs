/*
 * Carries one order-level reply: a status code, the order level data and the response headers,
 * each held in a backing field behind a plain get/set property.
 */
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System.Collections.Generic;
using System.Diagnostics;

namespace Weldalio.Api.Quotes
{
    public class OrdersLevelReplyData : IOrdersLevelReplyData
    {
        #region Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int status = -1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IOrderLevelData l2Data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<IResponseHeader> headers;
        #endregion

        #region Properties
        public int StatusCode
        {
            get => status;
            set => status = value;
        }

        public IOrderLevelData Data
        {
            get => l2Data;
            set => l2Data = value;
        }

        /// <summary>
        /// Depends only on Data being null; StatusCode and Headers are not checked, so a reply with
        /// status -1 and data set is not bad.
        /// </summary>
        public bool IsBad { get => Data == null; }
        public IList<IResponseHeader> Headers
        {
            get => headers;
            set => headers = value;
        }
        #endregion
    }
}
