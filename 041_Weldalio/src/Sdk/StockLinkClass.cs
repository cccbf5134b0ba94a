using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The link table (underlying to options, A to H shares, ...): each section of the program's
    /// StockLink.ini, read once and kept as its key/value pairs in file order, until RequestStockLink
    /// reads it again.
    /// </summary>
    public class StockLinkClass : IStockLink
    {
        public static readonly StockLinkClass instance = new StockLinkClass();

        private readonly string stockLinkPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\internal\StockLink.ini");

        private IniDictionary sections;

        public static StockLinkClass get_instance() => instance;

        public static StockLinkClass GetInstance() => instance;

        /// <summary>A section's pairs; empty when the file or the section is missing.</summary>
        public List<KeyValuePair<string, string>> GetStockLink(string section_name)
        {
            var all = sections;
            if (all == null || all.Count == 0)
            {
                sections = all = WeldalioHelper.ParseIniFile(stockLinkPath, WeldalioHelper.ParseIniFlag.TrimValue);
            }
            return all.TryGetValue(section_name, out var section) ? section.ToList() : new List<KeyValuePair<string, string>>();
        }

        public Task<List<KeyValuePair<string, string>>> GetStockLinkAsync(string section_name)
        {
            return Task.Run(() => GetStockLink(section_name));
        }

        /// <summary>
        /// The other side of a GDR pair in a link section whose keys are the Shanghai A codes (16) and whose values the
        /// London GDR codes ("parent market id:code" or the code alone): an A share's GDR, or a GDR's A share. False, and
        /// linked left as it was, when the section holds no pair of the security.
        /// </summary>
        public bool GetGDRLinkedSecurity(string section_name, Security security, ref Security linked)
        {
            if (Security.IsNullOrBad(security))
                return false;
            var code = security.Code.ToString();
            var is_a_share = security.Market.IsOneOfShanghaiShenzhenStockA();
            foreach (var pair in GetStockLink(section_name))
            {
                var gdr_code = pair.Value.Split(':').Last();
                if (is_a_share ? pair.Key != code : gdr_code != code)
                    continue;
                linked = is_a_share ? new Security(Markets.UKQBYG, gdr_code) : new Security(Markets.USHA, pair.Key);
                return true;
            }
            return false;
        }

        /// <summary>Drops the table read so far and reads the file again; true when it holds a section.</summary>
        public Task<bool> RequestStockLink()
        {
            sections = null;
            return Task.Run(() => { GetStockLink(string.Empty); return sections != null && sections.Count > 0; });
        }
    }
}
