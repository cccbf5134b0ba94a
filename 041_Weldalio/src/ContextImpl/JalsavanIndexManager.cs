using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// SecurityGroup is never assigned here, so it stays null.
    /// </summary>
    class JalsavanIndexManager : Singleton<JalsavanIndexManager>, IJalsavanIndexManager
    {
        //指数属性对应的板块( Index.BK )
        public Core.Block Block => Blocks.jalsavan_hszs_bk;

        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
    }
}
