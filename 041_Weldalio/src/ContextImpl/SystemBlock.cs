/*
 * Models a system block as a Block paired with a membership group. SystemBlock only builds the
 * group. SystemBlockSecurityGroup answers Contains with the supplied predicate or, when none is
 * given, with the static SecurityToBlock mapping. It builds its member list from the mapping's
 * entries and caches that list after the first call; Count and TryGetSecurity both read from it.
 */
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection.Metadata.Ecma335;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Weldalio.ContextImpl
{
    class SystemBlock : ISystemBlock
    {
        public SystemBlock(Block block, SecurityBlongToChecker checker)
        {
            Block = block;
            SecurityGroup = new SystemBlockSecurityGroup(block, checker);
        }

        public Block Block { get; private set; }
        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
    }

    public class SystemBlockSecurityGroup : IReadOnlySecurityGroup
    {
        /// <summary>
        /// Optional predicate; when it is null, Contains falls back to SecurityToBlock for this
        /// block.
        /// </summary>
        SecurityBlongToChecker _checker;
        /// <summary>
        /// Filled by the first GetSecurities call and reused afterwards, so later changes to the
        /// mapping are not reflected.
        /// </summary>
        IReadOnlyList<Security> _securities = null;
        public SystemBlockSecurityGroup(Block block, SecurityBlongToChecker checker)
        {
            _checker = checker;
            Block = block;
        }

        public SystemBlockSecurityGroup()
        { }

        public bool Contains(Security security)
        {
            if (_checker != null)
            {
                return _checker(security);
            }
            return SecurityToBlock.instance.IsSecurity(security, Block);
        }

        public Task<bool> ContainsAsync(Security security)
        {
            // Runs the synchronous check on the thread pool.
            return Task.Run(() => Contains(security));
        }

        public IReadOnlyList<Security> GetSecurities()
        {
            if (_securities != null)
            {
                return _securities;
            }

            var securities = new List<Security>();
            // Only entries marked WildCardsType.Security name concrete securities and are listed.
            // Other entry kinds are skipped, so Count covers only these listed securities.
            var infos = SecurityToBlock.instance.GetBlockRegexs(Block);
            foreach (var kv in infos)
            {
                foreach (var info in kv.Value)
                {
                    if (info.WildCards == SecurityToBlock.WildCardsType.Security)
                    {
                        securities.Add(Security.FromString(kv.Key, info.RegexString));
                    }
                }
            }
            _securities = securities;
            return securities;
        }

        public Block Block { get; private set; }

        /// <summary>
        /// The first use triggers the listing and caching.
        /// </summary>
        public int Count => GetSecurities().Count;

        /// <summary>
        /// A system block is a root group: it has no parent group.
        /// </summary>
        public IReadOnlySecurityGroup Parent => null;

        /// <summary>
        /// Scans the cached list in order and matches with SecurityGroupCode.Is. When nothing
        /// matches, security is null and false is returned.
        /// </summary>
        public bool TryGetSecurity(uint code, out Security security)
        {
            security = System.Linq.Enumerable.FirstOrDefault(GetSecurities(), item => SecurityGroupCode.Is(item, code));
            return security != null;
        }
    }


}
