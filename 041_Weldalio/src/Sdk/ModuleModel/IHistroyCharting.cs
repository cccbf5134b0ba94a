/*
 * Sets a history trend on a chart group from a date-flag pair, security name and full code, and
 * restores popup content.
 */
using System;
using System.Collections.Generic;
namespace Weldalio.Sdk.ModuleModel
{

	public interface IHistroyCharting
	{
		void set_history_trend(Widget chartgroup, KeyValuePair<DateTime, bool> kv_pair, string securityname, string fullcode);

		void recover_popup_content();
	}
}
