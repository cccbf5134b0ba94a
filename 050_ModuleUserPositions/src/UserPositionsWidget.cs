/*
 * Exposes a module whose widget hosts a web control and relays a security to grouped controls. The
 * exported module creates the widget, and the widget's default layout builds its web content only
 * when the layout raises Loaded while visible. cast_security walks the visual children of
 * ParentLayout and sets Security on the grouped controls that match this widget's cast group or
 * groups.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Module.UserPositions
{
    [Export(typeof(ViewableModule))] 
	public class UserPositionsModule:ViewableModule
	{
        public UserPositionsModule()
		{
        }

        public override ModuleKey key
        {
			get
            {
                return InternalKeys.UserPositions;
			}
		}

        public override Widget CreateWidget()
        {
           return new UserPositionsWidget(this);
        }
	}
        
    public class UserPositionsWidget:Widget
    {
        public UserPositionsWidget (ViewableModule parent_module) : base(parent_module)
        {
        }
       
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            this.SetBackgroundKey("Brush.Module");
            // Content is built on Loaded, not here, so CreateWidgetContent can check the layout's
            // visibility first.
            layout.Loaded += new RoutedEventHandler(CreateWidgetContent);

            return layout;
        }

        void CreateWidgetContent(object sender, RoutedEventArgs e)
        {
            WidgetLayout layout = this.GetDefaultLayout();

            // Returning before the unsubscribe below keeps the handler attached, so a layout that
            // is hidden now gets its content on a later Loaded.
            if (!layout.IsVisible)
                return;

            WebControl webcontrol = new WebControl(ParentModule);
            layout.Content = webcontrol;
            
            webcontrol._webbrowser.Visible = true;

            IsVisibleChanged += (sender1, e1) =>
            {
                
            };
            // Detaching after the content is built stops a later Loaded from creating a second web
            // control.
            layout.Loaded -= new RoutedEventHandler(CreateWidgetContent);
        }

        public override void StartDataFeed()
        {
           
        }

        public override void StopDataFeed()
        {
           
        }

        public  void cast_security(Security security)
        {
            foreach (ISecuritySettable control in Helpers.find_visual_children<ISecuritySettable>(ParentLayout))
            {
                // Controls that cannot be grouped are skipped, even if they can take a security.
                if (control is IGroupable)
                {
                    IGroupable group_accepter_control = control as IGroupable;

                    if (group_accepter_control.CastGroup == CastGroup && group_accepter_control !=this)
                    {
                        control.Security = security;
                    }

                    // A UserPositionsWidget whose group appears in CastGroups also receives the
                    // security. For example, with CastGroups holding "A", a UserPositionsWidget in
                    // group "A" is set even if its group differs from CastGroup.
                    if (CastGroups != null && CastGroups.IndexOf(group_accepter_control.CastGroup) >= 0 && control is UserPositionsWidget)
                    {
                        control.Security = security;
                    }
                }
            }       
        }

        public override void MarketChanged(string market)
        {
          
        }
    }
}
