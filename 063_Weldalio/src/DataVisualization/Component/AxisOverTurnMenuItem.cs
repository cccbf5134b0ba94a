/*
 * A checkable context-menu entry that flips the chart-wide KLineAxisOverTurn flag held in
 * ChartShowConfig. The check mark is read from that config when the item is built and again each
 * time it becomes visible, so a change made elsewhere shows up on the next opening. A click sends
 * an analytics action through BratenorControl, then shows the inverted flag on IsChecked and
 * writes it back to the config.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Bratenor;
using static Jalsavan.Sdk.AppService;
using Weldalio.Sdk;
using Flight.Base;
using Weldalio.Interface;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.DataVisualization.Component
{
    public class AxisOverTurnMenuItem : MenuItem, IMenuItem
    {
        /// <summary>
        /// Default resource key; the constructor pushes it through the setter so the header is
        /// actually set.
        /// </summary>
        private string _HeaderTextKey = "Charting.AxisOverTurn";

        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                // SetHeaderText runs on every assignment, so changing the key later relabels the
                // item at once.
                this.SetHeaderText(value);
            }
        }
        public Security CurSecurity { get; set; }
        public AxisOverTurnMenuItem()
        {
             // IsCheckable is never set here, so WPF does not toggle the mark on its own; only
             // this class changes IsChecked.
             IsChecked = ConfigAccessor.Get<ChartShowConfig>().KLineAxisOverTurn;
           
             // Assigning the property to its own field value is what triggers SetHeaderText; the
             // field initializer alone does not touch Header.
             HeaderTextKey = _HeaderTextKey;

            Click += new RoutedEventHandler(AxisOverTurnMenuItem_Click);
           
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(AxisOverTurnMenuItem_IsVisibleChanged);
        }

        private void AxisOverTurnMenuItem_Click(object sender, RoutedEventArgs e)
        {
            //20220818 CBAS埋点
            bool isCheck = ConfigAccessor.Get<ChartShowConfig>().KLineAxisOverTurn;
            // The new state is taken from the stored config, not from IsChecked, so a stale mark
            // cannot invert the wrong way. The two branches send different labels for switching
            // off and switching on.
            if (isCheck)
            {
                BratenorControl.SendActionInPage(25109, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "取消坐标翻转");
            }
            else
            {
                BratenorControl.SendActionInPage(25109, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "坐标翻转");
            }
            //end

            IsChecked = !isCheck;
            //需要存储全局参数
            ConfigAccessor.SetProperty((ChartShowConfig s) => s.KLineAxisOverTurn, !isCheck);
        }

        /// <summary>
        /// Only a change to visible resyncs the mark; hiding leaves it as it was.
        /// </summary>
        private void AxisOverTurnMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
              IsChecked = ConfigAccessor.Get<ChartShowConfig>().KLineAxisOverTurn;
            }
        }

        #region IMenuItem Members

        /// <summary>
        /// Left empty: the item's state is global config, so it needs neither the security nor the
        /// period.
        /// </summary>
        public void OnNotifyContextMenuOpening(Core.Security security, Period period)
        {
        }
        #endregion
    }
}
