/*
 * Holds one real-time quote request: the securities to dispatch and the quote fields wanted for
 * them. Both are plain get/set properties with no checks and stay null until assigned.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Core.DataModel.Cache
{
    public class RealTimeDispatchInfo
    {
        private IEnumerable<Security> _securities;
        private IEnumerable<QuoteField> _reqfields;

        /// <summary>
        /// 取得或设置实时行情定制内容
        /// </summary>
        public IEnumerable<Security> Securities
        {
            get { return _securities; }
            set { _securities = value; }
        }

        /// <summary>
        /// 取得或设置关注的行情字段
        /// </summary>
        public IEnumerable<QuoteField> Reqfields
        {
            get { return _reqfields; }
            set { _reqfields = value; }
        }
    }
}
