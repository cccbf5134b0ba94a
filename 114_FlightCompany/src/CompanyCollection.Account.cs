using System.Collections.Generic;
using System.Linq;
using Flight.Base;

namespace Flight.Company
{
    /// <summary>
    /// The firm and counter of a trading account, looked up in the firms list. The trade windows,
    /// the trade records and the transaction history call these under Flight.Base; they are
    /// this list's.
    /// </summary>
    public partial class CompanyCollection
    {
        /// <summary>
        /// The firms list, built on first use when no CompanyCollection was made yet.
        /// </summary>
        private static List<ICompany> CompaniesOrBuilt()
        {
            if (_Companies == null)
            {
                new CompanyCollection();
            }
            return _Companies;
        }

        /// <summary>
        /// The firm with this id; null for an empty id or one the list does not hold.
        /// </summary>
        public static ICompany GetCompany(string companyId)
        {
            if (string.IsNullOrEmpty(companyId))
            {
                return null;
            }
            return CompaniesOrBuilt().FirstOrDefault(c => c.CompanyID == companyId);
        }

        /// <summary>
        /// The account's firm; null when there is no account or its firm is not listed.
        /// </summary>
        public static ICompany GetCompany(BrokerAccount account)
        {
            return account == null ? null : GetCompany(account.CompanyID);
        }

        /// <summary>
        /// The account's counter in its firm's counters; null when either is not found.
        /// </summary>
        public static Counter GetCounter(BrokerAccount account)
        {
            ICompany company = GetCompany(account);
            return company?.CounterList?.FirstOrDefault(c => c.CounterID == account.CounterID);
        }

        /// <summary>
        /// Whether the firm with this id is a simulated one (CompanyType.Moni).
        /// </summary>
        public static bool IsMoNi(string companyId)
        {
            ICompany company = GetCompany(companyId);
            return company != null && company.CompanyType == CompanyType.Moni;
        }

        /// <summary>
        /// Whether the account trades with a simulated firm.
        /// </summary>
        public static bool IsMoNi(BrokerAccount account)
        {
            return account != null && IsMoNi(account.CompanyID);
        }
    }
}
