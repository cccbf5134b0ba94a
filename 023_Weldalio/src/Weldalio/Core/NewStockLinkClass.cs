/*
 * Loads link definitions from an INI file beside the application and resolves them into security
 * pairs. A lazily created shared instance holds the parsed INI. GetStockLink or
 * RequestNewStockLink must run before GetStockLinkRelation, which otherwise returns an empty map.
 * Resolution reads one section, groups the linked codes by market id, fetches securities per
 * market and then replaces each placeholder value with the fetched security whose code matches.
 */
namespace Weldalio.Core;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;

public class NewStockLinkClass
{
    private static NewStockLinkClass? _instance = null;

    private static readonly object _instanceLocker = new();

    public static NewStockLinkClass Instance
    {
        get
        {
            if (_instance == null)
            {
                // The second null check inside the lock stops two threads that both saw null from
                // building two instances.
                lock (_instanceLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new NewStockLinkClass();
                    }
                }
            }

            return _instance;
        }
    }

    private readonly string linkFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.Text366());

    private IniDictionary? linkIni = null;

    public NewStockLinkClass()
    {
    }

    public async Task<Dictionary<Security, Security>> GetStockLinkRelation(string section_name, Market keymarket)
    {
        Dictionary<Security, Security> musers = new Dictionary<Security, Security>();
        // A missing INI or a missing section falls through and returns the empty map.
        if (this.linkIni != null && this.linkIni.TryGetValue(section_name, out IniSection? link))
        {
            Dictionary<string, List<string>> linkByMarket = new Dictionary<string, List<string>>();
            //由键和值
            foreach (var (skey, svalue) in link)
            {
                //依键键分
                string[] link_by_pair = svalue.Split(':');
                //取前面
                string market = link_by_pair.First();
                //取后面
                string code = link_by_pair.Last();
                //键已经在，不处理
                if (!linkByMarket.ContainsKey(market))
                {
                    linkByMarket[market] = new List<string>();
                }

                //添加相应的key，通过市场分类
                linkByMarket[market].Add(code);
                // The key is parsed against keymarket. A repeated key keeps only its last value,
                // and the value is a placeholder carrying just the code.
                musers[Security.FromString(keymarket, skey)] = new Security(StringTable.Text416(), code);
            }

            //建立通过市场归档的嶺接治
            List<Security> user_securities = new List<Security>();
            foreach (string mid in linkByMarket.Keys)
            {
                if (linkByMarket[mid].Count > 0)
                {
                    user_securities
                        .AddRange(await SecuritiesExtention
                            .GetSecuritiesByParentMarketID(Convert.ToUInt16(mid), linkByMarket[mid],
                                StringTable.Text64()));
                }
            }

            // Values are matched only by code string. Any code with no fetched match becomes null,
            // and Merge skips such entries.
            for (int i = 0; i < musers.Count; i++)
            {
                //仅返回代码，在用更具代码，找市场
                musers[musers.Keys.ElementAt(i)] =
                    user_securities.FirstOrDefault(it => it.Code.ToString().Equals(musers.Values.ElementAt(i).Code.ToString()));
            }
        }

        return musers;
    }

    public async Task RequestNewStockLink()
    {
        // Clearing the cache forces GetStockLink to re-read the file.
        linkIni = null;
        await GetStockLink();
    }

    public async Task GetStockLink()
    {
        // The file is parsed only when nothing is loaded or the loaded data is empty.
        if (this.linkIni == null || this.linkIni.Count == 0)
        {
            this.linkIni = new IniDictionary();
            string strpath = this.linkFilePath;
            this.linkIni = WeldalioHelper.ParseIniFile(strpath, WeldalioHelper.ParseIniFlag.ReadFromFile);
            strpath = null;
        }

        // The graph init runs on every call, even when the INI was already cached.
        await NewUndirectedGraph.Instance.Init();
    }
}
