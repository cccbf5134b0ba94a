using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The futures main contracts: the securities of the quotes server's 期货主力 block, asked for
    /// once and kept. A contract's variety is its code without the month digits ("rb2405" is "rb"),
    /// so a variety's main contract stands for its other months and its 9999 continuous code.
    /// </summary>
    public class MainContractClass
    {
        private static readonly MainContractClass instance = new MainContractClass();

        private List<Security> mainContracts;

        private Task<List<Security>> loading;

        private Dictionary<string, List<string>> industryVarieties = new Dictionary<string, List<string>>();

        private List<string> industries = new List<string>();

        public static MainContractClass Getinstance() => instance;

        /// <summary>The main contracts as the block gives them now, which also replaces the kept ones.</summary>
        public async Task<List<Security>> GetLastestMainContractSecutiryByBlock()
        {
            var args = new SortArgs(0, 0, SortOrder.Descend, (Field)QuoteFields.full_code);
            var reply = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.future_main_force.id, args), args);
            mainContracts = reply.securities?.ToList() ?? new List<Security>();
            return mainContracts;
        }

        /// <summary>The kept main contracts; the first call asks for them.</summary>
        public Task<List<Security>> GetCacheMainContractSecutiry()
        {
            if (mainContracts != null)
            {
                return Task.FromResult(mainContracts);
            }
            return loading ?? (loading = GetLastestMainContractSecutiryByBlock());
        }

        /// <summary>The main contract of the security's variety; BadSecurity until the contracts have come or when none matches.</summary>
        public Security GetMainSecurity(Security security)
        {
            var contracts = KeptContracts();
            if (Security.IsNullOrBad(security) || contracts == null)
            {
                return Security.BadSecurity;
            }
            string variety = GetQuoteVarietyCode(security.Code.ToString());
            return contracts.FirstOrDefault(x => GetQuoteVarietyCode(x.Code.ToString()) == variety) ?? Security.BadSecurity;
        }

        public bool IsMainContract(Security security)
        {
            var contracts = KeptContracts();
            return !Security.IsNullOrBad(security) && contracts != null && contracts.Contains(security);
        }

        /// <summary>The variety of a contract code: the code without its digits.</summary>
        public string GetQuoteVarietyCode(string code)
        {
            return Regex.Replace(code ?? string.Empty, "[0-9]", string.Empty);
        }

        /// <summary>
        /// The futures industries and the varieties of each (industry name to variety codes), from the
        /// quote-tab config (UrlType.IndustryUrl: {"code":0,"msg":...,"data":{industry:[variety,...],...}},
        /// the futures gateway's envelope). Asked for until a reply has come, then kept.
        /// </summary>
        public async Task<Dictionary<string, List<string>>> GetMainIndustryToVarietyAsync()
        {
            if (industries.Count == 0)
            {
                string text = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.IndustryUrl));
                ReadIndustries(text);
            }
            return industryVarieties;
        }

        /// <summary>The industry names in the reply's order; empty until GetMainIndustryToVarietyAsync has had a reply.</summary>
        public List<string> GetMainIndustryInfo()
        {
            return industries;
        }

        internal void ReadIndustries(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            try
            {
                JObject reply = JObject.Parse(text);
                if (reply["code"]?.ToString() != "0" || !(reply["data"] is JObject data))
                {
                    LogHelper.Quote.LogError($"Request futures industries error, code: {reply["code"]}, msg: {reply["msg"]}");
                    return;
                }
                industryVarieties = data.ToObject<Dictionary<string, List<string>>>();
                industries = data.Properties().Select(x => x.Name).ToList();
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                LogHelper.Quote.LogError($"Request futures industries: unreadable reply: {ex.Message}");
            }
        }

        private List<Security> KeptContracts()
        {
            if (mainContracts == null)
            {
                GetCacheMainContractSecutiry();
            }
            return mainContracts;
        }
    }
}
