/*
 * Exposes block dy_index_bk as a system block, with a security group settable only within this
 * class.
 */
using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    class RegionIndexManager : Singleton<RegionIndexManager>, IRegionIndexManager
    {
        public Core.Block Block => Blocks.dy_index_bk;

        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
    }
}
