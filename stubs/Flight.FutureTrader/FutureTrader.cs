// Plain stand-in for Flight.FutureTrader, the futures trading application (login window, trading
// main window and toolbar) that 115_FlightFutureTraderInterface opens for the host program. The
// application itself is not part of this code base; this stand-in keeps its windows' bookkeeping
// so the interface can open, find and close them; its login window lists the broker presets and
// their counters, and the other windows and controls are empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Flight.FutureTrader
{
    /// <summary>
    /// The trading area's open windows.
    /// </summary>
    public class AppManager
    {
        private static readonly AppManager _instance = new AppManager();
        private readonly List<Window> _windows = new List<Window>();

        public static AppManager GetInstance()
        {
            return _instance;
        }

        /// <summary>The trading main window, set while it is open.</summary>
        public Window TradeMainWindow { get; set; }

        /// <summary>The widget that hosts the trading area inside another window.</summary>
        public Controls.Widget TradeMainWidget { get; set; }

        public void Register(Window window)
        {
            _windows.Add(window);
            window.Closed += (s, e) => _windows.Remove(window);
        }

        public T GetOpenedWin<T>() where T : Window
        {
            return _windows.OfType<T>().FirstOrDefault();
        }

        public void CloseAll()
        {
            foreach (var window in _windows.ToList())
            {
                window.Close();
            }
            TradeMainWindow?.Close();
            TradeMainWindow = null;
            TradeMainWidget = null;
        }
    }

    /// <summary>
    /// The logged-in user's session data.
    /// </summary>
    public class UserManger
    {
        public static UserManger Current { get; } = new UserManger();

        public string[] ProgramArgs { get; set; }
    }

    /// <summary>
    /// The trading login window (isRelogin: a second login of the same session, which the
    /// stand-in does not tell apart). It lists the firms to log in with, the broker presets of
    /// Flight.Company.CompanyCollection (built into the host's Weldalio assembly, which this
    /// stand-in cannot reference, so it is found by name), and the counters of the chosen firm.
    /// </summary>
    public class LoginWindow : Window
    {
        public LoginWindow(bool isRelogin)
        {
            Title = "期货交易登录";
            Width = 360;
            Height = 280;
            var companies = new ComboBox { DisplayMemberPath = "CompanyName" };
            var counters = new ComboBox { DisplayMemberPath = "CounterName" };
            counters.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SelectedItem.CounterList") { Source = companies });
            Type collection = Type.GetType("Flight.Company.CompanyCollection, Weldalio");
            if (collection != null)
            {
                Activator.CreateInstance(collection);
                companies.ItemsSource = (IEnumerable)collection.GetProperty("Companies").GetValue(null);
            }
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(companies);
            panel.Children.Add(counters);
            Content = panel;
            AppManager.GetInstance().Register(this);
        }
    }
}

namespace Flight.FutureTrader.Controls
{
    public class Widget : UserControl
    {
    }
}

namespace Flight.FutureTrader.TradeToolBar
{
    public class TradeToolBarWidget : UserControl
    {
    }
}
