/*
 * A package tile for an expander list: a bordered 32-high row showing a display name, an image
 * label revealed on hover and, for the diy type, a delete label. The constructor stores the flags,
 * builds the visual tree and forwards mouse presses to caller-supplied handlers. IsMinsImge swaps
 * the image between minus and add icons and hides or shows the tile. IsTxt turns the tile into a
 * dimmed, edit-only entry. Through IDragMoveAble the item reports whether it can be dragged and
 * builds a same-sized copy of itself to show while dragging.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 包装器项目.
    /// </summary>
    public class WrapExpanderItem : UserControl, IDragMoveAble
    {
        /// <summary>
        /// Image shown while IsMinsImge is true; addimage is shown while it is false.
        /// </summary>
        private readonly WeldalioIcon delimage = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");
        private readonly WeldalioIcon addimage = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");

        public Label ImgLab = new Label() { Margin = new Thickness(0,0,2,0), VerticalAlignment = VerticalAlignment.Center ,Padding = ThickNessHelper.zero};

        public Label DelLab = new Label() { VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero, Margin = new Thickness(0, 0, 0, 0) };

        private bool _IsMinsImge;

        private ShowTipTextBlock bolck;

        public bool IsMainPack { get; set; }

        public bool IsDiyPack { get; set; }
        public bool IsPythonPack { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsFromIndexMarket { get; set; }

        /// <summary>
        /// Internal package name, kept as given, while _show_name holds the display text before
        /// underscore markers are replaced.
        /// </summary>
        public string _pack_name;
        public string _show_name;
        public string _file_path;

        public bool IsMyLanguageSyntax { get; set; }
        public ExpanderType _ExpanderType;
        public bool IsStrategySyntax { get; set; }
        public bool IsPatternSyntax { get; set; }
        public bool IsPineScriptSyntax { get; set; }

        /// <summary>
        /// The setter reads br, so it must only be used after the constructor has assigned br. With
        /// true the tile is hidden and its margin collapsed, except for the remove_after_delete
        /// type, which keeps the tile visible.
        /// </summary>
        public bool IsMinsImge
        {
            get { return _IsMinsImge; }
            set
            {
                if (value)
                {
                    ImgLab.Content = delimage;
                    if (_ExpanderType != ExpanderType.remove_after_delete)
                    {
                        br.Visibility = Visibility.Hidden;
                        br.Margin = new Thickness(0);
                        this.Visibility = Visibility.Hidden;
                    }

                }
                else
                {
                    ImgLab.Content = addimage;
                    // Restores the default margin used at construction, so the tile regains its
                    // spacing when shown again.
                    if (br != null)
                    {
                        br.Visibility = Visibility.Visible;
                        this.Visibility = Visibility.Visible;
                        br.Margin = new Thickness(4, 5, 8, 5);
                    }
                }

                _IsMinsImge = value;
            }
        }

        /// <summary>
        /// Only the left edge of the border has thickness, so this colours a 3-unit stripe:
        /// DataRise for a main pack, Blue6 otherwise.
        /// </summary>
        public void SetIsZhutu(bool value)
        {
            br.BorderBrush = value ? Theme.Brushes[BrushKeys.DataRise] : Theme.Brushes[BrushKeys.Blue6];
        }

        private Border br;

        private bool _IsTxt;
        /// <summary>
        /// Setting true dims the border to half opacity, replaces the image with an edit icon and
        /// hides the delete label. Setting false only stores the value and restores none of these.
        /// </summary>
        public bool IsTxt
        {
            get { return _IsTxt; }
            set
            {
                if (value)
                {
                    br.Opacity = 0.5;
                    ImgLab.Content = new WeldalioIcon("DrawingGroup.Edit");
                    DelLab.Visibility = Visibility.Hidden;
                }
                _IsTxt = value;
            }
        }

        public RoutedEventHandler ImageClickHandler;

        public RoutedEventHandler ItemDeleteHandler;

        /// <summary>
        /// 构造.
        /// </summary>
        public WrapExpanderItem(string pack_name, string PackName, bool IsSystem, bool IsMain,bool ispython, bool istxt, bool isfromindexmarket,bool isMyLanguageSyntax,bool isStrategySyntax, bool isPatternSyntax, bool isPineScript, ExpanderType type, RoutedEventHandler handler, RoutedEventHandler delete_handler, RoutedEventHandler doubleclick_handler)
        {
            IsDiyPack = !IsSystem;
            IsMainPack = IsMain;
            IsPythonPack = ispython;
            _ExpanderType = type;
            IsFromIndexMarket = isfromindexmarket;
            IsMyLanguageSyntax = isMyLanguageSyntax;
            IsStrategySyntax = isStrategySyntax;
            IsPatternSyntax = isPatternSyntax;
            IsPineScriptSyntax = isPineScript;
            _pack_name = "";
            _show_name = "";
            _file_path = "";
            this.VerticalAlignment = VerticalAlignment.Center;

            // Fixed 112-wide row; LastChildFill is false, so the last child does not stretch to
            // fill the remaining width.
            DockPanel outImgDockPanel = new DockPanel { Width = 112, LastChildFill = false };

            // The image label stays hidden until the pointer is over the item; the enter and leave
            // handlers below toggle it.
            ImgLab.Visibility = Visibility.Hidden;

            this.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                ImgLab.Visibility = Visibility.Visible;
            };

            this.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                ImgLab.Visibility = Visibility.Hidden;
            };

            _pack_name = PackName;

            // Falls back to the internal name when no display name is given, e.g. pack_name ""
            // with PackName "ma_nn_x" shows the text of "ma_nn_x".
            if (string.IsNullOrEmpty(pack_name))
            {
                pack_name = PackName;
            }



            ImageClickHandler = handler;
            ItemDeleteHandler = delete_handler;
            _show_name = pack_name;
            // Replaces each "_nn_" with a space for display, so "ma_nn_x" reads "ma x"; null or
            // empty text is passed through unchanged.
            var strr = string.IsNullOrEmpty(_show_name) ? _show_name : _show_name.Replace("_nn_", " ");
            bolck = new ShowTipTextBlock
            {
                Text = strr,
                Margin = new Thickness(8, 0, 0, 0),
                FontSize = 13,
                MaxWidth = 88,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            TextBlockExtension.SetForegroundKey(bolck, BrushKeys.C1);

            DockPanel.SetDock(ImgLab, Dock.Right);
            DockPanel.SetDock(bolck, Dock.Left);
            Canvas cavasP = new Canvas();
            cavasP.Children.Add(bolck);
            Canvas.SetTop(bolck, 5);

            // The delete label is only added to the row for the diy type, so for other types its
            // visibility settings have no visible effect.
            if(type == ExpanderType.diy_type)
            {
                WeldalioIcon holderIcon = new WeldalioIcon("DrawingGroup.Deleted");
                DelLab.Content = holderIcon;
                DockPanel.SetDock(DelLab, Dock.Right);
                outImgDockPanel.Children.Add(DelLab);
            }
            
            outImgDockPanel.Children.Add(ImgLab);
            outImgDockPanel.Children.Add(cavasP);
            // User-defined packs (not system) make the delete label visible.
            if (!IsSystem) 
            {
                DelLab.Visibility = Visibility.Visible;
            }
            ImgLab.PreviewMouseLeftButtonDown += OnImageClick;
            DelLab.PreviewMouseLeftButtonDown += OnItemDelete;
            // Double-clicks are forwarded only when a handler was supplied, and only then marked
            // handled.
            MouseDoubleClick += (object s1, MouseButtonEventArgs e1) =>
            {
                if (doubleclick_handler != null)
                {
                    doubleclick_handler.Invoke(this, e1);
                    e1.Handled = true;
                }
            };

            // The border must exist before SetIsZhutu and IsTxt run below, since both write to it.
            br = new Border() { Child = outImgDockPanel, Margin = new Thickness(4, 5, 8, 5), Height = 32 };
            br.CornerRadius = new CornerRadius(3);
            br.BorderThickness = new Thickness(3, 0, 0, 0);
            BorderExtension.SetBackgroundKey(br, BrushKeys.T2);
            BorderExtension.SetBackgroundKey(br, BrushKeys.F3);

            Content = br;

            SetIsZhutu(IsMainPack);

            // Assigned through the property so the text-mode styling is applied now that br
            // exists.
            IsTxt = istxt;

            if (IsTxt)
            {
                ImgLab.PreviewMouseLeftButtonDown += OnImageClick;
                br.MouseEnter += (object sender, MouseEventArgs e) =>
                {
                    ImgLab.Visibility = Visibility.Visible;
                };
                br.MouseLeave += (object sender, MouseEventArgs e) =>
                {
                    ImgLab.Visibility = Visibility.Hidden;
                };
            }
            else
            {
                ImgLab.PreviewMouseLeftButtonDown += OnImageClick;
                DelLab.PreviewMouseLeftButtonDown += OnItemDelete;
            }
        }


        /// <summary>
        /// 当鼠标按下图片时
        /// </summary>
        /// <param name="sende"></param>
        /// <param name="e"></param>
        private void OnImageClick(object sende, MouseEventArgs e)
        {
            // Forwards the press with this item as sender and marks it handled, so the routed
            // event does not go on to other handlers.
            ImageClickHandler(this, e);
            e.Handled = true;
        }

        /// <summary>
        /// 当鼠标按下删除图标时
        /// </summary>
        /// <param name="sende"></param>
        /// <param name="e"></param>
        private void OnItemDelete(object sende, MouseEventArgs e)
        {
            // Same pattern as OnImageClick, but calls the delete handler supplied to the
            // constructor.
            ItemDeleteHandler(this, e);
            e.Handled = true;
        }

        private bool is_can_draged = true;//是否可允许拖动

        /// <summary>
        /// Setting this also sets IsEnabled, so an item that is not draggable is disabled as well.
        /// </summary>
        public bool dragable
        {
            get
            {
                return is_can_draged;
            }
            set
            {
                IsEnabled = value;
                is_can_draged = value;
            }
        }

        /// <summary>
        /// Each read builds a new item from the same names and flags, sized to this item's current
        /// rendered size. The copy has IsTxt set to false and no click, delete or double-click
        /// handlers.
        /// </summary>
        public FrameworkElement DragControl
        {
            get
            {
                return new WrapExpanderItem(_show_name, _pack_name, !IsDiyPack, IsMainPack, IsPythonPack, false, IsFromIndexMarket, IsMyLanguageSyntax, IsStrategySyntax, IsPatternSyntax, IsPineScriptSyntax, _ExpanderType, null, null, null)
                {
                    Width = ActualWidth,
                    Height = ActualHeight
                };
            }
        }

    }
}
