/*
 * Shows the version history panel: RequestDataAsync fetches JSON from the upgrade URL with the
 * running exe version, handle_requestor reads data.title, data.description and
 * data.introductionLink, and MakeLayout builds a title, one sliding row per description line and,
 * when a link is present, a details button. Each row slides in from the left over three seconds
 * once loaded. The details button's icon comes from the theme's drawings, is recolored with the C4
 * brush while hovered, and is reloaded on Loaded when the theme name has changed since
 * construction. The panel stays empty until RequestDataAsync succeeds.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.UI;
using Jalsavan.Sdk;
using Weldalio.Util;


namespace Weldalio.CompositeControl
{
    /// <summary> 版本历史界面
    /// </summary>
    public class VersionHistory:UserControl,INewThemeColorChangedInterface
    {
        public List<string> Content_List;
        public string Detail_Url;
        /// <summary>
        /// Field shared by every MakeLayout call, which appends to it rather than clearing it.
        /// </summary>
        StackPanel Mainpanel = new StackPanel
        {
            Orientation = Orientation.Vertical, 
        };
        private Image image;
        /// <summary>
        /// Base URL of the upgrade service; RequestDataAsync concatenates the query parameters
        /// directly after it.
        /// </summary>
        private string UpdateUrl = HttpManager.GetReplaceUrl(UrlType.upgrade_base_path);

        /// <summary>
        /// One DrawingImage reused for every hover: MouseEnter points the icon at it, and both
        /// hover handlers only replace its Drawing.
        /// </summary>
        private DrawingImage drawing_image = new DrawingImage();

        #region 主题色颜色配置名称
        /// <summary>
        /// Starts as the theme name at construction; HandleThemeColorChanged compares against it to
        /// decide whether the icon must be reloaded.
        /// </summary>
        public string ColorProfileName
        {
            get;
            set;
        } = ResourcesManager.Current.ThemeName;
        #endregion

        public VersionHistory()
        {
           
        }

        public async System.Threading.Tasks.Task<bool> RequestDataAsync()
        {           
            // E.g. with exe version 1.2.3 the request is UpdateUrl + "version=1.2.3&reset=true".
            string jsonstr = await HttpHelper.HttpGetStringAsync(UpdateUrl + "version=" + ApplicationHelper.GetExeVersion() + "&reset=true");

            // False on an empty response or any parse failure; true means the layout has been
            // built and set as Content.
            return handle_requestor(jsonstr);
        }

        /// <summary>
        /// 组装ui界面
        /// </summary>
        /// <param name="title"></param>
        /// <param name="ListDescriptions"></param>
        /// <param name="detailUrl"></param>
        private void MakeLayout(string title, List<string> ListDescriptions,string detailUrl)
        {
            // LastChildFill is off so the details button, docked bottom as the last child, keeps
            // its natural size instead of stretching.
            DockPanel doc = new DockPanel()
            {
                LastChildFill = false,
            };

            var label = new Label
            {
                Content = title,
                FontSize = 20,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 20, 0, 20),
            };

            label.SetForegroundKey(BrushKeys.SecurityName);
            Mainpanel.Children.Add(label);

            foreach (var text in ListDescriptions)
            {
                FrameworkElement child = MakeTerseItem(text);
                Mainpanel.Children.Add(child);
            }

            doc.AddChild(Mainpanel, Dock.Top);
            Detail_Url = detailUrl;
            // The details button, and with it the theme-reload hook on Loaded, exists only when
            // the link is non-empty.
            if(!string.IsNullOrEmpty(detailUrl))
            {
                doc.AddChild(MakeDetailButton(), Dock.Bottom);
            }
            this.Content = doc;
        }

        private FrameworkElement MakeDetailButton()
        {
            DockPanel dock = new DockPanel();
            TextBlock text = new TextBlock { Text = "了解详情" };
            Image update_tip = new Image
            {
                Margin = new Thickness(0, 0, 2, 0),
                
            };
            update_tip.Height = 14;
            update_tip.Width = 14;
            dock.Children.Add(text);
            dock.Children.Add(update_tip);
            DockPanel.SetDock(update_tip, Dock.Left);
            DockPanel.SetDock(text, Dock.Right);
            
            // The icon is kept in image so HandleThemeColorChanged can reload its drawing; the
            // Loaded hook runs that check each time the control is loaded.
            update_tip.Source = Theme.Drawings["DrawingGroup.UpdateTip"];
            image = update_tip;
            this.Loaded += OnThemeColorLoaded;

            dock.MouseEnter += (sender, e) =>
            {
                // Recolors a clone, so the drawing from Theme.Drawings itself is left unchanged;
                // each child's original brush is written to Tag, so with several children Tag ends
                // up holding the last one's brush, and C4 replaces them all.
                var drawing = ((update_tip.Source as DrawingImage).Drawing as DrawingGroup).Clone();

                Brush brush = Theme.Brushes[BrushKeys.C4];
                foreach (GeometryDrawing d in drawing.Children)
                {
                    update_tip.Tag = d.Brush;
                    d.Brush = brush;
                }
                drawing_image.Drawing = drawing;
                update_tip.Source = drawing_image;
            };
            dock.MouseLeave += (sender, e) =>
            {
                // After MouseEnter the source is drawing_image, so this clones the recolored
                // drawing and puts the single brush saved in Tag back on every child.
                var dg = (update_tip.Source as DrawingImage).Drawing as DrawingGroup;
                if(dg != null)
                {
                    DrawingGroup drawing = dg.Clone();
                    foreach (GeometryDrawing d in drawing.Children)
                    {
                        d.Brush = update_tip.Tag as Brush;
                    }
                    drawing_image.Drawing = drawing;
                }
            };

            Button button = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Content = dock,
                Margin = new Thickness(0, 0, 15, 15),
            };

            button.Click += delegate(object sender, RoutedEventArgs e)
            {
                // Reads the field at click time, so it opens whatever Detail_Url holds then.
                ExplorerHelper.OpenHttp(Detail_Url);
            };

            return button;


        }

        /// <summary>
        /// Each row is a DockPanel with the text label followed by an empty Label colored DataRise,
        /// both docked left, so the colored strip sits right after the text.
        /// </summary>
        protected virtual FrameworkElement MakeTerseItem(string text)
        {
            DockPanel doc = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(0,3,0,3),
            };

            Label signel = new Label();
            signel.SetBackgroundKey(BrushKeys.DataRise);

            Label terse_label = new Label
            {
                Content = text,
                HorizontalContentAlignment = HorizontalAlignment.Left, 
                Padding = new Thickness(80, 4, 15, 4),
            };
            terse_label.SetBackgroundKey(BrushKeys.F3);
            doc.AddChild(terse_label, Dock.Left);
            doc.AddChild(signel, Dock.Left);

            TranslateTransform transform = new TranslateTransform
            {
                X = 0,
            };
            DoubleAnimation TransDoubleAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(3)),
            };
            doc.RenderTransform = transform;
            // The start offset needs ActualWidth, which is known only after layout, so the
            // animation is set up in Loaded: a 300-pixel-wide row starts at X=-300 and moves to 0
            // over three seconds.
            doc.Loaded += (sender, e) =>
            {
                TransDoubleAnimation.From = -doc.ActualWidth;
                TransDoubleAnimation.To = 0;
                transform.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimation);
            };
            return doc;
        }

        protected virtual FrameworkElement MakeNormalItem(string text)
        {
            Label testlabel = new Label
            {
                Content = new TextBlock() { Text = text, TextWrapping = TextWrapping.Wrap },
                MaxWidth = 400,

            };
            // Style alternates by the text's position in Content_List: even indexes get orange-red
            // text, odd ones a border brush and a 10-pixel bottom margin; IndexOf returns the
            // first match, so repeated texts share the style of their first occurrence.
            if (Content_List.IndexOf(text) % 2 == 0)
            {
                testlabel.Foreground = Factory.CreateFrozenSolidColorBrush(Colors.OrangeRed);
            }
            else
            {
                testlabel.SetBorderBrushKey(BrushKeys.F3);
                testlabel.Margin = new Thickness(0, 0, 0, 10);
            }

            return testlabel;
        }

        /// <summary>
        /// 皮肤切换
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {

            if (this.IsLoaded)
            {
                HandleThemeColorChanged();
            }
        }

        /// <summary>
        /// 主题色切换
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // Reloads only when the theme name differs from the last recorded one; a failed lookup
            // is swallowed, but the new name is still recorded, so the same theme is not tried
            // again.
            if (ColorProfileName != ResourcesManager.Current.ThemeName)
            {
                try
                {
                    image.Source = Theme.Drawings["DrawingGroup.UpdateTip"];
                }
                catch (Exception)
                {
                }
                ColorProfileName = ResourcesManager.Current.ThemeName;
            }
        }



        /// <summary>
        /// 解析版本历史数据
        /// </summary>
        private bool handle_requestor(string jsontext)
        {
            try
            {
           

                if (string.IsNullOrEmpty(jsontext))
                {
                    //请求出问题
                    return false;
                }
                // A missing data, title, description or introductionLink key yields null and the
                // following ToString throws, which the catch turns into false.
                JToken data = JsonHelper.GetJObjectByString(jsontext)["data"];
                //创建输出的版本历史内容
                string title = data["title"].ToString();
                 // Splits on '\n' only, so "a\nb" gives two rows, any '\r' from CRLF text stays at
                 // the end of each line, and an empty line still becomes a row.
                 string[] descript_array = data["description"].ToString().Split('\n');
                string introductionLink = data["introductionLink"].ToString();
                MakeLayout(title, descript_array.ToList(),introductionLink);

                return true;


            }
            catch (Exception)
            {
                return false;
            }

        }
    }
}
