/*
 * Registers the danmaku widget and builds it. The module creates the widget, the widget's
 * constructor wraps a freshly created controller in a user control, and the widget passes
 * data-feed start and stop calls on to that controller.
 */
using System.Windows;
using System.Windows.Controls;

using GalvoLin.Charting;

using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;


using Weldalio.Context;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public class danmaku_module : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.Danmaku;

        public override Widget CreateWidget()
        {
            return new DanmakuWidget(this);
        }
    }

    public class DanmakuWidget : Widget, ISecuritySettable
    {
        DanmakuController control;

        /// <summary>
        /// Also stores the controller in the field, so a second call replaces the instance that
        /// later start and stop calls reach.
        /// </summary>
        public override WidgetController CreateController()
        {
            control = new DanmakuController(this);
            return control;
        }

        /// <summary>
        /// Always reports true; values assigned to it are discarded.
        /// </summary>
        public override bool isLogicSealMember
        {
            get => true;
            set { }
        }

        public Security Security { get; set; } = Security.BadSecurity;

        public DanmakuWidget(ViewableModule parent_module) : base(parent_module)
        {
            // The controller must exist before StartDataFeed or StopDataFeed is called, and
            // building the layout here guarantees that.
            this.Child = CreateDefaultLayout();
            WidgetKey = WidgetKeys.Danmaku;
        }

        public System.Windows.Controls.UserControl CreateDefaultLayout()
        {
            UserControl Result = new UserControl();
            Result.Content = CreateController();
            Result.SetDefaultFontConfig();
            return Result;
        }

        public override void StartDataFeed()
        {
            control.StartDataFeed();
        }

        public override void StopDataFeed()
        {
            control.StopDataFeed();
        }

        /// <summary>
        /// Market changes are deliberately ignored by this widget.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

    }
}
