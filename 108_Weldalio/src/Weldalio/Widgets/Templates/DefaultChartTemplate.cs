/*
 * Lays out a chart module: an optional header row of series labels above the chart, plus an
 * optional description panel toggled by an icon, all wrapped in a ModuleBlock titled with the
 * chart name. Header labels are built from the existing series in CreateLayout. After that they
 * follow the chart's SeriesChanged event, which the constructor subscribes to and Separate
 * unsubscribes from. TemplateStyle and ChartSize changes that touch the module block or header
 * wait for one-shot Loaded handlers, so they rely on CreateLayout having already built
 * moduleBlock.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System.Xml.Linq;

namespace Weldalio.Widgets.Templates
{
    public class DefaultChartTemplate : WeldalioChartTemplate, IDataHeaderTemplate
    {
        /// <summary>
        /// Description panel created in CreateLayout; it is null when Description is empty.
        /// </summary>
        public UIElement desc;
        
        TemplateStyle style;
        ModuleBlock moduleBlock;
        Border border;
        TextBlock output;
        
        public DefaultChartTemplate(ChartPack chart)
            : base(chart)
        {
            Chart.Components.SeriesChanged += Components_SeriesChangedHandler;
        }

		public String Description { get; set; }
        public DataHeaderTemplate HeaderTemplate { get; set; }

        void DefaultChartTemplate_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            output.Text = Chart.DrawingCanvas.ActualHeight.ToString();

            // The guard keeps both widths non-negative. With ActualWidth 300 the header gets 293
            // and the description 295, while widths below 7 leave both unchanged.
            if (HeaderTemplate != null && desc is FrameworkElement elem
                && ActualWidth >= 7)
            {
                HeaderTemplate.MaxWidth = ActualWidth - 7;
                (desc as FrameworkElement).MaxWidth = ActualWidth - 5;
            }
        }

        public override TemplateStyle TemplateStyle
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
                // Each set adds a new Loaded subscription, and the handler only runs when the
                // template next loads, since WPF does not raise Loaded again for an element that
                // is already loaded.
                if (value.HasFlag(TemplateStyle.Blurry)) { Loaded += EnalbeBlurry_Loaded; }

                if (value.HasFlag(TemplateStyle.NoTitle))
                {
                    Loaded += NoTitle_Loaded;
                }
            }
        }
        public override ChartSize ChartSize
        {
            get
            {
                return base.ChartSize;
            }

            set
            {
                // Fonts change only when a header exists. Small gives the tip the smallest font,
                // Big gives it the big font, and any other size leaves the tip as it was.
                if(HeaderTemplate != null)
                {
                    switch (value)
                    {
                        case ChartSize.Small:
                            Chart.InteractionCanvas.Tip.SetFontSizeKey(FontKeys.Smallest);
                            break;

                        case ChartSize.Big:
                            Chart.InteractionCanvas.Tip.SetFontSizeKey(FontKeys.Big);
                            break;
                    }
                    // The header labels may not be ready yet, so their font is set once the
                    // template loads.
                    Loaded += DefaultChartTemplate_Loaded;

                    Chart.InteractionCanvas.Tip.UpdateLayout();
                }

                // Assigned after the handler is scheduled, so the Loaded handler reads the new
                // size through the getter.
                base.ChartSize = value;
            }
        }
        void DefaultChartTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= DefaultChartTemplate_Loaded;

            // Small is the fallback, so sizes other than Small and Big also get the small header
            // font.
            var fontKey = FontKeys.Small;
            switch (ChartSize)
            {
                case ChartSize.Small:
                    fontKey = FontKeys.Small;
                    break;

                case ChartSize.Big:
                    fontKey = FontKeys.Big;
                    break;
            }
            HeaderTemplate.Children.ForEach(it => it.SetFontSizeKey(fontKey));
        }

        void NoTitle_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= NoTitle_Loaded;
            moduleBlock.dock_header.Visibility = Visibility.Collapsed;
        }

        void EnalbeBlurry_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= EnalbeBlurry_Loaded;
            // Clears the backgrounds of the module block, its header, this template, the chart and
            // the header row if present.
            moduleBlock.SetBackgroundKey(BrushKeys.Transparent);
            moduleBlock.dock_header.SetBackgroundKey(BrushKeys.Transparent);
            this.SetBackgroundKey(BrushKeys.Transparent);
            Chart.SetBackgroundKey(BrushKeys.Transparent);
            HeaderTemplate?.SetBackgroundKey(BrushKeys.Transparent);
        }

        void Components_SeriesChangedHandler(VisualModule visual, Operations op)
        {
            // Changes are ignored before load or when there is no header, because CreateLayout
            // builds labels for the series present at layout time. Operations other than Add and
            // Remove do nothing.
            if (IsLoaded && HeaderTemplate != null && visual is SeriesVisual s && op == Operations.Add)
            {
                AddSeriesLabel(s);
            }
            else if(IsLoaded && HeaderTemplate != null && visual is SeriesVisual x && op == Operations.Remove)
                RemoveSeriesLabel(x);
        }

        public override string TemplateName { get { return "默认模板"; } }

        SeriesDataLabel MakeHeaderLabel(SeriesVisual item)
            => new SeriesDataLabel(item.Name, item.BrushKey);

        /// <summary>
        /// The Fill delegate gets a single-entry dictionary holding only this group, under the same
        /// key TryGetGroups uses, so the label's brush is that group's fill.
        /// </summary>
        SeriesDataLabel MakeHeaderLabel(BarSeriesVisual item, DataGroup group)
            => new SeriesDataLabel
                (
                    group.Name,
                    item.Fill.Invoke(new Dictionary<string, DataGroup> { { "", group } })
                );

        public override FrameworkElement CreateLayout()
        {
            Grid mainGrid = new Grid();
            Grid grid = new Grid();

            DockPanel dock = new DockPanel();

            List<Label> headButtons = new List<Label>();

            if (HeaderTemplate != null)
            {
                foreach (var i in Chart.Components.SeriesCollection)
                {
                    AddSeriesLabel(i);
                }
                dock.AddChild(HeaderTemplate, Dock.Top);
            }

            dock.AddChild(Chart, Dock.Top);
            grid.Children.Add(dock);

            desc = null;
            if (!String.IsNullOrEmpty(Description))
            {
                Label descButton = new Label();
                descButton.Content = new WeldalioIcon("DrawingGroup.About");
                descButton.Focusable = false;
                descButton.Width = 17;
                descButton.Height = 17;
                headButtons.Add(descButton);

                desc = Description.CreateIndexDesc();
                descButton.MouseLeftButtonDown += (sender, e) =>
                {
                    // desc.IsVisible is read before the next line changes it, so the two views
                    // swap: showing the description collapses the chart, and hiding it brings the
                    // chart back.
                    Chart.Visibility = desc.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    desc.Visibility = desc.IsVisible ? Visibility.Collapsed : Visibility.Visible;
                };
                
                desc.Visibility = Visibility.Collapsed;
                // Placed in the same grid cell as the dock, so the description fills the chart
                // area while it is shown.
                grid.Children.Add(desc);
            }
            moduleBlock = new ModuleBlock(Chart.Name, grid, headButtons.ToArray());
            mainGrid.Children.Add(moduleBlock);
            this.border = UIExtension.CreateBorder();

            return mainGrid;
        }

        protected void AddSeriesLabel(SeriesVisual item)
        {
            // A bar series that reports groups gets one header per group, keyed by group name;
            // every other series gets one header keyed by its own name.
            if (item is BarSeriesVisual bar && item.TryGetGroups("", out var groups))
                foreach (var group in groups)
                {
                    var label = MakeHeaderLabel(bar, group);
                    HeaderTemplate.AddHeader(group.Name, label);
                }
            else
            {
                var label = MakeHeaderLabel(item);
                HeaderTemplate.AddHeader(item.Name, label);
            }
        }

        protected void RemoveSeriesLabel(SeriesVisual item)
        {
            // Mirrors AddSeriesLabel so headers are removed under the same names they were added
            // with.
            if (!(item is BarSeriesVisual bar) || !item.TryGetGroups("", out var groups))
                HeaderTemplate.RemoveHeader(item.Name);
            else
                foreach (var group in groups)
                {
                    HeaderTemplate.RemoveHeader(group.Name);
                }
        }

        public override void Separate()
        {
            base.Separate();
            // Unhooks the constructor's handler so a separated template no longer edits headers.
            Chart.Components.SeriesChanged -= Components_SeriesChangedHandler;
        }
    }
}
