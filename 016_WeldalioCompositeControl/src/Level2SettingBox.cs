/*
 * Hosts the permission panels in a two-column grid. The home panel and the level1 and level2
 * result panels overlap in the 158-wide left column, and an example list fills the 323-wide right
 * column. Clicking the home panel's tip or up label logs in again in the background, then replaces
 * the home panel with whichever result panel the new token grants.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Weldalio.CompositeControl
{
    public class Level2SettingBox : UserControl
    {
        private Level2SettinHome home = new Level2SettinHome();
        private Level1Setting level1 = new Level1Setting()
        { Visibility = Visibility.Collapsed };
        private Level2Setting level2 = new Level2Setting()
        { Visibility = Visibility.Collapsed };
        private Level2ExampleItems RightCtrol = new Level2ExampleItems();
        private Grid tag = new Grid();
        public Button BuyL2Button
        {
            get
            {
                // Exposes the level1 panel's buy button, so outside handlers run alongside its
                // built-in purchase-page handler.
                return this.level1.button;
            }
        }

        public Level2SettingBox() : base()
        {
            home.tip2.MouseDown += HandleUpdateLevelPermision;
            home.UpLab.MouseDown += HandleUpdateLevelPermision;
            // Children without Grid.SetColumn stay in column 0, so these three overlap and
            // visibility alone decides which one shows. Both level panels start collapsed.
            tag.Children.Add(home);
            tag.Children.Add(level1);
            tag.Children.Add(level2);
            tag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(158, GridUnitType.Pixel) });
            tag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(323, GridUnitType.Pixel) });
            tag.Children.Add(RightCtrol);
            Grid.SetColumn(RightCtrol, 1);
            Content = tag;
        }

        private void HandleUpdateLevelPermision(object obj, MouseButtonEventArgs e)
        {
            HandleUpdateLevelPermision();
        }

        public void HandleUpdateLevelPermision()
        {
            // StartNew with an async lambda returns a task that wraps another task. Unwrap yields
            // the inner task, so the fault continuation also sees failures from the awaited
            // AuthAsync, not only those before the first await. If authentication fails, its base
            // exception message is shown on the UI thread and the home panel stays visible.
            Task.Factory.StartNew(async () =>
            {
                // The new token is stored in the shared NewProtocol.CurrentToken before the UI is
                // touched, and the level check below reads its AuthPassport.
                NewProtocol.CurrentToken = await AuthCenter.AuthAsync(new Weldalio.Core.Auth.V1.AuthLoginTokenV1 { Account = NewProtocol.UserName, AccountToken = NewProtocol.Password });//请求回调刷新
                this.Dispatcher.Invoke(() =>
                {
                    home.Visibility = Visibility.Collapsed;
                    if (Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport))
                    {
                        level2.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        level1.Visibility = Visibility.Visible;
                    }
                });
            }).Unwrap().ContinueWith(t => this.Dispatcher.Invoke(() =>
                MessageBox.Show(t.Exception.GetBaseException().Message)), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
