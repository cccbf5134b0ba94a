/*
 * Exposes block dp_fx_bk as a system block, with a security group settable only within this class.
 */
using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    class WindDirectionManager : Singleton<WindDirectionManager>, IWindDirectionManager
    {
        public Core.Block Block => Blocks.dp_fx_bk;

        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
    }
}
