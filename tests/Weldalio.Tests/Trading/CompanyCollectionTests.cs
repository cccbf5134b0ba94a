using System.Linq;
using Flight.Base;
using Flight.Company;
using Xunit;

namespace Weldalio.Tests.Trading
{
    public class CompanyCollectionTests
    {
        [Fact]
        public void The_presets_list_each_firm_with_its_counters_and_server_lines_and_no_unshipped_texts()
        {
            new CompanyCollection();
            var companies = CompanyCollection.Companies;

            Assert.Equal(68, companies.Count);
            Assert.IsType<BaoCheng>(companies[0]);
            Assert.IsType<ZbrisaRen>(companies.Last());
            foreach (var company in companies.Where(c => !(c is UnshippedCompany)))
            {
                Assert.NotEmpty(company.CounterList);
                Assert.All(company.CounterList, counter => Assert.NotEmpty(counter.ApiInfos));
            }
            Assert.All(companies.OfType<UnshippedCompany>(), c => Assert.Empty(c.CounterList));

            var jinRui = companies.OfType<JinRui>().Single();
            Assert.Null(jinRui.CompanyName);
            Assert.Equal(new[] { 8, 4, 2 }, jinRui.CounterList.Select(c => c.ApiInfos.Count));
            Assert.All(jinRui.CounterList, c => Assert.Equal(CounterType.InDev, c.CounterType));
        }

        [Fact]
        public void An_inner_user_gets_the_two_simulation_firms_first()
        {
            Weldalio.Util.InnerUser.Init("100000001", "", "");
            try
            {
                new CompanyCollection();
                var companies = CompanyCollection.Companies;
                Assert.Equal(70, companies.Count);
                Assert.IsType<SimNow>(companies[0]);
                Assert.IsType<JSD_FangZhen>(companies[1]);
                Assert.IsType<BaoCheng>(companies[2]);
            }
            finally
            {
                Weldalio.Util.InnerUser.Init("", "", "");
            }
        }

        [Fact]
        public void An_account_finds_its_firm_and_counter_by_id_and_only_a_simulated_firm_is_moni()
        {
            new CompanyCollection();
            var companies = CompanyCollection.Companies;
            companies.OfType<MoNi>().Single().CompanyID = "moni";
            companies.OfType<BaoCheng>().Single().CompanyID = "baocheng";

            var simulated = new BrokerAccount { CompanyID = "moni", CounterID = 1, AccountID = "1" };
            var real = new BrokerAccount { CompanyID = "baocheng", CounterID = 2, AccountID = "2" };
            Assert.True(CompanyCollection.IsMoNi(simulated));
            Assert.True(CompanyCollection.IsMoNi("moni"));
            Assert.False(CompanyCollection.IsMoNi(real));
            Assert.Equal(2, CompanyCollection.GetCounter(real).CounterID);
            Assert.IsType<BaoCheng>(CompanyCollection.GetCompany(real));

            var unknown = new BrokerAccount { CompanyID = "none", CounterID = 1 };
            Assert.Null(CompanyCollection.GetCounter(unknown));
            Assert.False(CompanyCollection.IsMoNi(unknown));
            Assert.Null(CompanyCollection.GetCounter(new BrokerAccount { CompanyID = "baocheng", CounterID = 99 }));
        }
    }
}
