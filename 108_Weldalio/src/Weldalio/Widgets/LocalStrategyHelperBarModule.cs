/*
 * Two modules, each returning its own widget key and building a new widget bound to itself on each
 * CreateWidget call: one for the local strategy helper bar and one for the local strategy save
 * window.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
	/// <summary>
	/// 本地策略当前板块小助手窗口
	/// </summary>
	internal class LocalStrategyHelperBarModule : ViewableModule
	{
		public override string WidgetKey
		{
			get
			{
				return Weldalio.Sdk.ModuleModel.WidgetKeys.LocalStrategyHelperBar;
			}
		}
		public override Widget CreateWidget()
		{
			return new LocalStrategyHelperBarWidget(this);
		}
	}

	/// <summary>
	/// 本地策略保存窗口
	/// </summary>
	internal class LocalStrategySaveModule : ViewableModule
	{
		public override string WidgetKey
		{
			get
			{
				return Weldalio.Sdk.ModuleModel.WidgetKeys.LocalStrategySave;
			}
		}

		public override Widget CreateWidget()
		{
			return new LocalStrategySaveWidget(this);
		}
	}
}
