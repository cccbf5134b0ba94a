// Stand-in for the account SDK's helper, the client of the futures account-analysis service (its
// fund keys, its statements' first upload date, its parameter encryption). The service and its
// keys are not reached here: no account is registered with it, so no account has a
// fund key or an uploaded statement, and the callers (041's HistoryTransactionDataCenter) take
// their "no key" paths. Only the members the project calls.
using System;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    public static class AccountSdkHelper
    {
        /// <summary>
        /// The fund key the service gave the broker account: none, as no account is registered.
        /// </summary>
        public static Task<string> GetCapitalFundKey(object account, string companyId, string counterId)
        {
            return Task.FromResult<string>(null);
        }

        /// <summary>
        /// The day the account's first statement reached the service: none (MinValue), so a
        /// caller's start date stays as it is.
        /// </summary>
        public static Task<DateTime> GetFirstUploadDate(string accountId, string companyId, string counterId)
        {
            return Task.FromResult(DateTime.MinValue);
        }

        /// <summary>
        /// The service's encryption of a request parameter needs the service's key, which is not
        /// here: the parameter is handed on as it is (only requests with a fund key use it).
        /// </summary>
        public static Task<string> EncryptParameter(string parameter)
        {
            return Task.FromResult(parameter);
        }
    }
}
