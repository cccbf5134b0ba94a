/*
 * Attribute pairing a capital code with a settlement field name, both set only by the constructor;
 * AttributeTargets.All lets it mark any code element.
 */
using Weldalio.Bratenor;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using Newtonsoft.Json;
using System;

namespace Weldalio.Sdk
{
    [AttributeUsage(AttributeTargets.All)]
    public class SettlementDescriptorAttribute : Attribute
    {
        public string CapitalCode { private set; get; }

        public string SettleFieldName { private set; get; }
        public SettlementDescriptorAttribute(string capitalCode, string settleFieldName)
        {
            this.CapitalCode = capitalCode;
            this.SettleFieldName = settleFieldName;
        }
    }
}
