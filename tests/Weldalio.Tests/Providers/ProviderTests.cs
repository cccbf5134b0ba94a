using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataAccess.Context;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Plugin;
using Xunit;

namespace Weldalio.Tests.Providers
{
    /// <summary>
    /// The provider plug-ins as the accessor loads them: each loader registers its providers on the
    /// accessor, and they read the replies that the test's HTTP provider hands back.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>An interface whose properties keep what is set on them.</summary>
        public class Bag : DispatchProxy
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            protected override object Invoke(MethodInfo method, object[] args)
            {
                var name = method.Name.Substring(4);
                if (method.Name.StartsWith("set_")) { _values[name] = args[0]; return null; }
                if (method.Name.StartsWith("get_")) return _values.TryGetValue(name, out var value) ? value : null;
                throw new NotSupportedException(method.Name);
            }
        }

        private static T Make<T>(Action<T> set = null) where T : class
        {
            var value = DispatchProxy.Create<T, Bag>();
            set?.Invoke(value);
            return value;
        }

        private sealed class Http : IHttpProvider
        {
            public string Reply, Url, Cookie, Body;
            public HttpContent Content;
            public Dictionary<string, string> Head;
            public Task<string> HttpGetStringAsync(string url, Dictionary<string, string> head) { Url = url; Head = head; return Task.FromResult(Reply); }
            public async Task<string> HttpPostStringAsync(string url, HttpContent content, string cookie, Dictionary<string, string> head = null)
            {
                Url = url; Content = content; Cookie = cookie; Head = head; Body = await content.ReadAsStringAsync();
                return Reply;
            }
            public Task<string> HttpGetStringAsync(string url, string cookie, Dictionary<string, string> head = null) => throw new NotSupportedException();
        }

        /// <summary>The accessor's JSON tool reads through the program's JsonHelper.</summary>
        private sealed class Json : IJsonProvider
        {
            public T Deserialize<T>(string resp) => Weldalio.Core.Helpers.JsonHelper.NewDeserializeObjectByString<T>(resp);
        }

        private static (IDataAccessor, Http) Accessor(IPluginLoader loader)
        {
            var http = new Http();
            var providers = Make<IDataProviders>(p => p.HttpProvider = http);
            var accessor = DispatchProxy.Create<IDataAccessor, AccessorProxy>();
            ((AccessorProxy)(object)accessor).Set(providers, Make<IContextProvider>(c => { c.Cookie = "session=1"; c.AppFlag = "pc"; }));
            loader.Run(accessor);
            return (accessor, http);
        }

        public class AccessorProxy : DispatchProxy
        {
            private IDataProviders _providers; private IContextProvider _context;
            public void Set(IDataProviders providers, IContextProvider context) { _providers = providers; _context = context; }
            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "get_DataProviders" => _providers,
                "get_ContextProvider" => _context,
                "get_ToolsProviders" => new Tools(),
                _ => throw new NotSupportedException(method.Name),
            };
            private sealed class Tools : IToolsProviders
            {
                public IJsonProvider JsonProvider => new Json();
                public IDataCovertProvider CovertProvider => null;
            }
        }

        [Fact]
        public async Task HeatMapReplyIsReadIntoTheIndustryData()
        {
            var (accessor, http) = Accessor(new Weldalio.Provider.HeatMap.CloudMapLoader());
            var provider = accessor.DataProviders.QueryCloudMapProvider;
            var query = Make<IQueryCloudMapParameters>(q => q.AppVersion = "9.1");

            http.Reply = "{\"status_code\":0,\"data\":{\"indicators\":[\"zdf\",\"cje\"],\"data\":[]}}";
            var ok = await provider.QueryCloudMapInfoAsync(query);
            Assert.Equal(BussinessResponseCode.Success, ok.ErrorCode);
            Assert.Equal(new[] { "zdf", "cje" }, ok.Data.Indicators);
            Assert.Equal("session=1", http.Cookie);
            Assert.Equal("cloud-map-weldalio-9.1", http.Head["User-Agent"]);
            Assert.Equal("{}", http.Body);

            // a refusing status keeps the service's message; a broken body is a JSON failure
            http.Reply = "{\"status_code\":3,\"status_msg\":\"busy\"}";
            var refused = await provider.QueryCloudMapInfoAsync(query);
            Assert.Equal((BussinessResponseCode.Fail, "busy"), (refused.ErrorCode, refused.ErrorMsg));
            Assert.Null(refused.Data);
            http.Reply = "{broken";
            var broken = await provider.QueryCloudMapInfoAsync(query);
            Assert.Equal(BussinessResponseCode.Fail, broken.ErrorCode);
            Assert.StartsWith("JsonException", broken.ErrorMsg);
        }

        [Fact]
        public async Task TelsatixRepliesMapToTheirCodes()
        {
            var (accessor, http) = Accessor(new Weldalio.Provider.TelsatixCommon.TelsatixProvider());
            var provider = accessor.DataProviders.TelsatixDataProvider;
            var query = new RequestSpecificDataModel { PageInfo = new SpecificPageInfo() };

            http.Reply = "{\"status_code\":0,\"data\":{\"indexes\":[{\"index_id\":\"zdf\",\"value_type\":\"double\"}],\"data\":[{\"code\":\"USHA:600000\",\"data\":[{\"idx\":0,\"value\":1.5}]}],\"total\":1}}";
            var ok = await provider.RequestTelsatixSpecificDataAsync(query);
            Assert.Equal(BussinessResponseCode.Success, ok.ErrorCode);
            Assert.Equal("zdf", ok.Data.Indexes.Single().IndexId);
            Assert.Equal("1.5", ok.Data.Data.Single().Data.Single().Value);
            Assert.Contains("\"page_info\"", http.Body);
            Assert.Equal("pc", http.Content.Headers.GetValues("Platform").Single());
            Assert.Equal("PC", http.Content.Headers.GetValues("Source-Id").Single());

            // the caller's source id stands; a refusing status keeps the data and message
            http.Reply = "{\"status_code\":2,\"status_msg\":\"no right\",\"data\":{\"total\":0}}";
            var refused = await provider.RequestTelsatixSpecificDataAsync(query, null, new Dictionary<string, string> { ["Source-Id"] = "MCP" });
            Assert.Equal((BussinessResponseCode.ParseError, "no right"), (refused.ErrorCode, refused.ErrorMsg));
            Assert.NotNull(refused.Data);
            Assert.Equal("MCP", http.Content.Headers.GetValues("Source-Id").Single());

            http.Reply = "";
            Assert.Equal(BussinessResponseCode.NetWorkError, (await provider.RequestTelsatixIntervalDataAsync(new RequestIntervalDataModel())).ErrorCode);
            http.Reply = "{broken";
            Assert.Equal(BussinessResponseCode.SerializeError, (await provider.RequestTelsatixIntervalDataAsync(new RequestIntervalDataModel())).ErrorCode);
        }

        [Fact]
        public async Task LimitUpCountsAreReadFromNumbersAndText()
        {
            var (accessor, http) = Accessor(new Weldalio.Provider.NewsFlash.NewsFlashLoader());
            var provider = accessor.DataProviders.QueryLimitUpperProvider;
            var query = Make<IQueryLimitUpperParameters>(q => { q.Date = new DateTimeOffset(2021, 3, 5, 0, 0, 0, TimeSpan.Zero); q.Filter = new List<string> { "st", "new" }; });

            http.Reply = "{\"status_code\":0,\"status_msg\":\"ok\",\"data\":{\"limit_up_count\":{\"today\":{\"num\":52,\"open_num\":\"7\",\"rate\":\"0.8\"},\"yesterday\":{\"num\":40}},\"limit_down_count\":{\"today\":{\"num\":3}}}}";
            var reply = await provider.QueryLimitUpperInfoAsync(query);
            Assert.EndsWith("?date=20210305&filter=st,new", http.Url);
            Assert.Equal("session=1", http.Head["Cookie"]);
            Assert.Equal("ok", reply.ErrorMsg);
            var today = reply.Data.LimitUpInfo.Today;
            Assert.Equal((52.0, 7.0, 0.8), (today.ToLimitPriceCount, today.FaledLimitCount, today.lockingRate));
            Assert.True(double.IsNaN(today.HistoryLimitPriceCount));
            Assert.Equal(40.0, reply.Data.LimitUpInfo.Yesterday.ToLimitPriceCount);
            Assert.Equal(3.0, reply.Data.LimitDownInfo.Today.ToLimitPriceCount);

            http.Reply = null;
            Assert.Equal(BussinessResponseCode.HttpContentIsNullError, (await provider.QueryLimitUpperInfoAsync(query)).ErrorCode);
            http.Reply = "[1";
            Assert.Equal(BussinessResponseCode.ClientParseMessageError, (await provider.QueryLimitUpperInfoAsync(query)).ErrorCode);
        }

        [Fact]
        public async Task NewsFlashesCarryTheirParsedSecurities()
        {
            var (accessor, http) = Accessor(new Weldalio.Provider.NewsFlash.NewsFlashLoader());
            var provider = accessor.DataProviders.QueryNewsProvider;
            var query = Make<IQueryNewsFlashParameters>(q => q.TradeTime = new DateTimeOffset(2024, 1, 2, 9, 30, 0, TimeSpan.Zero));

            http.Reply = "{\"Result\":[{\"Id\":\"n1\",\"Titile\":\"up\",\"StockList\":\"600000.USHA:PF,bad\"},{\"Id\":\"n2\"}]}";
            var reply = await provider.QueryNewsFlash(query);
            Assert.EndsWith("?date=20240102&stock_suffix=number", http.Url);
            Assert.Equal("pc", http.Head["App-Platform"]);
            Assert.Equal(new[] { "n1", "n2" }, reply.Infos.Select(i => i.Id));
            var securities = reply.Infos[0].SecurityInfoList.Select(s => s.Security).ToList();
            Assert.Equal(2, securities.Count);
            Assert.True(securities[0].Equals(Security.FromString("USHA600000")));
            Assert.Same(Security.BadSecurity, securities[1]);
            Assert.Null(reply.Infos[1].SecurityInfoList);

            http.Reply = "";
            Assert.Equal(BussinessResponseCode.CommunicationError, (await provider.QueryNewsFlash(query)).ErrorCode);
            http.Reply = "null";
            Assert.Equal(BussinessResponseCode.ParsingError, (await provider.QueryNewsFlash(query)).ErrorCode);
        }
    }
}
