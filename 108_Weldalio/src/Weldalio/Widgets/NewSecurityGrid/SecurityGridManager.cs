/*
 * Grid manager widget whose theme handler, market change and data-feed start and stop overrides
 * all do nothing; only isLogicSealMember holds state, as a plain auto-property.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Windows;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class SecurityGridManager : Widget, IDisposable, INewThemeColorChangedInterface
    {
        #region 基类抽象方法及属性

        public override bool isLogicSealMember { get; set; }

        #endregion
        #region 主题改变

        public void HandleThemeColorChanged()
        {
        }

        #endregion
        #region 外部调用接口

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        #endregion
    }
}
