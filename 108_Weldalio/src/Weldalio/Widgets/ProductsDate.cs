/*
 * Holds one product row: a bool choice flag, product name, user name and an integer securities
 * count.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Weldalio.Widgets
{
    public class ProductsDate
    {
        public bool choose { get; set; }
        public string productname { get; set; }
        public string username { get; set; }
        public int securitiescount { get; set; }
    }
}
