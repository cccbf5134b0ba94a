/*
 * Sets up the docking layout used by custom pages: InitCustom hooks two floating-dock events and
 * then applies the default square-cornered style. The drag-in-area handler adds up the PluginCost
 * of the plugins already in an area and returns it together with the account's cost ceiling and
 * the cost of the plugin being dragged, so the layout side can compare them. The end-drag handler
 * brings a newly floated window to the front and focuses it. InitCustomPageStyle pushes font keys,
 * then one of two brush and corner sets plus splitter and padding sizes.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Model;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.Widgets;
using static Weldalio.Sdk.NewProtocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 自定义页面初始化辅助方法
    /// </summary>
    public static class CustomPageHelps
    {
        /// <summary>
        /// Cost ceiling used when IsLevel2ExHS is false for the current passport.
        /// </summary>
        private const int L1MaxCost = 15;

        /// <summary>
        /// Cost ceiling used when IsLevel2ExHS is true.
        /// </summary>
        private const int L2MaxCost = 20;

        /// <summary>
        /// 初始化自定义页面界面属性
        /// </summary>
        public static void InitCustom()
        {
            InjectMaxComponentHandle();
            InitCustomPageStyle();
        }

        /// <summary>
        /// 给插拔组件中心FloatingDock注入成本处理
        /// </summary>
        public static void InjectMaxComponentHandle()
        {
            LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>();

            var floatingDockCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>();
            // Handlers are added with +=, so each call subscribes another copy of both.
            floatingDockCenter.EndDragIn += FloatingDockCenter_EndDragIn;
            floatingDockCenter.StartDragInArea += FloatingDockCenter_StartDragInArea;

        }

        /// <summary>
        /// Returns (total cost in the area, ceiling for this account, cost of the object being
        /// dragged in).
        /// </summary>
        private static (int, int, int) FloatingDockCenter_StartDragInArea(IEnumerable<object> listObjects, System.Windows.Rect rectArg, object curObject)
        {
            int totalCost= 0;   
            foreach (var item in listObjects)
            {
                // Items that are null or do not implement IPluginBaseInfo add nothing to the
                // total.
                if (item != null)
                {
                
                     var pluginInfo=item as IPluginBaseInfo;
                    if (pluginInfo != null)
                    {
                        totalCost += pluginInfo.PluginCost;
                    }
                }
            }
            // Example: existing plugins costing 5, 4 and 3 give a total of 12; for a non-level-2
            // token the result is (12, 15, cost of the dragged plugin).
            var maxCost = AuthTokenExtension.IsLevel2ExHS(CurrentToken.AuthPassport) ? L2MaxCost : L1MaxCost;
            var overrideCost = 0;
            // The dragged object's cost is taken from the first IPluginBaseInfo found in its
            // visual tree; if none is found the third value stays 0.
            var overridePlugin = (curObject as UIElement).FindVisualChildren<IPluginBaseInfo>().FirstOrDefault();
            if (overridePlugin != null && overridePlugin is IPluginBaseInfo p)
            {
                overrideCost = p.PluginCost;
            }
             
            return (totalCost, maxCost, overrideCost);
        }

        /// <summary>
        /// 初始化自定义页面样式
        /// </summary>
        /// <param name="useRoundedCornerMode"></param>
        public static void InitCustomPageStyle(bool useRoundedCornerMode=false)
        {
            var styleCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>();
            var dockingPoolCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>();

            var dockingFontKeys = new DockingFontKeys() { Smaller = FontKeys.Smaller, Small = FontKeys.Small, Normal = FontKeys.Normal, FontWeight = FontKeys.FontWeight, FontFamily = FontKeys.Family };
            // Fonts are applied first and in both modes; only brushes, corners and spacing differ
            // between the two styles.
            styleCenter.UpdateFontsFromKey(dockingFontKeys);

            // The default false selects the square-cornered style with 1-pixel splitters and no
            // padding.
            if(useRoundedCornerMode)
            {
                InitCustomPageRoundedCornerStyle(styleCenter, dockingPoolCenter);
            }
            else
            {
                InitCustomPageNormalStyle(styleCenter, dockingPoolCenter);
            }
        }

        private static void InitCustomPageNormalStyle(IStyleCenter styleCenter, IDockingPoolCenter dockingPoolCenter)
        {
            // Maps each docking colour slot to a theme brush key, so the docking UI follows the
            // app theme.
            var DockingBrushKeys = new DockingBrushKeys()
            {
                Foreground1 = BrushKeys.C1,
                Foreground2 = BrushKeys.C2,


                Background1 = BrushKeys.L2,
                Background2 = BrushKeys.F1,
                Background3 = BrushKeys.F3,

                HighLight1 = BrushKeys.T1,
                HighLight2 = BrushKeys.T2,
                HighLight3 = BrushKeys.T3,
                HighLight4 = BrushKeys.T4,

                Line1 = BrushKeys.L2,
                Line2 = BrushKeys.L3,
                Line3 = BrushKeys.L4,

                DockBoardBackground = BrushKeys.Gray4,
                DockBoardDividingLine = BrushKeys.Gray1,
                DockBoardCenterCircle = BrushKeys.Gray6,
                DockBoardArrow = BrushKeys.Gray7,
                DockBoardArrowHighLight = BrushKeys.Gray9,
                DockBoardDropTargetHighLightFrom = BrushKeys.Blue6,
                DockBoardDropTargetHighLightTo = BrushKeys.Cyan6,

                MiddleLine = BrushKeys.Red6,

                ProgressUsed = BrushKeys.Blue6,
                ProgressAddingUsed = BrushKeys.Blue4,
                ProgressUnUsed = BrushKeys.Gray5,
                ProgressOverLimit = BrushKeys.Red6,
                ProgressText = BrushKeys.Gray8,
            };

            styleCenter.UpdateStylesFromKey(DockingBrushKeys);

            // Panels get no rounded corners; tab items round only their two top corners.
            styleCenter.UpdateDockingDisplay(new DockingDisplayMap()
            {
                AnchorablePanelCorner = DockingCornerType.None,
                AnchorableTabItemCorner = DockingCornerType.LeftTop | DockingCornerType.RightTop
            });

            //布局间隔
            dockingPoolCenter.GridSplitterSize = 1;
     

            //边距间隔
            dockingPoolCenter.PaddingSize = 0;
        }

        /// <summary>
        /// 初始化自定义页面圆角样式
        /// </summary>
        /// <param name="styleCenter"></param>
        /// <param name="dockingPoolCenter"></param>
        private static void InitCustomPageRoundedCornerStyle(IStyleCenter styleCenter, IDockingPoolCenter dockingPoolCenter)
        {
            // Same map as the normal style except that Background1 is left unset.
            var DockingBrushKeys = new DockingBrushKeys()
            {
                Foreground1 = BrushKeys.C1,
                Foreground2 = BrushKeys.C2,


                Background2 = BrushKeys.F1,
                Background3 = BrushKeys.F3,

                HighLight1 = BrushKeys.T1,
                HighLight2 = BrushKeys.T2,
                HighLight3 = BrushKeys.T3,
                HighLight4 = BrushKeys.T4,

                Line1 = BrushKeys.L2,
                Line2 = BrushKeys.L3,
                Line3 = BrushKeys.L4,

                DockBoardBackground = BrushKeys.Gray4,
                DockBoardDividingLine = BrushKeys.Gray1,
                DockBoardCenterCircle = BrushKeys.Gray6,
                DockBoardArrow = BrushKeys.Gray7,
                DockBoardArrowHighLight = BrushKeys.Gray9,
                DockBoardDropTargetHighLightFrom = BrushKeys.Blue6,
                DockBoardDropTargetHighLightTo = BrushKeys.Cyan6,

                MiddleLine = BrushKeys.Red6,

                ProgressUsed = BrushKeys.Blue6,
                ProgressAddingUsed = BrushKeys.Blue4,
                ProgressUnUsed = BrushKeys.Gray5,
                ProgressOverLimit = BrushKeys.Red6,
                ProgressText = BrushKeys.Gray8,
            };

            styleCenter.UpdateStylesFromKey(DockingBrushKeys);

            // Panels round the bottom-left corner, and tab items the top-left and bottom-right.
            styleCenter.UpdateDockingDisplay(new DockingDisplayMap()
            {
                AnchorablePanelCorner = DockingCornerType.LeftBottom,
                AnchorableTabItemCorner = DockingCornerType.LeftTop | DockingCornerType.RightBottom,
            });

            //布局间隔
            dockingPoolCenter.GridSplitterSize = 6;

            //边距间隔
            dockingPoolCenter.PaddingSize = 8;
        }

        /// <summary>
        /// 浮出主窗口，浮出主窗口后，解决窗口无法获取焦点的问题；
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="floatingWindow"></param>
        private static void FloatingDockCenter_EndDragIn(DockingManager obj, Window floatingWindow)
        {
            // A null window is ignored.
            if (floatingWindow != null)
            {
                // Turning Topmost on and then off raises the window above others without leaving
                // it always on top; Activate and Focus then give it keyboard focus.
                floatingWindow.Topmost = true;
                floatingWindow.Topmost = false;
                floatingWindow.Activate();
                floatingWindow.Focus();
            }
        }

    }
}
