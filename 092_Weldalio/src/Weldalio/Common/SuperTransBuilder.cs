/*
 * Defines the builder base type that OperationAccessWindowContent places at its top, and one
 * builder that lays out a security search box and an amount threshold picker in a single centered
 * row. The combo's SelectionChanged handler keeps the chosen amount in money, which Money exposes.
 * The security goes in through the security property, and Build passes the stored value to the
 * search box.
 */
using Weldalio.Core;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Common
{
    /// <summary>
    /// A UserControl that must implement Build; OperationAccessWindowContent accepts any subclass
    /// as its top element.
    /// </summary>
    public abstract class BaseBuilder : UserControl, IBuilder
    {
        public abstract void Build();
    }

    public class SuperTransBuilder : BaseBuilder
    {
        SecuritySearch tb_security = new SecuritySearch { Width = 123, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 24 };
        ComboBox tb_money;
        /// <summary>
        /// Starts at 30 to match SelectedIndex 0, because the selection handler is attached after
        /// that index is set and so does not run for it.
        /// </summary>
        double money = 30;

        Security _security = Security.BadSecurity;
        public Security security
        {
            // The getter reads the search box, while the setter compares against both _security and
            // the box. A change made by typing in the box is therefore seen by the equality check.
            get
            {
                return tb_security.current_security;
            }
            set
            {
                if (_security == value && tb_security.current_security == value)
                    return;

                _security = value;
                tb_security.current_security = value;
            }
        }

        /// <summary>
        /// Passes the stored _security, which is the last value given to the setter (BadSecurity
        /// until then), not whatever the box currently shows.
        /// </summary>
        public override void Build()
        {
            tb_security.on_result_item_click(_security);
        }

        public SuperTransBuilder()
        {
            // Must run before the row is built, because tb_money stays null until MakeMoneyCombo
            // creates it.
            MakeMoneyCombo();

            DockPanel dock_grid1 = new DockPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Center };


            TextBlock t_2 = new TextBlock { Text = "单笔金额大于", Margin = new Thickness(20, 0, 0, 0) };

            TextBlock t_3 = new TextBlock { Margin = new Thickness(8, 0, 0, 0), Text = "万元" };

            dock_grid1.AddChild(tb_security, Dock.Left);   // 一行
            dock_grid1.AddChild(t_2, Dock.Left);
            dock_grid1.AddChild(tb_money, Dock.Left);
            dock_grid1.AddChild(t_3, Dock.Left);

            Content = dock_grid1;
        }

        public double Money
        {
            get
            {
                return money;
            }
        }

        private void MakeMoneyCombo()
        {
            tb_money = new ComboBox { Height = 25, Width = 60, Margin = new Thickness(8, 0, 0, 0) };
            tb_money.Items.Add(new ComboBoxItem { Content = "30" });
            tb_money.Items.Add(new ComboBoxItem { Content = "50" });
            tb_money.Items.Add(new ComboBoxItem { Content = "80" });
            tb_money.Items.Add(new ComboBoxItem { Content = "100" });
            tb_money.Items.Add(new ComboBoxItem { Content = "150" });
            tb_money.Items.Add(new ComboBoxItem { Content = "200" });
            tb_money.Items.Add(new ComboBoxItem { Content = "300" });
            tb_money.Items.Add(new ComboBoxItem { Content = "500" });
            tb_money.Items.Add(new ComboBoxItem { Content = "800" });
            tb_money.Items.Add(new ComboBoxItem { Content = "1000" });
            tb_money.Items.Add(new ComboBoxItem { Content = "1500" });
            tb_money.Items.Add(new ComboBoxItem { Content = "2000" });

            tb_money.SelectedIndex = 0;

            // Parses the selected item's text; for example, choosing "150" sets money to 150. All
            // twelve items are numeric strings.
            tb_money.SelectionChanged += (s1, e1) =>
            {
                money = Convert.ToDouble((tb_money.SelectedItem as ComboBoxItem).Content.ToString());
            };
        }
    }

}
