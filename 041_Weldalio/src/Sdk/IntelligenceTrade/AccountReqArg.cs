/*
 * Request argument holding an account's identifiers; the strings have no default and stay null
 * unless set.
 */
namespace Weldalio.Sdk.IntelligenceTrade
{
    public class AccountReqArg
    {
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public int CounterId { get; set; }
        public string AccountId { get; set; }
    }
}
