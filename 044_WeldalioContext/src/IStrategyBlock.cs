/*
 * A strategy block is a user-defined block that also carries a settable name, strategy text and
 * lock flag, plus two calls that take a sequence of securities: one to update, one to add.
 */
#nullable enable
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context
{
    public interface IStrategyBlock : IUserDefinedBlock
    {
        public string Name
        {
            get;set;
        }
        public string Strategy
        {
            get;
            set;
        }

        public bool IsLocked
        {
            get;
            set;
        }

        public void UpdateSecurities(IEnumerable<Security> securities);

        public void AddSecurities(IEnumerable<Security> securities);
    }
}
#nullable restore
