using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrisaLio
{
    class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
            var appDomain = @"Products\Product.Voyager.dll";
            var appType = "Product.Voyager.VoyagerApplication";
            var methodName = "RunInstance";
            MethodInfo method = null;
            try
            {
                var assembly = Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), appDomain));
                var type = assembly.GetType(appType);
                method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (method == null)
                    throw new MissingMethodException(appType, methodName);
            }
            catch (Exception ex)
            {
                ex.ToString();

                var text = new TextBlock
                {
                    Margin = new Thickness(32),
                    Text = "The application cannot start. Please download and re-install it again."
                };
                var button = new Button
                {
                    BorderBrush = Brushes.Cyan,
                    Background = Brushes.Black,
                    Foreground = Brushes.White,
                    Margin = new Thickness(32),
                    Content = "Download Full Installer"
                };
                var panel = new StackPanel
                {
                    Margin = new Thickness(32),
                    Orientation = Orientation.Vertical,
                    Children = { text, button }
                };
                var window = new Window
                {
                    Foreground = Brushes.White,
                    Background = Brushes.Black,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Content = panel
                };
                window.ShowDialog();
            }
            method?.Invoke(null, new object[] { args });
        }
        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args) {
            if (args.Name.StartsWith("CefSharp"))
            {
                var assemblyName = new AssemblyName(args.Name);
                var path = assemblyName.Name + ".dll";
                var assemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\cef", path);
                if (File.Exists(assemblyPath))
                {
                    return Assembly.LoadFile(assemblyPath);
                }
            }
            return null;
        }
    }
}
