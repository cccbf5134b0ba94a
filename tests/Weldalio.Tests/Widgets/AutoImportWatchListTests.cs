using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.AutoImportWatchList;
using Weldalio.Widgets.B2B;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The B2B watch-list import's lists (034 AutoDataSource, which AutoAndManualImportSecurityWidget shows):
    /// each request takes the other programs' watch lists from the product's reader and replaces the last ones.
    /// </summary>
    public class AutoImportWatchListTests
    {
        [Fact]
        public async Task Each_request_replaces_the_lists_with_what_the_products_reader_finds_and_tells_the_view()
        {
            var found = new List<AutoImportSecurityData> { new AutoImportSecurityData("ProgramA", "user1", new ObservableCollection<Security>()) };
            var saved = ProgramsUsersSecuritiesDataSource.GetDataFunc;
            ProgramsUsersSecuritiesDataSource.GetDataFunc = () => Task.FromResult<IEnumerable<AutoImportSecurityData>>(found.ToList());
            try
            {
                var source = new AutoDataSource();
                var changed = new List<string>();
                source.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
                await source.RequestData();
                var first = source.AutoImportDatas;
                Assert.Equal(new[] { "ProgramA" }, first.Select(d => d.ProgramName));

                found.Add(new AutoImportSecurityData("ProgramB", "user2", new ObservableCollection<Security>()));
                await source.RequestData();
                Assert.Equal(new[] { "ProgramA", "ProgramB" }, source.AutoImportDatas.Select(d => d.ProgramName));
                Assert.NotSame(first, source.AutoImportDatas);
                Assert.Equal(new[] { nameof(AutoDataSource.AutoImportDatas), nameof(AutoDataSource.AutoImportDatas) }, changed);
            }
            finally
            {
                ProgramsUsersSecuritiesDataSource.GetDataFunc = saved;
            }
        }
    }
}
