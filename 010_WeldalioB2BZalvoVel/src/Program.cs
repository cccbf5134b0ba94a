/*
 * Loads a product assembly from a Products folder beside the entry assembly and calls a public
 * static method on a named type through reflection. If loading, the type lookup or the method
 * lookup throws, a modal black WPF window with an error message and a button appears instead. An
 * AssemblyResolve handler, registered before the load, supplies CefSharp assemblies from a cef
 * folder one level above the base directory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.B2B.ZalvoVel
{
    class Program
    {
        /// <summary>
        /// WPF windows need a single-threaded apartment thread, which this attribute gives Main.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string dll = "Products\\Product.B2B.dll";

            string klass = "Product.B2B.ZalvoVel.ApplicationSpecial";
            string method = "RunInstance";

            MethodInfo met = null;
            // Registered before LoadFile so that dependencies the runtime cannot find on its own
            // reach the handler.
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
            try
            {
                Assembly ass = Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), dll));
                // An unknown type name makes GetType return null, so the chained call throws and
                // ends in the catch, just like a missing file. FlattenHierarchy also matches
                // public static methods inherited from base types.
                met = ass.GetType(klass).GetMethod(method, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (met == null)
                    throw new MissingMethodException(klass, method);
            }
            catch
            {
                TextBlock text = new TextBlock() { Margin = new Thickness(32), Text = "The application cannot start. Please download and re-install it again."};
                Button button = new Button() { Background = Brushes.Black, Foreground = Brushes.White, Margin = new Thickness(32), BorderBrush = Brushes.Cyan, Content = "Download Full Installer" };
                StackPanel panel = new StackPanel()
                {
                    Margin = new Thickness(32),
                    Orientation = Orientation.Vertical,
                    Children ={ text, button }
                };
                // ShowDialog blocks until the window closes.
                new Window() { Background = Brushes.Black, Foreground = Brushes.White, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, Content = panel}.ShowDialog();
            }
            // Runs outside the try, so exceptions from the product are not caught here. met stays
            // null only after the dialog above has closed; then the launcher exits. Invoking
            // without arguments needs a parameterless method.
            met?.Invoke(null, null);
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("CefSharp"))
            {
                AssemblyName assemblyName = new AssemblyName(args.Name);
                var archSpecificPath = assemblyName.Name + ".dll";
                // For example, a request for "CefSharp.Core, Version=…, Culture=neutral" gives the
                // simple name CefSharp.Core, so the path is
                // BaseDirectory\..\cef\CefSharp.Core.dll.
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\cef", archSpecificPath);

                // Returning null tells the runtime the assembly was not found, so the load fails
                // as usual.
                return File.Exists(path) ? Assembly.LoadFile(path) : null;
            }

            return null;
        }
    }
}
