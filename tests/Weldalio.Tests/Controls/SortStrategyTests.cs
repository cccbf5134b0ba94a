using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Table;
using SortArgs = Weldalio.Table.SortArgs;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// The recent-securities table: the serial-number column keeps the recent list's order, any other
    /// column is sorted by the server and what the server leaves out follows.
    /// </summary>
    [Collection("TableServiceProvider")]
    public class SortStrategyTests
    {
        /// <summary>A context that hands out the given services by type (null for the others).</summary>
        private class Services : RealProxy
        {
            private readonly Dictionary<Type, object> _services;
            public Services(Dictionary<Type, object> services) : base(typeof(IWeldalioContext)) => _services = services;
            public IWeldalioContext Object => (IWeldalioContext)GetTransparentProxy();
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                _services.TryGetValue(((System.Reflection.MethodInfo)call.MethodBase).ReturnType, out object service);
                return new ReturnMessage(service, null, 0, call.LogicalCallContext, call);
            }
        }


        private static List<Security> Securities(params string[] codes) =>
            codes.Select(code => Security.FromString("USHA" + code)).ToList();

        private static readonly List<Security> Recent = Securities("600000", "600001", "600002", "600003");

        public SortStrategyTests()
        {
            var selfStock = new Answering<ISelfStockInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["GetRecentSecurities"] = _ => new List<Security>(Recent),
            });
            TableServiceProvider.Instance.InitConvert(null, null, null, selfStock.Object);
        }

        [Fact]
        public async Task TheSerialColumnPagesTheRecentListInItsOrder()
        {
            var result = await new RecentStockSortStrategy().GetSecuritiesAsync(null,
                new SortArgs(1, 2, SortOrder.Descending, QuoteFields.zero), null, null, null, null);

            Assert.Equal(Securities("600001", "600002"), result.ListSecurities);
            Assert.Equal(4, result.TotalCount);
        }

        [Fact]
        public async Task AnotherColumnIsSortedByTheServerAndWhatItLeavesOutFollows()
        {
            ISecuritySortArg asked = null;
            var server = new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["SecuriteisSortedAsync"] = args =>
                {
                    asked = (ISecuritySortArg)args[1];
                    return Task.FromResult(new TableSortedResult { TotalCount = 2, Securities = Securities("600003", "600001") });
                },
            });

            var result = await new RecentStockSortStrategy().GetSecuritiesAsync(null,
                new SortArgs(0, 3, SortOrder.Descending, QuoteFields.latest), null, null, null,
                Requests.Of(server.Object));

            // the whole list is asked for, and the page is cut here
            Assert.Equal((0, 0, SortOrder.Descending), (asked.Begin, asked.Count, asked.Order));
            Assert.Equal(Securities("600003", "600001", "600000"), result.ListSecurities);
            Assert.Equal(4, result.TotalCount);
        }

        [Fact]
        public async Task TheMarkSortPutsNumberMarkedSecuritiesFirstLowestNumberFirst()
        {
            var marks = new Dictionary<Security, NumberMark>
            {
                [Security.FromString("USHA600002")] = new NumberMark(1),
                [Security.FromString("USHA600003")] = new NumberMark(0),
            };
            var markManager = new Answering<IMarkManager>(new Dictionary<string, Func<object[], object>>
            {
                ["GetNumberMarkInfo"] = args => marks.TryGetValue((Security)args[0], out var mark) ? mark : null,
                ["GetColorMarkInfo"] = _ => null,
                ["get_ValidateColorMarks"] = _ => null,
            });
            var before = TableServiceProvider.Instance.WeldalioContext;
            TableServiceProvider.Instance.WeldalioContext =
                new Services(new Dictionary<Type, object> { [typeof(IMarkManager)] = markManager.Object }).Object;
            try
            {
                var result = await new RecentStockSortStrategy().GetSecuritiesAsync(null,
                    new SortArgs(0, 3, SortOrder.Descending, QuoteFields.NumberMarkSort), null, null, null, null);

                // no request: the marked ones lead, the others keep the recent list's order
                Assert.Equal(Securities("600003", "600002", "600000"), result.ListSecurities);
                Assert.Equal(4, result.TotalCount);
            }
            finally
            {
                TableServiceProvider.Instance.WeldalioContext = before;
            }
        }
    }
}
