/*
 * Wraps a NewBigTradeAnlysis control in a UserControl and hosts it as the widget's child. Coded
 * data given to SetData is passed straight to that control, and market changes and feed start/stop
 * do nothing, so SetData is the only way data reaches the display.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 大笔成交分析部件
    /// </summary>
    public class BigTradeAnlysisWidget : Widget, IHuaCodeInterface
    {
        public NewBigTradeAnlysis big = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parent_module">父模块</param>
        public BigTradeAnlysisWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Must run before CreateDefaultLayout, which places big as the layout's content;
            // reversing the order would put null there.
            big = new NewBigTradeAnlysis();
            Child = CreateDefaultLayout();
        }
        public override bool isLogicSealMember
        {
            get
            {
                // Always reports true, and the empty setter discards any assignment.
                return true;
            }
            set { }
        }
        public new UserControl CreateDefaultLayout()
        {
            UserControl ctr = new UserControl();
            ctr.Content = big;
            ctr.SetDefaultFontConfig();
            // Sets the widget's own background, not the returned control's.
            Background = Brushes.Transparent;
            return ctr;
        }

        public override void MarketChanged(string market)
        {
        }

        public void SetData(HuaCodeHead head, string Data)
        {
            big.SetData(head, Data);
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
