/*
 * Shows a candle report by hosting a CandleReportControl as the widget's only child. Each settable
 * property keeps its own copy and forwards the value to that control. CandleReportModule creates a
 * new widget on each CreateWidget call. StartDataFeed is passed on to the control. StopDataFeed
 * and MarketChanged do nothing.
 */
using System;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public class CandleReportModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.CandleReport;

        public override Widget CreateWidget()
        {
            return new CandleReportWidget(this);
        }
    }
    public class CandleReportWidget : Widget, ICandleDataSettable, ISecuritySettable
    {


        private string _securityName;
        /// <summary>
        /// Starts as Security.BadSecurity, which the getter returns until a valid security is
        /// assigned. The setter never stores a null or bad value.
        /// </summary>
        private Security _security=Security.BadSecurity;
        private readonly CandleReportControl _candleReportControl = new CandleReportControl();

        public Security Security
        {
            get => _security;
            //设置当前个股
            set
            {
                // This runs before the checks below, so every assignment blanks the control's
                // name, even one that is then rejected as equal or bad.
                SecurityName = string.Empty;
                // An equal, null or bad security returns early and leaves both _security and the
                // control unchanged.
                if (value == _security || Security.IsNullOrBad(value)||_candleReportControl==null)
                    return;
                _security = value;
                _candleReportControl.Security = value;
            }
        }

        /// <summary>
        /// Always reads true, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get => true;
            set { }
        }

        public string SecurityName
        {
            get => _securityName;
            set
            {
                _securityName = value;
                _candleReportControl.SecurityName = value;
            }
        }

        private Period _kLinePeriod;
        public Period KLinePeriod
        {
            get => _kLinePeriod;
            set
            {
                _kLinePeriod = value;
                _candleReportControl.KLinePeriod = value;
            }
        }

        private DateTime _firstKLine;
        public DateTime FirstKLine
        {
            get => _firstKLine;
            set
            {
                _firstKLine = value;
                _candleReportControl.FirstKLine = value;
            }
        }

        private DateTime _lastKLine;
        public DateTime LastKLine
        {
            get => _lastKLine;
            set
            {
                _lastKLine = value;
                _candleReportControl.LastKLine = value;
            }
        }

        private RightArgs _rightArgs;
        public RightArgs RightOpt
        {
            get => _rightArgs;
            set
            {
                _rightArgs = value;
                _candleReportControl.RightOpt = value;
            }
        }

        /// <summary>
        /// The control comes from the field initializer, so each property setter can forward to it
        /// from construction on.
        /// </summary>
        public CandleReportWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = _candleReportControl;
        }

        public override void StartDataFeed()
        {
            _candleReportControl.StartDataFeed();
        }

        /// <summary>
        /// Does nothing here, so StartDataFeed is the only feed call that reaches the control.
        /// </summary>
        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }
    }


}
