/*
 * Row of the Account table, matched to columns by property name; Date has no column in that table.
 */
namespace Weldalio.Sdk
{
    public class SettlementAccount
    {
        public int ID { get; set; }
        public string AccountKey { get; set; }
        public string ZhuBi { get; set; }
        public string AccountName { get; set; }
        public string Date { get; set; }
        public string Currency { get; set; }

        public SettlementAccount() { }
    }
}
