/*
 * Exposes block gn_index_bk as a system block, with a security group settable only within this
 * class.
 */
using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    class ConceptManager : Singleton<ConceptManager>, IConceptManager
    {
        public Core.Block Block => Blocks.gn_index_bk;

        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
    }
}
