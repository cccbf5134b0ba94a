/*
 * Holds one static, process-wide list of CefWPFBrowser instances registered for management.
 */
using System.Collections.Generic;
using Weldalio.CompositeControl.WebIntegration;

namespace Weldalio.Sdk.WebIntegration
{
	public static class CefManager
	{
		/// <summary>
		/// 添加到CefManager中管理
		/// </summary>
		public static List<CefWPFBrowser> CefWinformBrowserList = new List<CefWPFBrowser>();
	}
}
