/*
 * Edits the settings of a single indicator, using the pack of the first indicator in the
 * arguments. On load it builds a two-row grid: a short or tall editing row, depending on whether
 * the current scheme has anything to edit, and a 50-pixel button row. It then adds the bottom
 * panel and an IndexSettingDialog editor. Restore resets the selected scheme to its defaults
 * through the parameter manager and refreshes the editor. When there is nothing to edit, the
 * bottom panel shrinks to a single cancel button.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.DataVisualization.Component
{
	public class SingleIndicatorsDialog : IndicatorDialogBase
	{
		protected override string _currentSelectedPack
		{
			get
			{
				// Returns null when there are no indicators. Assignments to this property are
				// ignored.
				return _indicatorSettingArgs.IndicatorInfos.FirstOrDefault()?.PackKey;
			}
			set
			{
			}
		}

		public SingleIndicatorsDialog(IndicatorInfoCollectionArgs indicatorSettingArgs, ChartNotifyHostEventHandler reversNotify, Action closeDelegate)
			: base(indicatorSettingArgs, reversNotify, closeDelegate)
		{
		}

		protected override void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing first means the grid is built only once, even if the control is loaded
			// again.
			base.Loaded -= OnLoaded;
			if (_indicatorSettingArgs == null)
			{
				return;
			}
			IndicatorScheme indicatorConfigParamter = Singleton<IndicatorParamterManager>.GetInstance().GetIndicatorConfigParamter(_currentSelectedPack, _indicatorSettingArgs.Period, -100);
			List<IndicatorParamsInfo> paramList = indicatorConfigParamter.IndicatorParamter.ParamList;
			List<IndicatorLineInfo> lineInfoList = indicatorConfigParamter.IndicatorParamter.LineInfoList;
			// All returns true on an empty sequence, so an empty line list alone makes this true.
			// For example, 2 params and 0 lines gives nothingToEdit true and a 134-pixel row.
			bool nothingToEdit = (paramList.Count == 0 && lineInfoList.Count == 0) || lineInfoList.All((IndicatorLineInfo it) => it.DisplayName == null);
			base.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(nothingToEdit ? 134 : 334, GridUnitType.Pixel)
			});
			base.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(50.0, GridUnitType.Pixel)
			});
			// CreateBottomPanel returns null when no configuration is found; row 1 then stays
			// empty.
			Panel panel = CreateBottomPanel();
			if (panel != null)
			{
				this.AddChild(panel, 0, 1);
			}
			// The editor gets the indicator whose pack key matches. Its reset callback reports
			// IndicatorDialog_Reset to the host for that same indicator.
			IndexSettingDialog indexSettingDialog = new IndexSettingDialog(_indicatorSettingArgs.Security, _indicatorSettingArgs.Period, _indicatorSettingArgs.IndicatorInfos.FirstOrDefault((IndicatorInfo it) => it.PackKey == _currentSelectedPack), delegate
			{
				_reversNotify(EventType.IndicatorDialog_Reset, this, _indicatorSettingArgs.IndicatorInfos.FirstOrDefault((IndicatorInfo it) => it.PackKey == _currentSelectedPack));
			});
			this.AddChild(indexSettingDialog, 0, 0);
		}

		protected override void RestoreCurrentScheme(object sender, RoutedEventArgs e)
		{
			if (Singleton<IndicatorParamterManager>.GetInstance().GetIndicatorConfigParamtersByKey(_currentSelectedPack, _indicatorSettingArgs.Period, out var indicatorConfigParamters, retCurSelectedDefault: false))
			{
				int selectedSchemeID = indicatorConfigParamters.GetIndicatorConfigParamter(_indicatorSettingArgs.Period).SelectedSchemeID;
				Singleton<IndicatorParamterManager>.GetInstance().RestorSchemeToDefault(_currentSelectedPack, _indicatorSettingArgs.Period, selectedSchemeID);
				(base.Children[1] as IndexSettingDialog).ResetDefual();
				indicatorConfigParamters.IsChanged = true;
			}
		}

		protected override Panel CreateBottomPanel()
		{
			string packKey = _indicatorSettingArgs.IndicatorInfos.FirstOrDefault().PackKey;
			if (Singleton<IndicatorParamterManager>.GetInstance().GetIndicatorConfigParamtersByKey(packKey, _indicatorSettingArgs.Period, out var indicatorConfigParamters, retCurSelectedDefault: false))
			{
				IndicatorConfigParamter indicatorConfigParamter = indicatorConfigParamters.GetIndicatorConfigParamter(_indicatorSettingArgs.Period);
				// This check counts GetDefaultParam rather than ParamList, so it can decide
				// differently from the row sizing in OnLoaded. Only a cancel button is shown when
				// there are no default params and no line has a display name.
				if (indicatorConfigParamter.CurrentScheme.IndicatorParamter.GetDefaultParam().Count == 0 && indicatorConfigParamter.CurrentScheme.IndicatorParamter.LineInfoList.All((IndicatorLineInfo it) => it.DisplayName == null))
				{
					DockPanel dockPanel = new DockPanel
					{
						LastChildFill = false,
						Margin = new Thickness(12.0)
					};
					WeldalioSecondaryButton weldalioButton = new WeldalioSecondaryButton
					{
						ContentKey = "Common.DialogCancel"
					};
					weldalioButton.FontSize = Fonts.Small;
					weldalioButton.Click += delegate
					{
						_closeDelegate?.Invoke();
					};
					dockPanel.Children.Add(weldalioButton);
					DockPanel.SetDock(weldalioButton, Dock.Right);
					return dockPanel;
				}
				// Otherwise the panel is the base three-button panel.
				return base.CreateBottomPanel();
			}
			// Returns null when the pack has no configuration for this period; OnLoaded then adds
			// no panel.
			return null;
		}
	}
}
