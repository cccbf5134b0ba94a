using System;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Company;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
	/// <summary>
	/// The account-analysis service's permission calls (WeldalioHttpUrl.AccountAnalyzeGraySwitch, Auth,
	/// Sign, UnSign), in the form of BSMarkHelper's account-analysis requests: a JSON body with the
	/// encrypted user id and account (zjzh), the company (qsid) and counter (wtid) ids, answered by
	/// {code, msg, data}. A failed request, an answer other than code 0 or no answer gives no data.
	/// </summary>
	public static class AccountAnalyzeWebHelper
	{
		/// <summary>
		/// Whether the service is switched on for the user and the account (its personal gray-scale
		/// switch, data 1); a caller that needs no switch is let through.
		/// </summary>
		public static async Task<bool> HandleAccountAnalyzeSwitch(BrokerAccount account, bool needSwitch)
		{
			if (!needSwitch)
			{
				return true;
			}

			var counter = CompanyCollection.GetCounter(account);
			var data = await Post(WeldalioHttpUrl.AccountAnalyzeGraySwitch, NewProtocol.CurrentToken.Info.UserID, account?.AccountID, counter?.OutCompanyID, counter?.OutCounterID);
			return data != null && data.ToObject<int>() == 1;
		}

		public static async Task<AccountAuth> GetUserAuth(string userid, string accountid, string qsid, string wtid)
		{
			var data = await Post(WeldalioHttpUrl.AccountAnalyzeAuth, userid, accountid, qsid, wtid);
			return data?.ToObject<AccountAuth>();
		}

		public static Task AccountAnalyzeSign(string userid, string accountid, string qsid, string wtid)
		{
			return Post(WeldalioHttpUrl.AccountAnalyzeSign, userid, accountid, qsid, wtid);
		}

		public static Task AccountAnalyzeUnSign(string userid, string accountid, string qsid, string wtid)
		{
			return Post(WeldalioHttpUrl.AccountAnalyzeUnSign, userid, accountid, qsid, wtid);
		}

		private static async Task<JToken> Post(string url, string userid, string accountid, string qsid, string wtid)
		{
			try
			{
				var jobj = new JObject();
				jobj["userid"] = await AccountSdkHelper.EncryptParameter(userid);
				jobj["zjzh"] = await AccountSdkHelper.EncryptParameter(accountid);
				jobj["qsid"] = qsid;
				jobj["wtid"] = wtid;
				string dataStr = await HttpHelper.HttpPostStringAsync(url, jobj.ToString(), "application/json");
				var answer = string.IsNullOrEmpty(dataStr) ? null : JsonHelper.GetJObjectByString(dataStr);
				if (answer == null || answer["code"]?.ToString() != "0")
				{
					LogHelper.Trade.LogError("AccountAnalyzeWebHelper " + url + " request error:" + answer?["msg"]);
					return null;
				}

				return answer["data"];
			}
			catch (Exception e)
			{
				APMLogger.AddTradeExceptionAndLocal(e, "AccountAnalyzeWebHelper.Post", url + ": " + e);
				return null;
			}
		}
	}
}
