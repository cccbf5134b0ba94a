using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The overlay picker's constructor (063's OverLapMenuItem and VarityOverlappingManage make the picker): it sets
    /// the shown security, the overlap manager, the common
    /// indices panel's list and the recent-picks popup's parts; the picker builds the rest when it first loads.
    /// </summary>
    public partial class VarityOverlappingControl
    {
        public VarityOverlappingControl(Security security, IOverlapManager overlapHandler)
        {
            CurSecurity = security;
            OverlapHandler = overlapHandler;
            // The common indices, in the order and with the names of the older picker (OverlappedControl); the
            // related market and industry index rows take their securities from the counterparts (UpdatePanelList)
            // and stay hidden without one.
            _indexSecurityList = new List<OverlapSecuritiy>
            {
                new OverlapSecuritiy { Kind = OverlapKind.ShangHaiCompositeIndex, SecurityString = RelatedSecurities.ShIndex.ToString(), SecurityName = "上证指数" },
                new OverlapSecuritiy { Kind = OverlapKind.ShenZhengComponentIndex, SecurityString = RelatedSecurities.SZIndex.ToString(), SecurityName = "深证成指" },
                new OverlapSecuritiy { Kind = OverlapKind.GemIndex, SecurityString = RelatedSecurities.SzCybMarket.ToString(), SecurityName = "创业板指" },
                new OverlapSecuritiy { Kind = OverlapKind.CorrespondingMkt, SecurityString = string.Empty, SecurityName = "对应大盘指数" },
                new OverlapSecuritiy { Kind = OverlapKind.CorrespondingIndustry, SecurityString = string.Empty, SecurityName = "对应行业指数" },
                new OverlapSecuritiy { Kind = OverlapKind.HengShengIndex, SecurityString = RelatedSecurities.HongkongIndex.ToString(), SecurityName = "恒生指数" },
                new OverlapSecuritiy { Kind = OverlapKind.DowJonesIndex, SecurityString = RelatedSecurities.UsaIndex.ToString(), SecurityName = "道琼斯指数" },
            };
            _brRecent = new Border { BorderThickness = new Thickness(1) };
            _tbRecent = new TextBlock { Text = Languages.GetCurrentLanguageText("近期叠加历史："), Margin = new Thickness(9, 0, 0, 0) };
            _listboxRecent = new ListBox { Width = 210 };
            _panelRecent = new StackPanel { Orientation = Orientation.Vertical };
            Loaded += OnInitalControl;
        }
    }
}
