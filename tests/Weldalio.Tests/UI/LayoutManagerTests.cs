using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Weldalio.LayoutManager.Controls;
using Weldalio.LayoutManager.Interface;
using Weldalio.LayoutManager.Layout;
using Weldalio.LayoutManager.Layout.Serialization;
using Weldalio.LayoutManager.Model;
using Xunit;

namespace Weldalio.Tests.UI
{
    /// <summary>
    /// The docking layout model and its layout files, as the custom pages use them (the
    /// DockingManager control itself needs WPF).
    /// </summary>
    public class LayoutManagerTests : IDisposable
    {
        private const string Page = @"<LayoutRoot>
  <LayoutPanel DockWidth=""100*"" DockHeight=""100*"">
    <LayoutAnchorablePane DockWidth=""762*"" DockHeight=""844*"">
      <LayoutAnchorable Title=""Hot blocks"" ContentId=""HotBlockMT"" PluginGuid=""g1"" IsSelected=""True"" IsDefault=""True"" FloatingLeft=""1464"" FloatingTop=""578"" FloatingWidth=""1440"" FloatingHeight=""759"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" />
      <LayoutAnchorable ContentId=""BlockRotationMT"" CanClose=""False"" CanFloat=""False"" />
    </LayoutAnchorablePane>
    <LayoutAnchorablePaneGroup Orientation=""Vertical"" DockWidth=""420*"" DockHeight=""100*"">
      <LayoutAnchorablePane DockWidth=""100*"" DockHeight=""245"">
        <LayoutAnchorable ContentId=""KeyStatisticsMT"" />
      </LayoutAnchorablePane>
      <LayoutAnchorablePane DockWidth=""100*"" DockHeight=""Auto"">
        <LayoutAnchorable ContentId=""MiniChartGroupMT"" />
      </LayoutAnchorablePane>
    </LayoutAnchorablePaneGroup>
  </LayoutPanel>
</LayoutRoot>";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "layout-" + Guid.NewGuid().ToString("N"));

        public LayoutManagerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private sealed class Host : ILayoutRootHost
        {
            public LayoutRoot Layout { get; set; } = new LayoutRoot();
        }

        private sealed class Widget : IDockingWidget
        {
            public ILayoutContent DockingLayout { get; set; }
        }

        private Host Load(string xml, EventHandler<LayoutSerializationCallbackEventArgs> callback = null)
        {
            var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, xml);
            var host = new Host();
            var serializer = new XmlLayoutSerializer(host);
            if (callback != null)
                serializer.LayoutSerializationCallback += callback;
            serializer.Deserialize(path);
            return host;
        }

        private XDocument Save(Host host)
        {
            var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".config");
            new XmlLayoutSerializer(host).Serialize(path);
            return XDocument.Load(path);
        }

        private static string[] Ids(Host host) => host.Layout.Descendents<LayoutAnchorable>().Select(content => content.ContentId).ToArray();

        [Fact]
        public void A_saved_page_loads_with_its_widgets_made_by_the_page_and_saves_back_the_same()
        {
            var asked = new List<string>();
            var host = Load(Page, (sender, e) =>
            {
                asked.Add(e.Model.ContentId);
                e.Content = new Widget();
            });

            Assert.Equal(new[] { "HotBlockMT", "BlockRotationMT", "KeyStatisticsMT", "MiniChartGroupMT" }, asked);
            var panes = host.Layout.Descendents<LayoutAnchorablePane>().ToList();
            Assert.Equal(3, panes.Count);
            Assert.Equal(2, panes[0].ChildrenCount);
            var hot = panes[0].Children[0];
            Assert.Same(host.Layout, hot.Root);
            Assert.Same(hot, ((Widget)hot.Content).DockingLayout);
            Assert.True(hot.IsDefault && hot.IsSelected && !hot.IsBlank);
            Assert.False(panes[0].Children[1].CanClose);
            Assert.Equal(1464, hot.FloatingLeft);
            Assert.IsType<LayoutAnchorablePaneGroup>(panes[1].Parent);

            Assert.True(XNode.DeepEquals(XDocument.Parse(Page), Save(host)));
        }

        [Fact]
        public void Contents_the_page_cancels_leave_the_layout_with_the_panes_and_groups_they_emptied()
        {
            var host = Load(Page, (sender, e) => e.Cancel = e.Model.ContentId != "BlockRotationMT");

            Assert.Equal(new[] { "BlockRotationMT" }, Ids(host));
            var root = host.Layout.RootPanel;
            Assert.IsType<LayoutAnchorablePane>(Assert.Single(root.Children));
        }

        [Theory]
        [InlineData("<LayoutRoot><LayoutPanel><LayoutAnchorable /></LayoutPanel></LayoutRoot>")]
        [InlineData("<LayoutRoot><LayoutAnchorablePane /></LayoutRoot>")]
        [InlineData("<Layout><LayoutPanel /></Layout>")]
        [InlineData("<LayoutRoot><LayoutPanel DockWidth=\"wide\" /></LayoutRoot>")]
        [InlineData("<LayoutRoot><LayoutPanel>")]
        public void A_file_that_is_no_layout_throws_and_the_current_layout_stays(string xml)
        {
            var path = Path.Combine(_folder, "bad.config");
            File.WriteAllText(path, xml);
            var host = new Host();
            var before = host.Layout;

            var error = Record.Exception(() => new XmlLayoutSerializer(host).Deserialize(path));

            Assert.True(error is FormatException || error is XmlException, error?.ToString());
            Assert.Same(before, host.Layout);
        }

        [Fact]
        public void Closing_contents_takes_out_the_panes_and_groups_they_empty()
        {
            var host = Load(Page);
            var contents = host.Layout.Descendents<LayoutAnchorable>().ToDictionary(content => content.ContentId);

            contents["KeyStatisticsMT"].Close();
            Assert.Equal(new[] { "HotBlockMT", "BlockRotationMT", "MiniChartGroupMT" }, Ids(host));
            Assert.Null(contents["KeyStatisticsMT"].Parent);
            Assert.Equal(2, host.Layout.RootPanel.ChildrenCount);

            contents["MiniChartGroupMT"].Close();
            Assert.Single(host.Layout.RootPanel.Children);

            contents["HotBlockMT"].Close();
            contents["BlockRotationMT"].Close();
            Assert.Empty(host.Layout.RootPanel.Children);
            Assert.NotNull(host.Layout.RootPanel);
        }

        [Fact]
        public void A_dropped_pane_shares_the_target_share_in_its_panel_or_wraps_both_in_a_group_across_it()
        {
            var host = Load(Page);
            var first = host.Layout.Descendents<LayoutAnchorablePane>().First();
            var updates = 0;
            host.Layout.Updated += (sender, e) => updates++;

            first.Drop(new LayoutAnchorablePane(new LayoutAnchorable { ContentId = "Right" }), DropTargetType.AnchorablePaneDockRight);
            first.Drop(new LayoutAnchorablePane(new LayoutAnchorable { ContentId = "Below" }), DropTargetType.AnchorablePaneDockBottom);

            Assert.True(updates > 0);
            var panel = Save(host).Root.Element("LayoutPanel");
            var columns = panel.Elements().ToList();
            Assert.Equal(new[] { "LayoutAnchorablePaneGroup", "LayoutAnchorablePane", "LayoutAnchorablePaneGroup" }, columns.Select(column => column.Name.LocalName));
            Assert.Equal("381*", (string)columns[0].Attribute("DockWidth"));
            Assert.Equal("Vertical", (string)columns[0].Attribute("Orientation"));
            Assert.Equal(new[] { "HotBlockMT", "Below" }, columns[0].Elements().Select(pane => (string)pane.Element("LayoutAnchorable").Attribute("ContentId")));
            Assert.Equal("381*", (string)columns[1].Attribute("DockWidth"));
            Assert.Equal("Right", (string)columns[1].Element("LayoutAnchorable").Attribute("ContentId"));
        }

        [Fact]
        public void A_pane_dropped_inside_or_on_a_blank_pane_joins_it_as_tabs_and_an_anchorable_has_one_pane()
        {
            var host = Load(@"<LayoutRoot><LayoutPanel>
                <LayoutAnchorablePane><LayoutAnchorable ContentId=""A"" IsSelected=""True"" /></LayoutAnchorablePane>
                <LayoutAnchorablePane><LayoutAnchorable /></LayoutAnchorablePane>
                <LayoutAnchorablePane><LayoutAnchorable ContentId=""C"" /><LayoutAnchorable ContentId=""D"" /></LayoutAnchorablePane>
                </LayoutPanel></LayoutRoot>");
            var panes = host.Layout.Descendents<LayoutAnchorablePane>().ToList();
            var c = panes[2].Children[0];

            panes[0].Drop(new LayoutAnchorablePane(c), DropTargetType.AnchorablePaneDockInside);
            Assert.Same(panes[0], c.Parent);
            Assert.Equal(new[] { false, true }, panes[0].Children.Select(content => content.IsSelected));
            Assert.Equal(new[] { "D" }, panes[2].Children.Select(content => content.ContentId));

            panes[1].Drop(panes[2], DropTargetType.AnchorablePaneDockLeft);
            Assert.Equal(new[] { "D" }, panes[1].Children.Select(content => content.ContentId));
            Assert.Null(panes[2].Parent);

            panes[1].Children.Add(panes[0].Children[0]);
            host.Layout.CollectGarbage();
            Assert.Equal(new[] { "C", "D", "A" }, Ids(host));
            Assert.Equal(2, host.Layout.RootPanel.ChildrenCount);
        }

        [Fact]
        public void Content_tells_its_widget_header_page_flag_and_display_mode()
        {
            var host = Load(Page);
            host.Layout.LayoutFlag = 1;
            host.Layout.DisplayMode = DisplayModel.ReadOnly;
            var content = host.Layout.Descendents<LayoutAnchorable>().First();
            var widget = new Widget();

            content.Content = widget;
            widget.DockingLayout.SetHeaderText("600000 Bank");

            Assert.Equal("600000 Bank", content.Title);
            Assert.Equal(1, widget.DockingLayout.LayoutFlag);
            Assert.Equal(DisplayModel.ReadOnly, widget.DockingLayout.DisplayModel);
            Assert.False(widget.DockingLayout.IsFloating);
            content.Close();
            Assert.Equal(0, widget.DockingLayout.LayoutFlag);
            Assert.Equal(DisplayModel.Normal, widget.DockingLayout.DisplayModel);
        }
    }
}
