/*
 * Builds a security grid widget set to the hsag board type with rise percentage as the default
 * descending sort field. It is returned as a plain FrameworkElement.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;
using WeldalioSdk = Weldalio.Sdk;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IGridWidgetFactory))]
    class GridWidgetFactory : Singleton<GridWidgetFactory>, IGridWidgetFactory
    {

        public FrameworkElement CreateHsAgGrid()
        {
            // The casts assume the widget made for SecurityGrid is a Widget that implements
            // IFunctionSettable and IBoardTypeSettable; if it is not, an InvalidCastException is
            // thrown.
            var widget= (Widget)ModuleHost.CreateWidget(WidgetKeys.SecurityGrid) ;
            ((IFunctionSettable)widget).weldalio_func = weldalio_function.add_security_grid_head_setting_func;
            widget.CastGroup = WidgetGroups.InLayout;
            ((IBoardTypeSettable)widget).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.hsag_type, string.Empty));
            ((IBoardTypeSettable)widget).SetDefaultFields((QuoteField)QuoteFields.rise_percentage, SortOrder.Desc);
            ((IFunctionSettable)widget).weldalio_func = weldalio_function.datagrid_first_focus_func;
            return widget;
        }


    }
}
