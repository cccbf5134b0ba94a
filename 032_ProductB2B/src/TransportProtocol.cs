/*
 * Sends form-encoded POSTs for the SMS captcha, phone change, login and account binding to the
 * URLs from ServiceNumberConstants, each with a 5-second timeout. Phone and service numbers are
 * GBK-encoded, encrypted with the watch-list public key and Base64-encoded before sending. An
 * exactly empty response counts as a network failure. Bodies are parsed case-insensitively, and a
 * blank body or a parse error yields null. Exceptions inside each request are caught and logged
 * under a shared prefix. SendSms and ChangeToNewPhone report through BoolMessageResult, login
 * returns the parsed response or null, and binding only logs.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Product.B2B
{
	internal static class TransportProtocol
	{
		/// <summary>
		/// Returned to the caller whenever the HTTP helper gives back an empty string.
		/// </summary>
		private const string InternetError = "网络连接失败, 请检查本地连接或稍后再试";

		public const int TimeOutMilliseconds = 5000;

		/// <summary>
		/// Message stays null on success; on failure it holds the server's message or a local one.
		/// </summary>
		public class BoolMessageResult
		{
			public bool IsSuccess { get; set; }

			public string Message { get; set; }
		}

		/// <summary>
		/// 发送V2自选股服务号短信验证码
		/// </summary>
		internal static async Task<BoolMessageResult> SendSms(string mob, SmsType smsType = SmsType.Login)
		{
			var ret = new BoolMessageResult();

			// The parameters are built before the try block, so an exception from encryption or
			// the MAC lookup reaches the caller instead of being caught here. Any smsType other
			// than Login is sent as changeMob.
			var paramDic = new Dictionary<string, string>()
			{
				{"mobNo", EncryprtParam(mob)??"" },
				{"deviceUuid", Utility.Instance.GetMacAddress("-")??"" },
				{"smsCaptchaBizCate", smsType==SmsType.Login?"login":"changeMob"}, //短信验证码业务类型 login, changeMob
                {"sysCode", "GEM" },
				{"captchaType", "1" },
				{"orgNo", "8140" },
				{"businessName", "yhb"+Helpers.GetExeVersion()}
			};

			try
			{
				var respJsonStr = await HttpUtilities.HttpPostBodyFormAsync(ServiceNumberConstants.SmsSendUrl, null, paramDic, TimeOutMilliseconds);
				// Only the exact empty string is treated as a network error; a null or whitespace
				// body goes on to DeserializeObject, which returns null, and is reported as a send
				// failure.
				if (respJsonStr == string.Empty)
				{
					ret.IsSuccess = false;
					ret.Message = InternetError;
					return ret;
				}

				var rsp = DeserializeObject<SendSmsRespond>(respJsonStr);
				if (rsp == null)
				{
					LogError("短信验证码发送失败, 回包解析异常。" + respJsonStr);
					ret.IsSuccess = false;
					ret.Message = "短信验证码发送失败";
					return ret;
				}

				if (!rsp.flag)
				{
					LogError("发送验证码超时或失败。" + respJsonStr);
					ret.IsSuccess = false;
					// Passes on the server's text, which may itself be null.
					ret.Message = rsp?.message;
					return ret;
				}

				LogInfo("发送验证码成功");
				ret.IsSuccess = true;
				return ret;
			}
			catch (Exception e)
			{
				ret.IsSuccess = false;
				ret.Message = "发送异常";
				LogError($"服务号短信发送异常。{e}");
			}
			return ret;
		}

		internal static async Task<BoolMessageResult> ChangeToNewPhone(string phone, string smsCode)
		{
			var ret = new BoolMessageResult();

			// Unlike mob, serviceNo has no empty-string fallback, and this line needs
			// ServiceNumberCenter.Current to be non-null.
			var paramDic = new Dictionary<string, string>()
			{
				{"mob", EncryprtParam(phone)??"" },
				{"serviceNo", EncryprtParam(ServiceNumberCenter.Current.CurrentServiceNumber) },
				{"verifyCode", smsCode },
				{"busiType", "1" }, //1-保留原通道并发短信；2-绑定新通道并发送短信
                {"sysCode", "GEM"},
				{"businessName", "yhb"+ Helpers.GetExeVersion()}
			};

			try
			{
				var respJsonStr = await HttpUtilities.HttpPostBodyFormAsync(ServiceNumberConstants.ChangeMob, null, paramDic, TimeOutMilliseconds);
				if (respJsonStr == string.Empty)
				{
					ret.IsSuccess = false;
					ret.Message = InternetError;
					return ret;
				}

				var result = DeserializeObject<ChangeToNewPhoneRespond>(respJsonStr);
				if (result == null || !result.flag)
				{
					LogError($"{nameof(ChangeToNewPhone)}返回失败：" + respJsonStr);

					ret.IsSuccess = false;
					ret.Message = result?.message;
					return ret;
				}
				// The locally stored phone changes only after the server reports flag true, and it
				// is stored as plain text, not the encrypted form.
				ServiceNumberCenter.Current.UpdatePhone(phone);
				ret.IsSuccess = true;

				return ret;
			}
			catch (Exception e)
			{
				LogError($"{nameof(ChangeToNewPhone)}异常，{e}");
				ret.IsSuccess = false;
				ret.Message = "网络请求失败，请稍后再试";
			}
			return ret;
		}

		/// <summary>
		/// 登录V2自选股服务号
		/// </summary>
		internal static async Task<LoginServiceNumberRespond> LoginToWatchListServiceNumberAsync(string smsCode, string phoneNo)
		{
			var paramDic = new Dictionary<string, string>()
			{
				{"mob", EncryprtParam(phoneNo)??"" },
				{"utid", Utility.Instance.GetMacAddress("-")??"" },
				{"sysCode", "GEM" },
				{"verifyCode", smsCode??"" },
				{"type", "0" },
				{"businessName", "yhb"+Helpers.GetExeVersion()}
			};

			try
			{
				var respJsonStr = await HttpUtilities.HttpPostBodyFormAsync(ServiceNumberConstants.LoginOrSignupUrl, null, paramDic, TimeOutMilliseconds);
				if (respJsonStr == string.Empty)
				{
					// Builds a failure response so the caller can read the same message the other
					// methods return.
					return new LoginServiceNumberRespond()
					{
						flag = false,
						message = InternetError,
					};
				}

				var rsp = DeserializeObject<LoginServiceNumberRespond>(respJsonStr);
				// Failed responses are still returned, so callers must check flag. A null return
				// means the body could not be parsed or an exception occurred.
				if (rsp == null || !rsp.flag)
				{
					LogError($"登录服务号超时或失败。" + respJsonStr);
				}
				else
				{
					LogInfo($"登录服务号成功");
				}
				return rsp;
			}
			catch (Exception e)
			{
				LogError($"登录服务号异常。{e}");
			}
			return null;
		}

		/// <summary>
		/// 服务号绑定资金账号
		/// </summary>
		internal static async Task BindCustomeNumberAsync(string accout)
		{
			// These guards throw outside the try block, so the caller sees these exceptions. The
			// account and guest checks run before the phone-login check.
			if (string.IsNullOrWhiteSpace(accout) || CurrentToken.IsGuest)
			{
				throw new Exception("未登录资金账号时, 无法绑定服务号和资金账号关系");
			}

			if (ServiceNumberCenter.Current == null || !ServiceNumberCenter.Current.IsLogined)
			{
				throw new Exception("未登录手机账号时, 无法绑定服务号和资金账号关系");
			}
			// acctNo is sent as given, while serviceNo is encrypted.
			var paramDic = new Dictionary<string, string>()
			{
				{"sysCode", "GEM"},
				{"serviceNo", EncryprtParam(ServiceNumberCenter.Current.CurrentServiceNumber) },
				{"acctNo", accout },
				{"acctType", "C"},
				{"utid", Utility.Instance.GetMacAddress("-")??"" },
				{"assocReason", "0"},
				{"show", "0"},
				{"businessName", "yhb"+Helpers.GetExeVersion()}
			};

			try
			{
				var respContent = await HttpUtilities.HttpPostBodyFormAsync(ServiceNumberConstants.BindCustomNumber, null, paramDic, TimeOutMilliseconds);
				// A blank response is logged here and then falls through. DeserializeObject
				// returns null for it, so the next check logs again and returns.
				if (string.IsNullOrWhiteSpace(respContent))
				{
					LogError("服务号绑定资金账号失败");
				}
				var respInfo = DeserializeObject<ServiceNemberCommonRespond>(respContent);
				if (respInfo == null || !respInfo.flag)
				{
					LogError($"服务号绑定资金账号失败。返回: {respContent}");
					return;
				}

				LogInfo("服务号绑定资金账号成功");
			}
			catch (Exception e)
			{
				LogError($"服务号绑定资金账号失败。异常: {e}");
			}
		}

		private static void LogError(string rsp)
		{
			Logger.Error($"[V2自选服务号-请求层]" + rsp, true);
		}

		private static void LogInfo(string rsp)
		{
			Logger.Info($"[V2自选服务号-请求层]" + rsp, true);
		}

		/// <summary>
		/// The value is GBK bytes encrypted with the watch-list public key, then Base64-encoded.
		/// </summary>
		private static string EncryprtParam(string param)
		{
			var encode = Utility.Instance.EncryptPEM(WeldalioHelper.GbkEncoding.GetBytes(param), B2BProduct.PublicKeys.WatchList, false);
			var base64Encode = AppAbilityControler.Base64.Encode(Base64Type.Base64, encode);
			return base64Encode;
		}

		/// <summary>
		/// Returns default(T) for blank input or on any deserialization exception, which is null
		/// for the response classes used here.
		/// </summary>
		private static T DeserializeObject<T>(string contentStr)
		{
			if (!string.IsNullOrWhiteSpace(contentStr))
			{
				try
				{
					var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
					var result = JsonSerializer.Deserialize<T>(contentStr, options);
					return result;
				}
				catch { }
			}

			return default(T);
		}
	}
}
