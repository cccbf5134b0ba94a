/*
 * Wraps two WPF ScrollBars that share one logical horizontal offset. MainScrollBar spans the
 * control. SecondScrollBar shows when the column info has more than one entry and sits right of
 * the frozen columns. Value holds the offset: moving either bar sets Value, and setting Value
 * moves both bars and raises this control's ValueChanged. In mirror mode the main bar shows
 * Maximum minus the value, clamped at zero, while the second bar always shows the plain value.
 * Maximum, Minimum and ViewportSize are written to both bars but read from the main one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table.InternalModule
{
    /// <summary>
    /// HorizitalScrollBar.xaml 的交互逻辑
    /// </summary>
    public partial class WeldalioTableHScrollBar : ContentControl
    {
        /// <summary>
        /// Both bars, so range settings and event hooks are applied to each in the same way.
        /// </summary>
        private List<ScrollBar> _scrollBars;
        private double _value;
        private bool _isShowSecondBar = false;

        public WeldalioTableHScrollBar()
        {
            InitializeComponent();
            _scrollBars = new List<ScrollBar>() { MainScrollBar, SecondScrollBar };
            _scrollBars.ForEach(p => p.ValueChanged += ScrollBarValueChanged);
            // Marking right-button-up handled in the preview stage stops the bubbling event from
            // reaching the bars or their parents.
            _scrollBars.ForEach(p => p.PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp);
        }

        private void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        public double Value
        {
            get
            {
                return this._value;
            }
            set
            {
                if (this._value != value)
                {
                    var backUp = this._value;
                    // The field is written before the bars are set, so re-entrant calls from their
                    // ValueChanged events see the new value and stop at the check above.
                    this._value = value;
                    // Mirror example: with Maximum 200 and value 50 the main bar sits at 150. A
                    // value above Maximum clamps the main bar to 0.
                    MainScrollBar.Value = _isMirror ? Math.Max(Maximum - value, 0) : value;
                    SecondScrollBar.Value = value;
                    // Carries the old and new logical values, not the mirrored bar position.
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(backUp, this._value));
                }
            }
        }

        private bool _isMirror { get; set; }

        /// <summary>
        /// 是否镜像
        /// </summary>
        public bool IsMirror
        {
            get
            {
                return _isMirror;
            }
            set
            {
                if (this._isMirror != value)
                {
                    _isMirror = value;
                    // Only the main bar moves here; the second bar already shows the unmirrored
                    // value.
                    MainScrollBar.Value = _isMirror ? Math.Max(Maximum - _value, 0) : _value;
                }
            }
        }

        public bool IsShowSecondBar
        {
            get
            {
                return _isShowSecondBar;
            }
            set
            {
                if (this._isShowSecondBar != value)
                {
                    this._isShowSecondBar = value;
                    // Collapsed rather than Hidden, so the hidden bar takes no layout space.
                    SecondScrollBar.Visibility = _isShowSecondBar ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public double Maximum
        {
            get
            {
                return MainScrollBar.Maximum;
            }
            set
            {
                _scrollBars.ForEach(p => p.Maximum = value);
                // The main bar is moved again because its mirrored position depends on Maximum.
                // Raising Maximum from 200 to 300 with value 50 moves it from 150 to 250.
                MainScrollBar.Value = _isMirror ? Math.Max(Maximum - _value, 0) : _value;
            }
        }

        public double Minimum
        {
            get
            {
                return MainScrollBar.Minimum;
            }
            set
            {
                _scrollBars.ForEach(p => p.Minimum = value);
            }
        }

        public double ViewportSize
        {
            get
            {
                return MainScrollBar.ViewportSize;
            }
            set
            {
                // ViewportSize is set on both bars, so their thumbs stay the same proportion of
                // the track.
                _scrollBars.ForEach(p => p.ViewportSize = value);
            }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        private void ScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var currentScrollBar = sender as ScrollBar;
            var value = currentScrollBar.Value;
            // Only the main bar is mirrored; a change from the second bar is taken as is. With
            // Maximum 200, dragging the main bar to 120 gives a logical value of 80.
            if (_isMirror == true && currentScrollBar == MainScrollBar)
            {
                value = Math.Max(Maximum - value, 0);
            }
            this.Value = value;
        }

        public void SetScrollbarMaxMin(double maxNum, double minNum, double viewportSize, ref bool IsMouseWheeling, TableColumnInfo info)
        {
            // Lays out the second bar from the column info before the range changes.
            InitialSecondBar(info);
            // The caller's flag, passed by ref, is true while the range changes and false again
            // afterwards.
            IsMouseWheeling = true;
            // The range is widened so the current Value stays inside it; maxNum 100 with Value 150
            // keeps Maximum at 150.
            this.Maximum = Math.Max(maxNum, this.Value);
            this.Minimum = Math.Min(minNum, this.Value);
            this.ViewportSize = viewportSize;
            IsMouseWheeling = false;
        }

        private void InitialSecondBar(TableColumnInfo info)
        {
            // More than one entry in DictColumnWidthInfo shows the second bar; null or a single
            // entry hides it.
            if (info.DictColumnWidthInfo != null && info.DictColumnWidthInfo.Count > 1)
            {
                IsShowSecondBar = true;
                // Sums the widths of the first ForzenColumnCount columns; frozen widths of 80 and
                // 40 give a 120 left margin. With a visible width of 500 that leaves the bar 380
                // wide.
                double totalLeftFreezeWidth = info.ListColumnWidthInfo.Take(info.ForzenColumnCount).Sum(p => p.Width);
                SecondScrollBar.Margin = new Thickness(totalLeftFreezeWidth, 0, 0, 0);
                // Clamped at 0 because WPF rejects a negative Width, which frozen columns wider
                // than the visible area would otherwise produce.
                SecondScrollBar.Width = Math.Max(0, info.VisbleColumnWidth - totalLeftFreezeWidth);
            }
            else
            {
                IsShowSecondBar = false;
            }
        }
    }
}
