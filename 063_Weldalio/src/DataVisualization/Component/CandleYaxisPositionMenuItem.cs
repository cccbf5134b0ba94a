/*
 * A submenu that chooses where the candle chart's vertical axis is drawn, backed by the integer
 * KLinePositionSetting in ChartShowConfig. Four checkable children each store one code (0 for
 * _doubleType, 1 for _leftType, 2 for _rightType, 3 for _noneType). UpdateMenuItemChecked leaves
 * exactly one of them marked, so the group acts like radio buttons. A fifth child opens the chart
 * settings window. When the submenu becomes visible it reads the stored code and marks the
 * matching child, so the mark follows changes made elsewhere. Every handled click also sends an
 * analytics action carrying the submenu label and the child label.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Flight.Base;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using Weldalio.Sdk;
using Weldalio.Bratenor;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.DataVisualization.Component
{
    public class CandleYaxisPositionMenuItem : MenuItem, IMenuItem
    {
        /// <summary>
        /// The four position children share a single check state that only UpdateMenuItemChecked
        /// and WPF's own checkable toggling change.
        /// </summary>
        private readonly MenuItem _leftType;
        private readonly MenuItem _rightType;
        private readonly MenuItem _doubleType;
        private readonly MenuItem _noneType;
        /// <summary>
        /// Not checkable; it stores nothing and only opens the settings dialog.
        /// </summary>
        private readonly MenuItem _goSetting;

        /// <summary>
        /// Empty by default, and the constructor sets Header directly, so the setter below runs
        /// only if a caller assigns a key.
        /// </summary>
        private string _HeaderTextKey = "";

        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.SetHeaderText(value);
            }
        }

        public Security CurSecurity { get; set; }

        /// <summary>
        /// The four position options and the settings entry under this item, headed as the analytics
        /// labels of their clicks name them; the marks are synced each time the item shows.
        /// </summary>
        public CandleYaxisPositionMenuItem()
        {
            // The literal header text here and on the children also serves as the analytics label
            // strings sent by the click handlers.
            this.Header = "纵坐标轴";
            _leftType = new MenuItem { Header = "左侧", IsCheckable = true };
            _rightType = new MenuItem { Header = "右侧", IsCheckable = true };
            _doubleType = new MenuItem { Header = "双侧", IsCheckable = true };
            _noneType = new MenuItem { Header = "不显示", IsCheckable = true };
            _goSetting = new MenuItem { Header = "相关设置" };
            _leftType.Click += LeftType_Click;
            _rightType.Click += RightType_Click;
            _doubleType.Click += DoubleType_Click;
            _noneType.Click += NoneType_Click;
            // The settings child is wired like the others but never takes part in the check-mark
            // group.
            _goSetting.Click += GoSetting_Click;
            this.Items.Add(_leftType);
            this.Items.Add(_rightType);
            this.Items.Add(_doubleType);
            this.Items.Add(_noneType);
            this.Items.Add(_goSetting);
            // Visibility, not OnNotifyContextMenuOpening, is what resyncs the marks with the
            // stored setting.
            this.IsVisibleChanged += CandleYaxisPositionMenuItem_IsVisibleChanged;
        }

        private void GoSetting_Click(object sender, RoutedEventArgs e)
        {
            // Shows the shared ChartConfigWindow instance and then invokes the axis-setting
            // console event; no config value is written here.
            ChartConfigWindow.GetInstance().ShowDialogWithLayer();
            ConsoleEvent.InvokeShowChartConfigWindowToAxisSetting();
            //20220818 CBAS埋点
            BratenorControl.SendActionInPage(25109, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "纵坐标轴","相关设置");
            //end
        }

        private void NoneType_Click(object sender, RoutedEventArgs e)
        {
            // When IsChecked already reads true at this point, the handler skips the config write,
            // the mark update and the analytics action.
            if (_noneType.IsChecked)
            {
                return;
            }

            // Code 3 is the value the visibility handler maps back to _noneType. The config is
            // saved before the mark moves, then the action is reported.
            ConfigAccessor.SetProperty((ChartShowConfig s) => s.KLinePositionSetting, 3);
            this.UpdateMenuItemChecked(_noneType);

            //20220818 CBAS埋点
            BratenorControl.SendActionInPage(25109, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "纵坐标轴","不显示");
            //end
        }

        private void DoubleType_Click(object sender, RoutedEventArgs e)
        {
            if (_doubleType.IsChecked)
            {
                return;
            }

            // Code 0 pairs with _doubleType, in the same save, mark, report order as the other
            // handlers.
            ConfigAccessor.SetProperty((ChartShowConfig s) => s.KLinePositionSetting, 0);
            this.UpdateMenuItemChecked(_doubleType);

            //20220818 CBAS埋点
            BratenorControl.SendActionInPage(25109, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "纵坐标轴", "双侧");
            //end
        }

        private void RightType_Click(object sender, RoutedEventArgs e)
        {
            if (_rightType.IsChecked)
            {
                return;
            }

            // Code 2 pairs with _rightType.
            ConfigAccessor.SetProperty((ChartShowConfig s) => s.KLinePositionSetting, 2);
            this.UpdateMenuItemChecked(_rightType);

            //20220818 CBAS埋点
            BratenorControl.SendActionInPage(25109, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "纵坐标轴","右侧");
            //end
        }

        private void LeftType_Click(object sender, RoutedEventArgs e)
        {
            if (_leftType.IsChecked)
            {
                return;
            }

            // Code 1 pairs with _leftType.
            ConfigAccessor.SetProperty((ChartShowConfig s) => s.KLinePositionSetting, 1);
            this.UpdateMenuItemChecked(_leftType);

            //20220818 CBAS埋点
            BratenorControl.SendActionInPage(25109, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,"纵坐标轴", "左侧");
            //end
        }

        private void CandleYaxisPositionMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                // Example: a stored 2 marks _rightType and clears the other three. A value outside
                // 0 to 3 matches no branch and leaves the previous marks unchanged.
                int num = ConfigAccessor.Get<ChartShowConfig>().KLinePositionSetting;
                if (num == 1)
                {
                    this.UpdateMenuItemChecked(_leftType);
                    return;
                }
                if (num == 2)
                {
                    this.UpdateMenuItemChecked(_rightType);
                    return;
                }
                if (num == 0)
                {
                    this.UpdateMenuItemChecked(_doubleType);
                    return;
                }
                if (num == 3)
                {
                    this.UpdateMenuItemChecked(_noneType);
                }
            }
        }

        public void OnNotifyContextMenuOpening(Core.Security security, Period period)
        {
            // Keeps the chart's current security on each opening; the period is not used.
            CurSecurity = security;
        }

        /// <summary>
        /// Clears all four position children before setting the given one, so after the call
        /// exactly that child is marked.
        /// </summary>
        private void UpdateMenuItemChecked(MenuItem menuItem)
        {
            _leftType.IsChecked = false;
            _rightType.IsChecked = false;
            _doubleType.IsChecked = false;
            _noneType.IsChecked = false;
            menuItem.IsChecked = true;
        }
    }
}
