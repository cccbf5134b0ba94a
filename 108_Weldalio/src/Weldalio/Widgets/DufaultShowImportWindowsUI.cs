/*
 * Holds one display row as four strings: a choice, a product name, a user name and a securities
 * count.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class DufaultShowImportWindowsUI
    {
        public string choose { get; set; }
        public string productname { get; set; }
        public string username { get; set; }
        public string securitiescount { get; set; }
    }
}
