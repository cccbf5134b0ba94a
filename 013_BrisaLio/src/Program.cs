/*
 * Starts the CefSharp browser sub-process from a WPF entry point, and loads CefSharp assemblies
 * from a sibling cef folder through an assembly-resolve handler that is registered first. If
 * starting the sub-process throws, a black dialog shows the exception text, unless that text
 * mentions BrowserSubprocess, in which case Main returns without showing anything.
 */
using CefSharp;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrisaLio
{
    internal class Program
    {
        [STAThread]
        public static void Main(string[]args)
        {
            // The resolver must be in place before a method that names a CefSharp type is compiled,
            // so the sub-process itself runs in RunSelfHost.
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
            try
            {
                // An exception thrown while the sub-process runs, including a failed CefSharp
                // assembly load at this call, lands in the catch below.
                RunSelfHost(args);
            }
            catch (Exception ex)
            {
                string txt = ex.ToString();
                TextBlock description = new TextBlock()
                {
                    Margin = new Thickness(32),
                    Text = txt,
                };

                Button downloadButton = new Button()
                {
                    BorderBrush = Brushes.Cyan,
                    Background = Brushes.Black,
                    Foreground = Brushes.White,
                    Margin = new Thickness(32),
                    Content = "Download Full Installer"
                };

                StackPanel panel = new StackPanel()
                {
                    Margin = new Thickness(32),
                    Orientation = Orientation.Vertical,                    
                    Children = {description, downloadButton}
                };

                // This flattened copy is used only for the check below; the TextBlock keeps the
                // original multi-line text, since strings are immutable.
                txt = txt.Replace("\r\n", "    ");
                txt = txt.Replace("\r", "  ");
                txt = txt.Replace("\n", "  ");
                txt = txt.Replace(";", "_");

                // An exception whose text mentions BrowserSubprocess ends the process quietly
                // instead of opening the dialog.
                if (txt.Contains("BrowserSubprocess"))
                {
                    return;
                }


                var window = new Window()
                {
                    Foreground = Brushes.White,
                    Background = Brushes.Black,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Content = panel,

                };

                // ShowDialog blocks until the window is closed, and then Main returns.
                window.ShowDialog();
            }
        }

        /// <summary>
        /// NoInlining keeps the CefSharp reference out of Main's compiled body, so the JIT does not
        /// need CefSharp assemblies before the resolver is registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunSelfHost(string[] args)
        {
            // This SelfHost class is part of the CefSharp.BrowserSubprocess.Core library.
            CefSharp.BrowserSubprocess.SelfHost.Main(args);
        }

        /// <summary>
        /// Resolves only CefSharp assemblies, from ..\cef relative to the application base
        /// directory; returning null leaves any other request to normal resolution failure.
        /// </summary>
        static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("CefSharp"))
            {
                var assemblyName = new AssemblyName(args.Name);

                // For example, "CefSharp.Core, Version=..., Culture=neutral" yields the file name
                // CefSharp.Core.dll.
                var path = assemblyName.Name + ".dll";

                var cefArchPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\cef", path);

                if(File.Exists(cefArchPath))
                {
                    return Assembly.LoadFile(cefArchPath);
                }
            }

            return null;
        }        
    }
}
