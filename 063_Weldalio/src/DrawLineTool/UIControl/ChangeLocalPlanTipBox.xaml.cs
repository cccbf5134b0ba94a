/*
 * A popup tip that closes itself three seconds after it opens. Clicking its text closes it at
 * once. When Market, Code and PeriodID are all set, the click also clears the plan selection and
 * passes plan -1 with those three values to ApplyDrawlinePlan. Any exception is logged.
 */
using Weldalio.Core;
using Weldalio.DrawLineTool.MVVM;
using Weldalio.DrawLineTool.Util;
using Weldalio.Util;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Weldalio.DrawLineTool.UIControl
{
	/// <summary>
	/// ChangeLocalPlanTipBox.xaml 的交互逻辑
	/// </summary>
	public partial class ChangeLocalPlanTipBox : Popup
	{
		public ChangeLocalPlanTipBox()
		{
			InitializeComponent();

		}

		public string Market { get; set; }

		public string Code { get; set; }

		public string PeriodID { get; set; }

		private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				this.IsOpen = false;

				// Closing happens first, so the popup goes away even when a value is missing and
				// nothing is applied.
				if (string.IsNullOrEmpty(Market) || string.IsNullOrEmpty(Code) || string.IsNullOrEmpty(PeriodID))
				{
					return;
				}

				PlanManagerVM.GetInstance().SetPlanSelected(-1L);

				DrawlinePlanShareManager.GetInstance().ApplyDrawlinePlan(-1L, Market, Code, PeriodID);
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, nameof(ChangeLocalPlanTipBox), "");
			}
		}

		private async void Popup_OpenedAsync(object sender, EventArgs e)
		{
			// Each opening starts its own delay, so if the popup is reopened within three seconds,
			// an earlier delay can close it early.
			await Task.Delay(3000);
			this.IsOpen = false;
		}
	}
}
