using System.Linq;
using Flight.Base;
using Flight.Company;
using Xunit;

namespace Weldalio.Tests.Trading
{
    public class CompanyCollectionTests
    {
        [Fact]
        public void The_presets_list_each_shipped_firm_with_its_counters_and_server_lines()
        {
            new CompanyCollection();
            var companies = CompanyCollection.Companies;

            Assert.Contains(companies, c => !(c is CounterlessCompany));
            foreach (var company in companies.Where(c => !(c is CounterlessCompany)))
            {
                Assert.NotEmpty(company.CounterList);
                Assert.All(company.CounterList, counter => Assert.NotEmpty(counter.ApiInfos));
            }
            Assert.All(companies.OfType<CounterlessCompany>(), c => Assert.Empty(c.CounterList));
        }

        [Fact]
        public void An_inner_user_gets_the_two_simulation_firms_first()
        {
            new CompanyCollection();
            var plain = CompanyCollection.Companies.Select(c => c.GetType()).ToList();
            Weldalio.Util.InnerUser.Init("100000001", "", "");
            try
            {
                new CompanyCollection();
                var companies = CompanyCollection.Companies;
                Assert.IsType<SimNow>(companies[0]);
                Assert.IsType<JSD_FangZhen>(companies[1]);
                Assert.Equal(plain, companies.Skip(2).Select(c => c.GetType()));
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
