/*
 * Strategy block membership keyed by Guid: test one security, add or remove collections, and read
 * or set a block's whole set of securities.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IStrategyBlockSecuritiesSetable
    {
        bool IsInBlock(Guid blockid, Security security);
        bool AddSecurityToBlock(Guid blockid, ICollection<Security> codes);
        bool RemoveSecuritiesFromBlock(Guid blockid, ICollection<Security> codes);
        ICollection<Security> GetSecurities(Guid blockid);
        void SetSecurities(Guid blockid, ICollection<Security> securities);
    }
}
