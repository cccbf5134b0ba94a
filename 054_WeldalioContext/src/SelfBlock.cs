/*
 * Wraps one block, identified by Block.id, over BlockStockManager.current. Each list change,
 * reorder and rename is forwarded with that id, and the security group reads the current list
 * through GetSecurities. SecurityListChanged is raised only when NotifySecurityListChanged is
 * called.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context
{
    internal class SelfBlock : ISelfBlock, IUserDefinedBlock
    {
        public SelfBlock(Block block)
        {
            Block = block;
            SecurityGroup = new UserDefinedSecurityGroup(GetSecurities);
        }

        /// <summary>
        /// Read on each use, so operations go to the current manager.
        /// </summary>
        private static BlockStockManager _blockStock => BlockStockManager.current;

        public Block Block { get; private set; }
        public IReadOnlySecurityGroup SecurityGroup { get; private set; }

        /// <summary>
        /// Read through a static lookup and written through the current manager instance.
        /// </summary>
        public string BlockName
        {
            get => BlockStockManager.GetBlockName(Block.id);
            set => _blockStock.UpdateNameToBlock(Block.id, value);
        }

        public event Action SecurityListChanged;

        /// <summary>
        /// Sequences are copied with ToList before being passed on; a null argument makes ToList
        /// throw ArgumentNullException.
        /// </summary>
        public void UpdateSecurities(IEnumerable<Security> securities)
        {
            _blockStock.UpdateSecuriesToBlock(Block.id, securities.ToList());
        }

        public void AddSecurities(IEnumerable<Security> securities)
        {
            _blockStock.AddSecurityToBlock(Block.id, securities.ToList());
        }
        public void AddSecurity(Security security)
        {
            AddSecurities(new List<Security> { security });
        }

        public void DeleteSecurities(IEnumerable<Security> securities)
        {
            _blockStock.DelSecurityToBlock(Block.id, securities.ToList());
        }
        public void DeleteSecurity(Security security)
        {
            DeleteSecurities(new List<Security> { security });
        }

        public void MoveSecuritiesToTop(IEnumerable<Security> securities)
        {
            _blockStock.ChangeSecuritiesToTop(Block.id, securities.ToList());
        }

        public void MoveSecuritiesToBottom(IEnumerable<Security> securities)
        {
            _blockStock.ChangeSecuritiesToDown(Block.id, securities.ToList());
        }

        /// <summary>
        /// BlockStockManager takes the reference security before the one being moved, so the
        /// arguments are in the reverse order of this method's parameters.
        /// </summary>
        public void MoveSecuritiesAfter(Security security, Security refSecurity)
        {
            _blockStock.MoveSecurityAfter(Block.id, refSecurity, security);
        }
        public void MoveSecuritiesBefore(Security security, Security refSecurity)
        {
            _blockStock.MoveSecurityBefore(Block.id, refSecurity, security);
        }
        public void MoveSecuritiesAfter(IEnumerable<Security> securities, Security refSecurity)
        {
            _blockStock.MoveSecuritiesAfter(Block.id, refSecurity, securities.ToList());
        }
        public void MoveSecuritiesBefore(IEnumerable<Security> securities, Security refSecurity)
        {
            _blockStock.MoveSecuritiesBefore(Block.id, refSecurity, securities.ToList());
        }

        public List<Security> GetSecurities()
        {
            return _blockStock.GetBlockSecurities(Block.id);
        }

        /// <summary>
        /// Lets code outside the block raise SecurityListChanged for subscribers.
        /// </summary>
        public void NotifySecurityListChanged()
        {
            SecurityListChanged?.Invoke();
        }
    }
}
