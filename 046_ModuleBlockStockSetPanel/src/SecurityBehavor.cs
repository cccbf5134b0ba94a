/*
 * Pairs a Security with an isAdd flag, both set by its constructor.
 */
using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.BlockStockSetPanel
{
    public class SecurityBehavor
    {
        public Security code;
        public bool isAdd = true;
        public SecurityBehavor(Security security,bool isAdd)
        {
            this.isAdd = isAdd;
            code = security;
        }
    }
}
