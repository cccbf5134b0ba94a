/*
 * Adds a context-menu entry that adds the selected securities to the favourites held by SelfStock.
 * Visibility is decided each time the menu opens. The entry is hidden when the selection is empty,
 * and hidden for a multi-selection made inside the my_favourite block. Any other multi-selection
 * shows it only if at least one security is not yet a favourite, and a single security shows it
 * only if it is not already one. A click adds the stored selection, with the flag taken from a
 * personal_center setting, then raises NotifyHostEvent asking the host to request securities for
 * the first selected one.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    public class JoinFavouriteMenu : MenuItem, IPaintGridMenuItem, IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        private List<Security> _selectedSecurities;

        public event GridNotifyHostEventHandler NotifyHostEvent;

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set { _headerTextKey = value; this.SetHeaderText(value); }
        }
        private string _headerTextKey = "SecurityGrid.AddToMyFavouriteFuture";

        public JoinFavouriteMenu()
        {
            HeaderTextKey = _headerTextKey;
            Click += JoinFavouriteMenu_Click;
        }

        private void JoinFavouriteMenu_Click(object sender, RoutedEventArgs e)
        {
            // The list comes from the last menu opening. An empty list adds nothing but still
            // sends the report below.
            if (_selectedSecurities.Count > 0)
            {
                // The flag passed to AddRange is true only when the setting equals the exact
                // string "true".
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                {
                    SelfStock.AddRange(_selectedSecurities, true);
                }
                else
                {
                    SelfStock.AddRange(_selectedSecurities, false);
                }

                // The null-conditional call skips the notification when nothing has subscribed.
                NotifyHostEvent?.Invoke(PaintGridEventType.RequestSecurities, null,
                    new RequestSecuritiesArgs { SelectedSecurity = _selectedSecurities.FirstOrDefault() });
            }
            BratenorControl.SendActionInPage(24916, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "右键", "加入自选股");
        }

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            _selectedSecurities = selectedSecurities;
            if (selectedSecurities.Count <= 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            if (selectedSecurities.Count > 1)
            {
                // Inside the favourites block, a multi-selection hides the entry without checking
                // which securities are favourites.
                if (block.Equals(Blocks.my_favourite))
                {
                    Visibility = Visibility.Collapsed;
                    return;
                }
                bool isHasUnFavorite = IsHasUnFavorieteStock(selectedSecurities);
                Visibility = isHasUnFavorite ? Visibility.Visible : Visibility.Collapsed;
                return;
            }

            // A single security that SelfStock already contains hides the entry. Any other single
            // security shows it.
            if (SelfStock.Contains(selectedSecurities[0]))
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns true at the first security not in SelfStock. For example, with three selected
        /// where only the second is missing, it stops after two checks.
        /// </summary>
        private bool IsHasUnFavorieteStock(List<Security> securities)
        {
            foreach (var security in securities)
            {
                if (!SelfStock.Contains(security))
                {
                    return true;
                }
            }
            return false;
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {

        }

        public PaintGridComponentType ComponentType => PaintGridComponentType.Function;
		/// <summary>
		/// Defaults to true, while BelongsBlockMenu leaves this at false.
		/// </summary>
		public bool IsNeedReverseNotify { get; set; } = true;
		public IPaintGridOuterDataProvider DataProvider { get; set; }
		public IPaintGridContainer Containers { get; set; }
        public List<PaintGridEventType> NeededEvents { get; set; }
        public ISecurityGrid SecurityGrid { get; set; }

        public void RegistComponent() { }

        public void RemoveComponent() { }
    }
}
