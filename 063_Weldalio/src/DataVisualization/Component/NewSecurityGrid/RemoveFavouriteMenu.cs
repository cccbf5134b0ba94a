/*
 * A context-menu entry that removes the selected securities from the favourites list. It starts
 * collapsed. Each time the context menu opens, OnNotifyContextMenuOpening stores the selection and
 * decides visibility by checking membership through SelfStock.Contains. A click removes the whole
 * stored selection with SelfStock.RemoveRange and informs the host through SetStarChange.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using jalsavan.quote.dm;

namespace Weldalio.DataVisualization.Component
{
    namespace NewSecurityGrid
    {
        /// <summary>
        /// Current-menu component, shown directly in the context menu rather than as a submenu or
        /// jump.
        /// </summary>
        public class RemoveFavouriteMenu : System.Windows.Controls.MenuItem, IPaintGridMenuItem
        {
            private List<Security> _selectedSecurities = new List<Security>();
            #region 属性
            private string _headerTextKey = "SecurityGrid.RemoveFromMyFavourite";
            public string HeaderTextKey
            {
                get
                {
                    return _headerTextKey;
                }

                set
                {
                    _headerTextKey = value;
                    this.SetHeaderText(value);
                }
            }

            public PaintGridComponentType ComponentType
            {
                get { return PaintGridComponentType.CurrentMenu; }
            }

            public bool IsNeedReverseNotify { get; set; } = true;

            public IPaintGridOuterDataProvider DataProvider
            {
                get; set;
            }
            public IPaintGridContainer Containers { get; set; }

            public List<PaintGridEventType> NeededEvents
            {
                get; set;
            }

            public ISecurityGrid SecurityGrid { get; set; }

            #endregion
            #region 构造函数
            public RemoveFavouriteMenu()
            {
                HeaderTextKey = _headerTextKey;
                // The item stays hidden until a context-menu opening decides otherwise.
                this.Visibility = Visibility.Collapsed;
                this.Click += new RoutedEventHandler(RemoveFavouriteMenu_Click);
            }
            private void RemoveFavouriteMenu_Click(object sender, RoutedEventArgs e)
            {
                // Removal and the host notification need at least one stored security, but the
                // action report below is sent either way.
                if (_selectedSecurities.Count > 0)
                {
                    Weldalio.Sdk.NewProtocol.SelfStock.RemoveRange(_selectedSecurities);
                    NotifyHostEvent?.Invoke(PaintGridEventType.SetStarChange, null, new RequestSecuritiesArgs() { SelectedSecurity = _selectedSecurities.FirstOrDefault() });
                }
                Weldalio.Sdk.BratenorControl.SendActionInPage(25004, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "删除自选股", "右键" });

            }
            #endregion
            #region 接口实现
            public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
            {
                // Keeps the caller's list itself, so a click removes whatever that list holds at
                // click time.
                _selectedSecurities = selectedSecurities;
                // With no selection the item is hidden. With several selected, it is always shown
                // inside my_favourite, and elsewhere only when every security is already a
                // favourite. A single security shows it only if that security is a favourite. For
                // example, two securities in another block, one of which is not a favourite, hide
                // the item.
                if (selectedSecurities.Count <= 0)
                {
                    this.Visibility = Visibility.Collapsed;
                }
                else if (selectedSecurities.Count > 1)
                {
                    if (block.Equals(Blocks.my_favourite))
                    {
                        this.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        bool isHasUnFavoritedStock = IsHasUnFavorieteStock(selectedSecurities);
                        this.Visibility = isHasUnFavoritedStock ? Visibility.Collapsed : Visibility.Visible;
                    }

                }
                else
                {
                    var data = Weldalio.Sdk.NewProtocol.SelfStock.Contains(selectedSecurities[0]);
                    if (data)
                        this.Visibility = Visibility.Visible;
                    else
                        this.Visibility = Visibility.Collapsed;
                }
            }

            /// <summary>
            /// Returns true at the first security not in the favourites. An empty list gives false.
            /// </summary>
            private bool IsHasUnFavorieteStock(List<Security> securities)
            {
                foreach (var item in securities)
                {
                    var data = Weldalio.Sdk.NewProtocol.SelfStock.Contains(item);
                    if (!data)
                        return true;
                }
                return false;

            }

            #endregion
            #region 事件
            public event GridNotifyHostEventHandler NotifyHostEvent;

            public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
            {

            }

            public void RegistComponent()
            {

            }

            public void RemoveComponent()
            {

            }

            #endregion
        }
    }
}
