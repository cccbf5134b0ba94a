/*
 * Wraps a native module loaded from a DLL. LoadNativeModule loads the library and registers a
 * managed callback; every other call then looks up an exported function by name from LibraryHandle
 * and invokes it through a Cdecl, UTF-16 delegate. Widget, command and parameter names come from
 * an XML metadata document that the module returns, and that document is reparsed on each query.
 * Native code can call back into CommandCallback with JSON price data, which is shown as a line
 * chart in a modal window.
 */
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Weldalio.Core.Data;
using System.Collections;

namespace Battlefield.Engine
{
   public class NativeModuleMetaData
   {
      /// <summary>
      /// Order matters: SetCommand looks up bf_set_command from LibraryHandle, so the library must
      /// be loaded first.
      /// </summary>
      public void LoadNativeModule(string native_dll_path)
      {
         LibraryHandle = WinApi.LoadLibrary(native_dll_path);
         SetCommand(new dll_bf_command(CommandCallback));
      }

      /// <summary>
      /// Get widgets commands as string enumeration.
      /// </summary>
      internal IEnumerable<string> GetWidgetCommands(
         string widget_name)
      {
         // First throws InvalidOperationException when no widget has the given name; the final
         // Select is lazy, so command names are read only when the result is enumerated.
         return XElement.Parse(QueryMetaData())
            .Element("module")
            .Element("widgets")
            .Elements()
            .Where(w => w.Attribute("name").Value == widget_name)
            .First()
            .Element("commands")
            .Elements()
            .Select(c => c.Attribute("name").Value);
      }

      internal IEnumerable<string> GetCommandParamNames(string widget_name,
         string command_name)
      {
         // Finds the widget, then the command inside it, and returns the names of that command's
         // params children; either First throws if its name is absent.
         return XElement.Parse(QueryMetaData())
           .Element("module")
           .Element("widgets")
           .Elements()
           .Where(w => w.Attribute("name").Value == widget_name)
           .First()
           .Element("commands")
           .Elements()
           .Where(c => c.Attribute("name").Value == command_name)
           .First()
           .Element("params")
           .Elements()
           .Select(p => p.Attribute("name").Value);
      }

      internal IEnumerable<string> GetWidgetNames()
      {
         // Yields the name attribute of each child of module/widgets, in document order.
         return XElement.Parse(QueryMetaData())
            .Element("module")
            .Element("widgets")
            .Elements()
            .Select(wxe => wxe.Attribute("name").Value);
      }

      internal void SetCommand(dll_bf_command
         command_callback)
      {
         dll_bf_set_command set_command = (dll_bf_set_command)Marshal.GetDelegateForFunctionPointer(
            WinApi.GetProcAddress(LibraryHandle, "bf_set_command"),
            typeof(dll_bf_set_command));

         // The handle keeps the delegate reachable, so the function pointer handed to native code
         // stays valid; the static field holds only the most recent handle.
         pinned_callback = GCHandle.Alloc(command_callback);
         set_command(command_callback);
      }

      public static DateTime UnixTimeStampToDateTime(Int64 time_stamp)
      {
         // Adds the seconds to a base of 1970-01-01 08:00 marked as UTC, so a stamp of 60 gives
         // 1970-01-01 08:01:00.
         DateTime dateTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
         dateTime = dateTime.AddSeconds(time_stamp);

         return dateTime;
      }

      internal static string CommandCallback(string value)
      {
         // Each child of the converted JSON is expected to carry Time in Unix seconds and Data as
         // a number; Convert throws on text that does not parse.
         XElement data = DataHelpers.JsonToXElement(value);
         Window window = new Window();
         WindowsFormsHost host = new WindowsFormsHost();
         Chart chart = new Chart();
         Series series = new Series("price");
         series.BorderWidth = 5;
         series.ChartType = SeriesChartType.Line;

         foreach (XElement item in data.Elements())
         {
            string time = UnixTimeStampToDateTime(
               Convert.ToInt64(item.Element("Time").Value)).ToString();
            double price = Convert.ToDouble(item.Element("Data").Value);
            // The X values are formatted date strings, so points are placed in arrival order
            // rather than on a time scale.
            series.Points.AddXY(time, price);
         }

         series.BorderWidth = 1;
         series.XAxisType = AxisType.Primary;
         series.XValueType = ChartValueType.String;

         ChartArea area = new ChartArea();
         // With string X values the axis counts point positions, so an interval of 30 steps every
         // 30 points.
         area.AxisX.Interval = 30;
         area.AxisX.IntervalType = DateTimeIntervalType.Number;

         chart.ChartAreas["area"] = area;
         chart.Width = 800;
         chart.Height = 400;
         chart.Series["price"] = series;

         host.Child = chart;
         window.Content = host;
         window.Width = 1024;
         window.Height = 600;
         // ShowDialog blocks the calling thread until the window is closed, and only then is ok
         // returned to the native caller.
         window.ShowDialog();

         return "ok";
      }

      internal string QueryMetaData()
      {
         dll_bf_get_meta_data meta_func = (dll_bf_get_meta_data)Marshal.GetDelegateForFunctionPointer(
            WinApi.GetProcAddress(LibraryHandle, "bf_query_meta_data"),
            typeof(dll_bf_get_meta_data));

         // Reads the returned pointer as a null-terminated string; the export is looked up again
         // on each call.
         return Marshal.PtrToStringAuto(meta_func());
      }


      internal IntPtr CreateWidget(string widget_name, IntPtr ParentWindow)
      {
         var create_func = (dll_bf_create_widget)Marshal.GetDelegateForFunctionPointer(
            WinApi.GetProcAddress(LibraryHandle, "bf_create_widget"),
            typeof(dll_bf_create_widget));

         // Passes the parent window handle through and returns the handle that the native function
         // yields.
         return create_func(widget_name, ParentWindow);
      }

      internal IntPtr SendWidgetCommand(IntPtr ParentWindow, string command_string)
      {
         var cmd_func = (dll_bf_send_widget_command)Marshal.GetDelegateForFunctionPointer(
            WinApi.GetProcAddress(LibraryHandle, "bf_send_widget_command"),
            typeof(dll_bf_send_widget_command));

         return cmd_func(ParentWindow, command_string);
      }

      #region members

      /// <summary>
      /// Native code calls back through this shape with a UTF-16 string and receives the string the
      /// delegate returns.
      /// </summary>
      [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
      public delegate string dll_bf_command(string value);
      [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
      internal delegate IntPtr dll_bf_get_meta_data();
      [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
      internal delegate IntPtr dll_bf_create_widget(string widget_name,
         IntPtr parent_window);
      [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
      internal delegate IntPtr dll_bf_send_widget_command(
         IntPtr parent_window, string command_string);

      [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
      internal delegate void dll_bf_set_command(
         [MarshalAs(UnmanagedType.FunctionPtr)]dll_bf_command callback);

      #endregion

      /// <summary>
      /// Unset until LoadNativeModule runs; each export lookup uses it.
      /// </summary>
      internal IntPtr LibraryHandle { get; set; }
      private static GCHandle pinned_callback;
   }
}
