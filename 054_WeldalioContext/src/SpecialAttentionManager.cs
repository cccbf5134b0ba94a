/*
 * Keeps the special-attention securities in SecurityLocalConfig.SecurityLocal, reading its
 * LocalSecurityList directly and writing through its XML methods. Add and remove first filter
 * against the current list, so present securities are not written again and absent ones are not
 * deleted. Its IUserDefinedBlock.Block is Blocks.bad.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Util;

using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context
{
    internal class SpecialAttentionManager : Singleton<SpecialAttentionManager>, ISpecialAttentionManager
    {
        public SpecialAttentionManager()
        {
            SecurityGroup = new UserDefinedSecurityGroup(GetSecurities);
        }

        private static SecurityLocalConfig _securityLocalConfig => SecurityLocalConfig.SecurityLocal;

        #region IUserDefinedBlock
        Block IUserDefinedBlock.Block => Blocks.bad;

        public IReadOnlySecurityGroup SecurityGroup { get; private set; }

        public event System.Action SecurityListChanged;

        public List<Security> GetSecurities()
        {
            return SecurityLocalConfig.SecurityLocal.LocalSecurityList;
        }

        #endregion

        #region ISpecialAttentionManager
        public IReadOnlyList<Security> AttentionSecurities => _securityLocalConfig.LocalSecurityList;

        /// <summary>
        /// Handlers are attached to the config's own event, so notifications come straight from
        /// SecurityLocalConfig.
        /// </summary>
        public event AttentionChangedEvent AttentionChanged
        {
            add { _securityLocalConfig.AttentionChanged += value; }
            remove { _securityLocalConfig.AttentionChanged -= value; }
        }

        public void AddSecurities(IEnumerable<Security> securities)
        {
            // Membership uses Contains, that is Security equality. Repeats within the input all
            // pass the filter, since the list is checked before the write. WriteToXml is called
            // even when nothing is left.
            var toAdd = securities.Where(security => !HasAttention(security)).ToList();
            _securityLocalConfig.WriteToXml(toAdd);
        }

        public void ClearAllAttention()
        {
            // The live list is passed in, but RemoveSecurities copies the matches with ToList
            // before DeleteFromXml runs.
            RemoveSecurities(AttentionSecurities);
        }

        public bool HasAttention(Security security)
        {
            return AttentionSecurities.Contains(security);
        }

        public void RemoveSecurities(IEnumerable<Security> securities)
        {
            var toRemove = securities.Where(security => HasAttention(security)).ToList();

            if (toRemove.Any())
            {
                _securityLocalConfig.DeleteFromXml(toRemove);
            }
        }

        #endregion
    }
}
