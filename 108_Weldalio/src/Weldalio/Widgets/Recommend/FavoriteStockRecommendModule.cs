/*
 * Ties the WidgetKeys.SelfStockRecommend key to a module whose CreateWidget returns a new
 * FavoriteStockRecommendWidget bound to this module.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets.Recommend
{
   public class FavoriteStockRecommendModule : ViewableModule
   {
       public override string WidgetKey => WidgetKeys.SelfStockRecommend;

       public override Widget CreateWidget()
       {
           return new FavoriteStockRecommendWidget(this);
       }
   }
}
