/*
 * A WPF popup card that shows an anchor's avatar and circle name, an introduction, up to three
 * keyword tags and the anchor's credential lines. The constructor builds the whole element tree
 * once, through Create_Dockpanel and its Add_ helpers, and keeps the elements that change in
 * fields. Assigning CurrentAnchor runs UpdateUI, which only rewrites the contents and visibility
 * of those fixed elements. Colours come from key-based SDK helpers and from
 * LiveShowCacheData.blue_brush. Any exception inside UpdateUI is caught and ignored, so the view
 * can be left partly updated.
 */
using System;
using Weldalio.Sdk.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Weldalio.Sdk;
using Module.LiveShow;

namespace Module.LiveShow
{
    class AnchorMessagePopop : Popup
    {
        Anchor _Anchor;
        /// <summary>
        /// The setter stores the anchor and then refreshes the UI. UpdateUI rewrites KeyTags on
        /// this same object. Assigning null leaves the previous anchor's display in place, because
        /// UpdateUI returns at once.
        /// </summary>
        public Anchor CurrentAnchor { get { return this._Anchor; } set { this._Anchor = value; UpdateUI(this._Anchor); } }

        /// <summary>
        /// Holds the sections stacked in the order Create_Dockpanel adds them: header,
        /// introduction, tags, anchor info. Create_Dockpanel fixes its width at 332.
        /// </summary>
        private StackPanel Content_Panel = new StackPanel() { Orientation = Orientation.Vertical };
        private Border Content_Border = new Border();

        /// <summary>
        /// HeadImage (45 px, in the header) and HeadImage1 (36 px, in the anchor info section)
        /// always get the same image. Their placeholder text stays until UpdateUI replaces Content.
        /// </summary>
        private Label HeadImage = new Label() { Margin = new System.Windows.Thickness(0, 7, 0, 0), Width = 45, Height = 45, BorderThickness=new System.Windows.Thickness(0), Content = "头像" };

        private TextBlock txtInfo = new TextBlock() { Margin = new System.Windows.Thickness(5, 0, 5, 0) };
        private Label CircleNameLabel = new Label() { FontSize=14, Foreground=System.Windows.Media.Brushes.White, Width = 332, HorizontalContentAlignment = HorizontalAlignment.Center};
        private Label TagsLabel = new Label() {  Content = "", HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, };

        private Label HeadImage1 = new Label() { Margin = new System.Windows.Thickness(5, 0, 0, 0), Width = 36, Height = 36, BorderThickness=new System.Windows.Thickness(0),Content = "头像" };
        /// <summary>
        /// Rebuilt on every update where KeyTags is non-null. When KeyTags is null, the previous
        /// anchor's tags stay.
        /// </summary>
        WrapPanel Wrap_Panel = new WrapPanel() { Orientation = Orientation.Horizontal, MinHeight = 20 };

        /// <summary>
        /// Switched between Hidden and Visible, never Collapsed, so it keeps its layout slot even
        /// when empty.
        /// </summary>
        TextBlock CertificatedTitle = new TextBlock() { MinHeight=0 };
       
        TextBlock certNoTextBlock = new TextBlock() { FontSize=13};
        
        TextBlock brokeragenameTextBlock = new TextBlock() { FontSize=13};
      
        TextBlock locationTextBlock = new TextBlock() { FontSize=13};
        
        TextBlock departnameTextBlock = new TextBlock() { FontSize=13};


       

        /// <summary>
        /// Builds the tree first, then wraps the panel in a 1 px blue border and makes that border
        /// the popup's single child.
        /// </summary>
        public AnchorMessagePopop()
        {

            Create_Dockpanel();
            Content_Border.BorderThickness = new Thickness(1);
            Content_Border.BorderBrush = LiveShowCacheData.blue_brush;
            Content_Border.Child = Content_Panel;

            Content_Panel.SetBackgroundKey("Color.AnchorBack");

            this.Child = Content_Border;


        }

        /// <summary>
        /// Fills the prebuilt elements from an anchor. Steps run in this order: avatars,
        /// introduction, circle name, certificate title, tags, then credential lines. Each optional
        /// element is reset to Hidden before it is conditionally shown.
        /// </summary>
        private void UpdateUI(Anchor _Anchor)
        {
            // An exception at any step stops the update at that point and is swallowed. Steps
            // already done stay applied.
            try
            {
                if (_Anchor == null) return;

                // The special Fid loads a bundled resource into both avatar labels. All other
                // anchors get two separate images built from the same AvatarUrl.
                if (_Anchor.Fid == "-100")
                {
                    
                    HeadImage.Content = LiveShowCacheData.GetResImage("res/talvinor.png");
                    HeadImage1.Content = LiveShowCacheData.GetResImage("res/talvinor.png");

                }
                else
                {
                    HeadImage.Content = LiveShowCacheData.get_Fill_image(_Anchor.AvatarUrl);
                    HeadImage1.Content = LiveShowCacheData.get_Fill_image(_Anchor.AvatarUrl);
                }
                // A null introduction gives empty text. Any other introduction is prefixed with a
                // run of spaces as first-line indentation.
                txtInfo.Text = _Anchor.Introduction == null ? "" : "         " + _Anchor.Introduction;
                CircleNameLabel.Content = _Anchor.CircleName == null ? "" : _Anchor.CircleName;

               
                // Hiding first means a title from an earlier anchor never shows for one without a
                // title. Only its visibility is reset, not its Text.
                CertificatedTitle.Visibility = System.Windows.Visibility.Hidden;
                if (_Anchor.CertificatedTitle != null && _Anchor.CertificatedTitle.Length != 0)
                {
                    CertificatedTitle.Visibility = System.Windows.Visibility.Visible;
                    CertificatedTitle.Text = _Anchor.CertificatedTitle;

                }

                //关键字
                if (_Anchor.KeyTags != null)
                {
                    // Clearing before the rebuild stops tags piling up across updates.
                    Wrap_Panel.Children.Clear();
                    // Strips the JSON-array punctuation. For example ["stocks", "futures",
                    // "funds", "bonds"] becomes stocks, futures, funds, bonds. Because the result
                    // is written back to the anchor, a repeat update on the same object finds
                    // nothing left to strip and gives the same tags.
                    _Anchor.KeyTags = _Anchor.KeyTags.Replace("[", "");
                    _Anchor.KeyTags = _Anchor.KeyTags.Replace("]", "");
                    _Anchor.KeyTags = _Anchor.KeyTags.Replace("\r\n", "");
                    _Anchor.KeyTags = _Anchor.KeyTags.Replace("\"", "");

                    string[] textArray = _Anchor.KeyTags.Split(',');

                    // A borderless 10 px spacer that indents the first tag.
                    Label keyLabel2 = new Label() { Width = 10, BorderThickness=new System.Windows.Thickness(0) };
                    Wrap_Panel.Children.Add(keyLabel2);

                    for (int i = 0; i < textArray.Length; i++)
                    {
                        // Caps the tags at three. In the example above, bonds is dropped.
                        if (i >= 3)
                            break;

                        // Removes every space, inner ones included, from the first piece only.
                        // Later pieces keep the space that followed the comma, so the second tag
                        // is " futures".
                        if (i == 0)
                            textArray[i] = textArray[i].Replace(" ", "");
                       Label keyLabel = new Label()
                        {
                           
                            Content = textArray[i],
                            Margin = new System.Windows.Thickness(3, 5, 3, 3),
                             BorderThickness=new Thickness(1),
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center

                        };

                       keyLabel.SetBorderBrushKey("Brush.Border");
                        Wrap_Panel.Children.Add(keyLabel);
                    }

                }


                // All four credential lines are hidden before the branches below, so fields this
                // anchor lacks stay hidden. Their old Text is not cleared.
                certNoTextBlock.Visibility = System.Windows.Visibility.Hidden;

              
                brokeragenameTextBlock.Visibility = System.Windows.Visibility.Hidden;
               
               locationTextBlock.Visibility = System.Windows.Visibility.Hidden;
                
               departnameTextBlock.Visibility = System.Windows.Visibility.Hidden;

               CertificatedTitle.SetForegroundKey("TabItem.Static.Foreground");
               certNoTextBlock.SetForegroundKey("TabItem.Static.Foreground");
               brokeragenameTextBlock.SetForegroundKey("TabItem.Static.Foreground");
               locationTextBlock.SetForegroundKey("TabItem.Static.Foreground");
               departnameTextBlock.SetForegroundKey("TabItem.Static.Foreground");

                // IsMutiLive "0" uses only the first record. "1" uses the matching record(s)
                // below. An empty list, or any other IsMutiLive value including null, leaves every
                // credential line hidden.
                if (_Anchor.ListAnchorMsg.Count != 0 && _Anchor.IsMutiLive=="0")
                {
                    // Each line is shown only when its field is non-null and non-empty. Its text
                    // is a fixed prefix followed by the value.
                    if (_Anchor.ListAnchorMsg[0].certNo != null && _Anchor.ListAnchorMsg[0].certNo.Length != 0)
                    {
                        certNoTextBlock.Visibility = System.Windows.Visibility.Visible;
                        certNoTextBlock.Text = "证券职业资格号: " + _Anchor.ListAnchorMsg[0].certNo;
                    }
                    
                    if (_Anchor.ListAnchorMsg[0].brokeragename != null && _Anchor.ListAnchorMsg[0].brokeragename.Length != 0)
                    {
                        brokeragenameTextBlock.Visibility = System.Windows.Visibility.Visible;
                        brokeragenameTextBlock.Text = "所在机构: " + _Anchor.ListAnchorMsg[0].brokeragename;
                    }
                    if (_Anchor.ListAnchorMsg[0].location != null && _Anchor.ListAnchorMsg[0].location.Length != 0)
                    {
                        locationTextBlock.Visibility = System.Windows.Visibility.Visible;
                        locationTextBlock.Text = "所在地: " + _Anchor.ListAnchorMsg[0].location;
                    }
                    if (_Anchor.ListAnchorMsg[0].departname != null && _Anchor.ListAnchorMsg[0].departname.Length != 0)
                    {
                        departnameTextBlock.Visibility = System.Windows.Visibility.Visible;
                        departnameTextBlock.Text = "营业部: " + _Anchor.ListAnchorMsg[0].departname;
                    }
                }
                else if (_Anchor.ListAnchorMsg.Count != 0 && _Anchor.IsMutiLive=="1")
                {
                    // Scans every record and uses those whose userId equals AnChorUserID by
                    // ordinal string comparison. If none match, nothing is shown. If several
                    // match, later ones overwrite the text of earlier ones, but an empty field in
                    // a later record keeps the earlier value.
                    foreach (var Model in _Anchor.ListAnchorMsg)
                    {
                        if (Model.userId == _Anchor.AnChorUserID)
                        {
                            if (Model.certNo != null && Model.certNo.Length != 0)
                            {
                                certNoTextBlock.Visibility = System.Windows.Visibility.Visible;
                                certNoTextBlock.Text = "证券职业资格号: " + Model.certNo;
                            }
                            if (Model.brokeragename != null && Model.brokeragename.Length != 0)
                            {
                                brokeragenameTextBlock.Visibility = System.Windows.Visibility.Visible;
                                brokeragenameTextBlock.Text = "所在机构: " + Model.brokeragename;
                            }
                            if (Model.location != null && Model.location.Length != 0)
                            {
                                locationTextBlock.Visibility = System.Windows.Visibility.Visible;
                                locationTextBlock.Text = "所在地: " + Model.location;
                            }
                            if (Model.departname != null && Model.departname.Length != 0)
                            {
                                departnameTextBlock.Visibility = System.Windows.Visibility.Visible;
                                departnameTextBlock.Text = "营业部: " + Model.departname;
                            }
                        }
                    }

                   
                }


            }
            catch (Exception)
            {
              
            }

        }

        /// <summary>
        /// The order of these calls sets the vertical order of the sections. It must run only once,
        /// because re-adding the field elements would give them a second parent, and WPF rejects
        /// that.
        /// </summary>
        private void Create_Dockpanel()
        {
            Content_Panel.Width = 332;
            Add_Head_Panel();
            Add_LiveRoom_Intro();
            Add_KeyTags();
            Add_Anchor_Msg();
        }


        /// <summary>
        /// Both children are docked Top, so the avatar sits above the 332-wide, centred circle
        /// name.
        /// </summary>
        private void Add_Head_Panel() {
            DockPanel Head_Dock = new DockPanel();

            DockPanel.SetDock(HeadImage, Dock.Top);
            DockPanel.SetDock(CircleNameLabel, Dock.Top);
            Head_Dock.Children.Add(HeadImage);
            Head_Dock.Children.Add(CircleNameLabel);
            Content_Panel.Children.Add(Head_Dock);

            

        }
        private void Add_LiveRoom_Intro() {

          // Each section starts with a header from Create_Info_Head_Style; the argument is the
          // text key for its title.
          DockPanel Intro_Head= Create_Info_Head_Style("LiveShow.LiveBrif");
          Content_Panel.Children.Add(Intro_Head);


          this.txtInfo.SetForegroundKey("TabItem.Static.Foreground");
          this.txtInfo.TextWrapping = TextWrapping.Wrap;
          DockPanel.SetDock(txtInfo, Dock.Bottom);
          Content_Panel.Children.Add(this.txtInfo);


        
        
        }

        private void Add_KeyTags() {

            DockPanel Tags_Head = Create_Info_Head_Style("LiveShow.LiveTag");
            // The extra 3 px top margin separates the tags header from the introduction text.
            Tags_Head.Margin = new System.Windows.Thickness(0,3,0,0);
            Content_Panel.Children.Add(Tags_Head);


            DockPanel.SetDock(Wrap_Panel, Dock.Bottom);
            Content_Panel.Children.Add(Wrap_Panel);

        
        }
        private void Add_Anchor_Msg() {

            DockPanel Anchor_Head = Create_Info_Head_Style("LiveShow.LiverInfo");
            Content_Panel.Children.Add(Anchor_Head);


            // Two columns: the avatar column on the left, then the credential column. MinHeight 60
            // keeps the section from shrinking when every line is hidden.
            DockPanel Anchor_Panel = new DockPanel() {Margin=new System.Windows.Thickness(0,5,0,0),MinHeight=60 };
            DockPanel head_panel = new DockPanel();
            
            DockPanel.SetDock(HeadImage1, Dock.Top);
            DockPanel.SetDock(head_panel, Dock.Left);
            head_panel.Children.Add(HeadImage1);
            // An empty label after the avatar takes the rest of head_panel, since a DockPanel's
            // last child fills the remaining space by default.
            head_panel.Children.Add(new Label());
            Anchor_Panel.Children.Add(head_panel);




            // Stacks the title and the four credential lines in a fixed top-to-bottom order.
            // Hidden lines keep their slots, so visible lines do not shift up.
            DockPanel Anchor_Info = new DockPanel() {Margin=new System.Windows.Thickness(5,0,0,5) };
            DockPanel.SetDock(CertificatedTitle, Dock.Top);
            DockPanel.SetDock(certNoTextBlock, Dock.Top);
            DockPanel.SetDock(brokeragenameTextBlock, Dock.Top);
            DockPanel.SetDock(locationTextBlock, Dock.Top);
            DockPanel.SetDock(departnameTextBlock, Dock.Top);


            Anchor_Info.Children.Add(CertificatedTitle);
            Anchor_Info.Children.Add(certNoTextBlock);
            Anchor_Info.Children.Add(brokeragenameTextBlock);
            Anchor_Info.Children.Add(locationTextBlock);
            Anchor_Info.Children.Add(departnameTextBlock);

            // Added last, so by default it fills the space to the right of the avatar column.
            DockPanel.SetDock(Anchor_Info, Dock.Left);
            Anchor_Panel.Children.Add(Anchor_Info);




            Content_Panel.Children.Add(Anchor_Panel);
        }

        /// <summary>
        /// Builds a section header: an empty label, a top row with a 3×15 blue bar and the keyed
        /// title text, and a 1 px-high, 300-wide rule docked at the bottom.
        /// </summary>
        private DockPanel Create_Info_Head_Style(string txt_key) {
            DockPanel result = new DockPanel();

            DockPanel Top_DockPanel = new DockPanel();
          
           
            Border leftBorder = new Border() { Width = 3, Height = 15 };
            leftBorder.Background = LiveShowCacheData.blue_brush;
            DockPanel.SetDock(leftBorder, Dock.Left);
            
            TextBlock textBlock = new TextBlock() {  Margin=new System.Windows.Thickness(5,0,0,0)};
            textBlock.set_ui_text(txt_key);
            textBlock.SetForegroundKey("TabItem.Static.Foreground");
            DockPanel.SetDock(textBlock, Dock.Left);
            Top_DockPanel.Children.Add(leftBorder);
            Top_DockPanel.Children.Add(textBlock);
            result.Children.Add(new Label());

            Border Bottom_Border = new Border() { Height = 1, Width = 300 };
            Bottom_Border.SetBackgroundKey("Brush.Border");



            DockPanel.SetDock(Top_DockPanel, Dock.Top);
            DockPanel.SetDock(Bottom_Border, Dock.Bottom);
            
            result.Children.Add(Top_DockPanel);
            result.Children.Add(Bottom_Border);

            DockPanel.SetDock(result, Dock.Top);

            return result;
        }

         /// <summary>
         /// Builds a tag as text with a 4 px margin at font size 14 inside a 1 px border. Both the
         /// text and the border use the static tab foreground key.
         /// </summary>
         Border Create_Key_Tag_Border(string text_str) {
             Border result = new Border() { BorderThickness = new Thickness(1) };

            TextBlock text = new TextBlock() { Text = text_str, Margin = new System.Windows.Thickness(4), FontSize = 14 };
            text.SetForegroundKey("TabItem.Static.Foreground");
            result.SetBorderBrushKey("TabItem.Static.Foreground");
            result.Child = text;
            return result;
        
        
        }
        

    }

   

  

    

}
