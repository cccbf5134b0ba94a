/*
 * Shared holder of five option flags, three on and two off by default. get_instance creates the
 * single instance on its first call and returns that same one afterwards, so every caller sees the
 * same flags.
 */
using System.Windows.Controls;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class check_menu_instance
    {
        static check_menu_instance instance;
        public bool Option_DaBan = true;
        public bool Option_Sell = true;
        public bool Option_Buy = true;
        public bool Option_bSell = false;
        public bool Option_bBuy = false;
        public static check_menu_instance get_instance()
        {
            if (instance == null) { instance = new check_menu_instance(); }
            return instance;
        }
    }
}
