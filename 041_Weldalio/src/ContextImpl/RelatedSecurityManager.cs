/*
 * Answers related-security lookups by passing the security to the NewUndirectedGraph singleton's
 * Query, adding no filtering of its own.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Util;
using System.Collections.Generic;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 相关股票查询
    /// </summary>
    class RelatedSecurityManager : Singleton<RelatedSecurityManager>, IRelatedSecurityManager
    {
        public IEnumerable<Weldalio.Core.Security> GetRelatedSecurity(Weldalio.Core.Security security)
        {
            return NewUndirectedGraph.Instance.Query(security);
        }
    }
}
