/*
 * Adds a grid menu entry that puts the selected securities into the favourites list through
 * ISelfStockFun. It then raises MyFavouriteChanged through NotifyHostEvent with null arguments and
 * reports the action. Whether the entry is shown depends on how many securities are selected,
 * which block is current, and whether any selected security is still missing from favourites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.DataVisualization.Component
{
    public class JoinFavouriteMenu : BaseSecurityGridMenuItem, IPaintGridFunction
    {
        public event GridNotifyHostEventHandler NotifyHostEvent;

        public PaintGridComponentType ComponentType => PaintGridComponentType.DataGridMenuItem;

        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;

        public JoinFavouriteMenu()
            : base("SecurityGrid.AddToMyFavouriteFuture", "Insert")
        {
        }

        protected override bool ShouldShowMenuItem()
        {
            if (SelectedSecurities.Count <= 0)
            {
                return false;
            }

            // With a single selection, the entry is shown only if that security is not yet a
            // favourite.
            if (SelectedSecurities.Count == 1)
            {
                return !AppService.GetService<ISelfStockFun>().Contains(SelectedSecurities[0]);
            }
            
            // With several selections, the entry is hidden while the current block is
            // my_favourite, and otherwise shown if at least one is not a favourite. For example,
            // three selected securities, two of them already favourites, in another block show the
            // entry.
            return !CurrentBlock.Equals(Blocks.my_favourite) && HasUnfavoriteStock();
        }

        protected override async Task ExecuteActionAsync()
        {
            // New favourites stick to the top only when the setting string equals "true" exactly;
            // any other value gives false.
            bool sticktop = personal_center.instance.GetValue("function_set/myfavourte/up") == "true";
            // All selected securities are passed here, including any that are already favourites.
            AppService.GetService<ISelfStockFun>().AddRange(SelectedSecurities, sticktop);
            NotifyHostEvent?.Invoke(PaintGridEventType.MyFavouriteChanged, null, null);
            BratenorControl.SendActionInPage(24916, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "右键", "加入自选股" });
            await Task.CompletedTask;
        }

        private bool HasUnfavoriteStock()
        {
            // Any stops at the first security that is not a favourite; the service is resolved
            // again for each element it checks.
            return SelectedSecurities.Any(sec => !AppService.GetService<ISelfStockFun>().Contains(sec));
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
        }

        public void RemoveComponent()
        {

        }
    }
}
