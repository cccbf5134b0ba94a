/*
 * Draws nine-turn markers on a Canvas from a list of NineInfo, one icon per item at the top left
 * of its NineRect. Icons are pooled in ImgList and reused across calls. DrawControls adds any
 * icons the pool lacks, restyles each by its index and hides the leftovers, while Clear hides them
 * all. Each icon's Tag holds its current index, and the hover and click handlers read it at event
 * time. Only icons tagged 9 or -9 highlight on hover and open the shared context menu built by
 * InitJiuZhuanMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Module.Charting;
using System.Windows.Media.Effects;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using PageNames = Weldalio.Context.Misc.PageNames;


namespace Weldalio.Widgets
{
    /// <summary>
    /// 九转图，满足几个条件的九转图，前面加一个箭头。
    /// </summary>
    public class NineControl : UserControl
    {
        #region 自定义属性 
        private ChartCanvas _ParentCanvas;
        public ChartCanvas ParentCanvas
        {
            get { return _ParentCanvas; }
            set { _ParentCanvas = value; }
        }
        #endregion
        #region listvalue
        Canvas MainCanvas = new Canvas();
        /// <summary>
        /// One menu shared by every icon; a left click on a 9 or -9 icon opens it.
        /// </summary>
        ContextMenu JiuZhuanMenu = new ContextMenu();
        /// <summary>
        /// 九转窗体数据源
        /// </summary>
        List<WeldalioIconConst> ImgList = new List<WeldalioIconConst>();

        public NineControl()
        {
            //创建九转图右键菜单
            InitJiuZhuanMenu();
            this.Content = MainCanvas;
        }

        /// <summary>
        /// 画九转图
        /// </summary>
        public void DrawControls(List<NineInfo> infos)
        {
            // The action builds one pooled icon, adds it to both ImgList and MainCanvas and wires
            // its handlers. Its count is the shortfall of the pool against infos.Count.
            Helpers.LoopAction(infos.Count - ImgList.Count, () =>
            {
                WeldalioIconConst numberimg = new WeldalioIconConst();
                ImgList.Add(numberimg);
                MainCanvas.Children.Add(numberimg);

                //九转图片鼠标滑过处理
                numberimg.MouseEnter += (sender, e) =>
                {
                    // Tag is read when the event fires rather than captured, so a reused icon
                    // reacts to the index it was last given. The Tag 0 of a hidden icon matches
                    // neither branch.
                    if (numberimg.Tag != null)
                    {
                        int index = (int)numberimg.Tag;
                        if (index == 9)
                        {
                            numberimg.SetDrawing("DrawingGroup.NineDownArrowMouseEnter");
                        }
                        else if (index == -9)
                        {
                            numberimg.SetDrawing("DrawingGroup.NineUpArrowMouseEnter");
                        }
                    }
                };

                //九转图片鼠标离开处理
                numberimg.MouseLeave += (sender, e) =>
                {
                    if (numberimg.Tag != null)
                    {
                        int index = (int)numberimg.Tag;
                        if (index == 9)
                        {
                            numberimg.SetDrawing("DrawingGroup.NineDownArrow");
                        }
                        else if (index == -9)
                        {
                            numberimg.SetDrawing("DrawingGroup.NineUpArrow");
                        }
                    }
                };
                //这个事件可以打开自己的右键菜单
                numberimg.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    // PreviewMouseLeftButtonDown tunnels ahead of the icon's own handlers, so the
                    // menu opens on a left click.
                    if (numberimg.Tag != null)
                    {
                        int index = (int)numberimg.Tag;
                        if (index == 9 || index == -9)
                        {
                            JiuZhuanMenu.IsOpen = true;
                        }
                    }
                };
            });
            int i = 0;
            foreach (NineInfo info in infos)
            {

                // Relies on the pool now holding at least infos.Count icons.
                WeldalioIconConst number = ImgList[i];
                number.Visibility = Visibility.Visible;
                Canvas.SetLeft(number, info.NineRect.TopLeft.X);

                Canvas.SetTop(number, info.NineRect.TopLeft.Y);
                // 9 picks the down arrow and -9 the up arrow. For 1 to 8 the sign is ignored, so
                // -3 gets the same drawing as 3. Any other index leaves the icon's previous
                // drawing in place.
                if (info.index == 9)
                {
                    number.SetDrawing("DrawingGroup.NineDownArrow");
                }
                else if (info.index == -9)
                {
                    number.SetDrawing("DrawingGroup.NineUpArrow");
                }
                else if (info.index == 1 || info.index == -1)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanOne");
                }
                else if (info.index == 2 || info.index == -2)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanTwo");
                }
                else if (info.index == 3 || info.index == -3)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanThree");
                }
                else if (info.index == 4 || info.index == -4)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanFour");
                }
                else if (info.index == 5 || info.index == -5)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanFive");
                }
                else if (info.index == 6 || info.index == -6)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanSix");
                }
                else if (info.index == 7 || info.index == -7)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanSeven");
                }
                else if (info.index == 8 || info.index == -8)
                {
                    number.SetDrawing("DrawingGroup.JiuZhuanEight");
                }

                // Stored as a boxed int, which the handlers above unbox with (int).
                number.Tag = info.index;
                i++;
            }
            // Continues from the first unused icon; Hidden plus Tag 0 keeps these pooled while
            // making the handlers ignore them.
            for (; i < ImgList.Count; i++)
            {
                ImgList[i].Visibility = Visibility.Hidden;
                ImgList[i].Tag = 0;
            }

        }
        private void InitJiuZhuanMenu()
        {
            MenuItem JiuZhuanNofiyMenu = new MenuItem { Header = "指标说明" };
            MenuItem JiuZhuanSelectMenu = new MenuItem { Header = "九转选股" };
            JiuZhuanMenu.Items.Add(JiuZhuanNofiyMenu);
            JiuZhuanMenu.Items.Add(JiuZhuanSelectMenu);
            JiuZhuanNofiyMenu.Click += (object sender1, RoutedEventArgs e1) =>
            {
                // Takes the first visible child chart whose series_pack is a CandlePack and
                // records the action with the name of its current shown pack. It then opens that
                // pack's setting dialog and returns, so at most one dialog opens per click.
                foreach (ChartWidget child in (drawline_instance.get_instance().get_cur_main_chart_widget() as ChartGroupWidget).chart_grid.Children)
                {
                    if (child.IsVisible && child.series_pack is CandlePack)
                    {
                        CandlePack pack = child.series_pack as CandlePack;

                        Candle9ZhuanPack jiuzhuanPack = pack.cur_show_pack as Candle9ZhuanPack;

                        WeldalioBratenor.Current.SendActionInPage(24974, BratenorInputDevice.mouse, BratenorUserInput.unknown, BratenorBurying.button, "设置", jiuzhuanPack.pack_name, "指标");
                        pack.cur_show_pack.show_setting_dialog();
                        return;
                    }
                }
            };
            JiuZhuanSelectMenu.Click += (object sender, RoutedEventArgs e) =>
            {
                // Builds navigation arguments carrying a Special-market security made from a fixed
                // code, records the action, then opens the favourites page with them.
                KeyboardElfResultCastArgs mArgs = new KeyboardElfResultCastArgs();
                mArgs.new_security = new Security(Markets.Special, ("102"));
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.unknown);
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.FavouritesPage, mArgs);
            };

        }
        /// <summary>
        /// 清除图标
        /// </summary>
        public void Clear()
        {
            foreach (WeldalioIconConst child in ImgList)
            {
                // Unlike the hiding loop in DrawControls, this also drops each icon's Source; the
                // pool itself is kept for reuse.
                child.Source = null;
                child.Tag = 0;
                child.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
