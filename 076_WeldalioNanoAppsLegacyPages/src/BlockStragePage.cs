#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.Sdk.WebIntegration;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Context.Interface.MCP;
using Microsoft.Scripting.Utils;
using PageNames = Weldalio.Context.Misc.PageNames;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;

namespace Weldalio.NanoApps.LegacyPages
{
    public class BlockStragePage : UserControl
    {
        DependencyObject _parentModuleGroupObject = null;
        public BlockStragePage()
        {
            var panel = new DockPanel();
            // The widget is built at Loaded priority, after the control has been laid out. A
            // parent module group can then be found by walking up the tree once the event fires.
            Dispatcher.BeginInvoke(new Action(()=>{
                var w = new StategyBlockWidget(GetIndentity(GridBoardTypes.BOARD_TYPE_AGUP));
                w.FocusSecurityChanged += OnFocusSecurityChanged;
                panel.Children.Add(w);
            }), DispatcherPriority.Loaded);
            Content = panel;
        }

        internal DependencyObject ParentModuleGroupObject {
            get {
                // The parent lookup is done once and then cached. If no module group is found, the
                // field stays null and the search is repeated on the next access.
                if (_parentModuleGroupObject == null){
                    _parentModuleGroupObject = Helpers.get_nearest_parent_with_type<IModuleGroup>(this) as DependencyObject;
                }
                return _parentModuleGroupObject;
            }
        }

        void OnFocusSecurityChanged(object arg1, Core.Security security)
        {
            WeldalioTableHelper.CastSecurityChanged(security
                , ParentModuleGroupObject
                , WidgetGroups.InLayout);
        }

        static Table.TableGridIdentity GetIndentity(GridBoardTypes boardType)
        {
            return new Table.TableGridIdentity
            {
                BoardTypeName = boardType.ToString(),
                BoardType     = (int)boardType,
            };
        }
        public void set_strage_item(string block_name) { }
    }
}
