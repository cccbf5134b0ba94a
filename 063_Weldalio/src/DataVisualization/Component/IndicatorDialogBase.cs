/*
 * Serves as the shared base for indicator setting dialogs, which are WPF Grids. It keeps the
 * setting arguments, a host notification callback and a close callback, and leaves building the
 * content to a subclass's Loaded handler. The bottom panel wires three buttons to the restore,
 * apply-to-current-period and apply-to-all-periods handlers. Applying to all periods copies the
 * current period's selected scheme into every other period of the same pack, marks the
 * configuration changed, and closes the dialog.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.DataVisualization.Component
{
	public abstract class IndicatorDialogBase : Grid
	{
		protected IndicatorInfoCollectionArgs _indicatorSettingArgs;

		protected ChartNotifyHostEventHandler _reversNotify;

		protected Action _closeDelegate;

		protected bool _isCodeCheckedScheme = false;

		/// <summary>
		/// Subclasses supply the pack key that the handlers use to look up configuration in the
		/// parameter manager.
		/// </summary>
		protected abstract string _currentSelectedPack { get; set; }

		public IndicatorDialogBase(IndicatorInfoCollectionArgs indicatorSettingArgs, ChartNotifyHostEventHandler reversNotify, Action closeDelegate)
		{
			_indicatorSettingArgs = indicatorSettingArgs;
			_reversNotify = reversNotify;
			_closeDelegate = closeDelegate;
			// The constructor only stores its arguments; content is built later in the subclass's
			// OnLoaded.
			base.Loaded += OnLoaded;
		}

		protected abstract void OnLoaded(object sender, RoutedEventArgs e);

		protected abstract void RestoreCurrentScheme(object sender, RoutedEventArgs e);

		protected virtual void ApplyCurrentPeriod(object sender, RoutedEventArgs e)
		{
			// Applying to the current period writes no configuration here; it only closes the
			// dialog.
			_closeDelegate?.Invoke();
		}

		protected virtual void ApplyAllPeriods(object sender, RoutedEventArgs e)
		{
			// If no configuration exists for this pack and period, nothing is copied, but the
			// dialog still closes.
			if (Singleton<IndicatorParamterManager>.GetInstance().GetIndicatorConfigParamtersByKey(_currentSelectedPack, _indicatorSettingArgs.Period, out var indicatorConfigParamters, retCurSelectedDefault: false))
			{
				IndicatorConfigParamter indicatorConfigParamter = indicatorConfigParamters.GetIndicatorConfigParamter(_indicatorSettingArgs.Period);
				// AllPeriodScheme receives the object returned by SchemeCopy, not the source
				// period's scheme itself.
				indicatorConfigParamters.AllPeriodScheme = Singleton<IndicatorParamterManager>.GetInstance().SchemeCopy(indicatorConfigParamter.CurrentScheme);
				foreach (IndicatorConfigParamter indicatorConfigCollection in indicatorConfigParamters.IndicatorConfigCollections)
				{
					// The source period is skipped. Every other period takes the source's scheme
					// ID and the lists returned by DeepCopyParamtsInfo and DeepCopyLineInfos
					// rather than the source lists themselves.
					if (!indicatorConfigParamter.PeriodId.Equals(indicatorConfigCollection.PeriodId))
					{
						indicatorConfigCollection.SelectedSchemeID = indicatorConfigParamter.SelectedSchemeID;
						indicatorConfigCollection.CurrentScheme.IndicatorParamter.ParamList = Singleton<IndicatorParamterManager>.GetInstance().DeepCopyParamtsInfo(indicatorConfigParamter.CurrentScheme.IndicatorParamter.ParamList);
						indicatorConfigCollection.CurrentScheme.IndicatorParamter.LineInfoList = Singleton<IndicatorParamterManager>.GetInstance().DeepCopyLineInfos(indicatorConfigParamter.CurrentScheme.IndicatorParamter.LineInfoList);
					}
				}
				// Flags the whole collection as modified once all periods have been updated.
				indicatorConfigParamters.IsChanged = true;
			}
			_closeDelegate?.Invoke();
		}

		protected virtual Panel CreateBottomPanel()
		{
			DockPanel dockPanel = new DockPanel
			{
				LastChildFill = false,
				Margin = new Thickness(12.0)
			};
			WeldalioSecondaryButton weldalioButton = new WeldalioSecondaryButton
			{
				ContentKey = "SettingDialog.Restore"
			};
			WeldalioSecondaryButton weldalioButton2 = new WeldalioSecondaryButton
			{
				ContentKey = "SettingDialog.ApplyAllPeriod1"
			};
			WeldalioPrimaryButton weldalioButton3 = new WeldalioPrimaryButton
			{
				ContentKey = "SettingDialog.ApplyCurrentPeriod",
				Margin = new Thickness(12.0, 0.0, 0.0, 0.0)
			};
			weldalioButton3.FontSize = Fonts.Small;
			weldalioButton2.FontSize = Fonts.Small;
			weldalioButton.FontSize = Fonts.Small;
			weldalioButton3.Click += ApplyCurrentPeriod;
			weldalioButton2.Click += ApplyAllPeriods;
			weldalioButton.Click += RestoreCurrentScheme;
			// LastChildFill is false, so no button stretches. Restore docks left, and the
			// right-docked buttons fill from the right edge in the order they were added.
			// ApplyCurrentPeriod is therefore rightmost, with ApplyAllPeriods to its left,
			// separated by ApplyCurrentPeriod's 12-pixel left margin.
			dockPanel.Children.Add(weldalioButton);
			dockPanel.Children.Add(weldalioButton3);
			dockPanel.Children.Add(weldalioButton2);
			DockPanel.SetDock(weldalioButton, Dock.Left);
			DockPanel.SetDock(weldalioButton2, Dock.Right);
			DockPanel.SetDock(weldalioButton3, Dock.Right);
			return dockPanel;
		}
	}
}
