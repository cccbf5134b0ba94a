/*
 * Caches the result of Helpers.isLatestNetVersion on one shared instance, so the check runs at
 * most once.
 */
using Weldalio.Core;
using System.Windows;
namespace Weldalio.Sdk
{
	public class NetHelper
	{
		public static NetHelper instance = new NetHelper();

		private bool isChecked;

		private bool _isLatestNetVersion;

		public bool IsLatestNetVersion
		{
			get
			{
				bool result;
				if (this.isChecked)
				{
					result = this._isLatestNetVersion;
				}
				else
				{
					// The flag is set before the call, so if the call throws, later reads return
					// false without retrying.
					this.isChecked = true;
					this._isLatestNetVersion = Helpers.isLatestNetVersion();
					result = this._isLatestNetVersion;
				}
				return result;
			}
		}
	}
}
