/*
 * Holds string keys as static readonly fields, page names in one class and command names in the
 * other, where every value equals its field's name.
 */
using CefSharp;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// These are static readonly fields rather than constants, so other assemblies read the values
    /// at run time instead of copying them in.
    /// </summary>
    public static class WebBrowserName
	{
        public static readonly string FinancingPage = "FinancingPage";
		public static readonly string NetHallPage = "NetHallPage";

		/// <summary>
		/// 客服页
		/// </summary>
		public static readonly string CustomerServicePage = "CustomerServicePage";

		public static readonly string BusinessPage = "BusinessPage";
		public static readonly string EtfZonePage = "EtfZonePage";
	}


	public static class WebBrowserExecuteKey
	{
		/// <summary>
		/// 锁定指令
		/// </summary>
		public static readonly string OnJYLock = "OnJYLock";


		/// <summary>
		/// 解锁指令
		/// </summary>
		public static readonly string OnJYUnLock = "OnJYUnLock";


		/// <summary>
		/// 资金账号切换指令
		/// </summary>
		public static readonly string OnJYZHSwitch = "OnJYZHSwitch";

		/// <summary>
		/// 注销指令
		/// </summary>
		public static readonly string OnJYLogout = "OnJYLogout";

		/// <summary>
		/// 取消登录指令
		/// </summary>
		public static readonly string OnJYLoginCancel = "OnJYLoginCancel";
	}
}
