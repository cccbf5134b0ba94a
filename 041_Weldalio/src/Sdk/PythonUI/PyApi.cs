using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using System;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk.PythonUI
{
    public class FinappApi
    {
        internal readonly FinappPlayer finapp_player;

        internal FinappApi(FinappPlayer finapp_player)
        {
            this.finapp_player = finapp_player;
        }

        #region log

        /// <summary>
        /// Strings are written as one line each, other enumerables one line per item, and anything
        /// else through ToString. A null argument throws.
        /// </summary>
        public void Log(params object[] objects)
        {
            objects.ToList().ForEach(log_object =>
            {
                if (log_object is string)
                {
                    this.finapp_player.LogBox.AppendText(string.Format("{0}\r\n", log_object));
                }
                else if (log_object is System.Collections.IEnumerable)
                {
                    // Checked after string, since a string is itself enumerable and would
                    // otherwise be logged one character per line.
                    foreach (object o in log_object as System.Collections.IEnumerable)
                    {
                        this.finapp_player.LogBox.AppendText(string.Format("{0}\r\n", o.ToString()));
                    }
                }
                else
                {
                    this.finapp_player.LogBox.AppendText(string.Format("{0}\r\n", log_object.ToString()));
                }
            });
        }

        #endregion

        #region display

        public void SetAppContent(FrameworkElement element)
        {
            this.finapp_player.Playground.Content = element;
        }

        #endregion

        #region  data service

        public static List<Security> GetSelfStocks()
        {
            return DataService.Current.selfstock.query();
        }

        #endregion

        #region helper


        public static StackPanel FillToVerticalPanel(params FrameworkElement[] elements)
        {
            var panel = new StackPanel { Orientation = Orientation.Vertical };

            foreach (var element in elements)
            {
                panel.Children.Add(element);
            }

            return panel;
        }

        public static StackPanel MakeVerticalContainer(params FrameworkElement[] elements)
        {
            var panel = new StackPanel { Orientation = Orientation.Vertical };
            foreach (var element in elements)
            {
                panel.Children.Add(element);
            }
            return panel;
        }

        public static IosHeader CreateIosHeader()
        {
            return new IosHeader();
        }

        /// <summary>
        /// Bad strings become Security.bad_value entries instead of being dropped, so the result
        /// has as many items as the input.
        /// </summary>
        public static ICollection<Security> CreateStocks(params string[] market_code_strings)
        {
            var result = new List<Security>();
            foreach (var item in market_code_strings)
            {
                result.Add(Security.FromString(item));
            }
            return result;
        }

        public static Widget CreateChartGroup()
        {
            var module = ModuleHost.GetViewableModule(InternalKeys.ChartGroup);
            return module.CreateWidget();
        }


        /// <summary>
        /// The casts assume this widget implements IBlockSettable and IFunctionSettable; if it does
        /// not, they throw.
        /// </summary>
        public static Widget CreateSecurityGrid()
        {
            var module = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid);
            var grid = module.CreateWidget();
            grid.CastGroup = WidgetGroups.InLayout;
            ((grid as IBlockSettable).block) = Blocks.local_securities;
            ((grid as IFunctionSettable).weldalio_func) = weldalio_function.datagrid_first_focus_func;

            return grid;
        }
        #endregion
    }

    public class FinappPlayer : UserControl
    {
        Button save_button = new Button { Margin = new Thickness(4), Padding = new Thickness(4, 2, 4, 2), Content = "保存" };
        Button run_button = new Button { Margin = new Thickness(4), Padding = new Thickness(4, 2, 4, 2), Content = "运行" };

        static FinappPlayer()
        {
        }

        /// <summary>
        /// The script file sits next to the executable. LoadSampleFile throws in the constructor if
        /// it is missing.
        /// </summary>
        string sample_file_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "finapp.py");
        internal UserControl Playground = new UserControl
        {
            BorderThickness = new Thickness(1),
            BorderBrush = Brushes.Brown,
            Margin = new Thickness(4),
            Width = 450,
            Height = 900
        };
        internal TextBox CodeEditor = new TextBox
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Margin = new Thickness(4),
            AcceptsReturn = true,
            Width = 700,
            Height = 450
        };

        internal TextBox LogBox = new TextBox
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Margin = new Thickness(4),
            AcceptsReturn = true,
            Width = 700,
            Height = 450,
            IsReadOnly = true
        };

        public FinappPlayer()
        {
            // The Python engine is static and shared by all players. Each run gets a fresh scope
            // with only Hapi defined.
            if (python_engine == null)
            {
                python_engine = Python.CreateEngine();
            }

            StackPanel button_panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { this.save_button, this.run_button }
            };

            this.Playground.SetBackgroundKey("Brush.Module");
            this.LoadSampleFile();


            var dockpanel = new DockPanel { LastChildFill = true };

            this.save_button.Click += (sender, e) =>
            {
                this.SaveSampleFile();
            };

            this.run_button.Click += (sender, e) =>
            {
                this.RunSampleFile();
            };

            Grid grid = new Grid();

            grid.AddColumns(GridLength.Auto, GridLength.Auto);
            grid.AddRows(GridLength.Auto, GridLength.Auto);

            // AddElement here is called with arguments in (element, column, row, column span, row
            // span) order, judging from this layout: editor and log share the top row, and the
            // playground spans both columns below.
            grid.AddElement(this.CodeEditor, 0, 0, 1, 1);
            grid.AddElement(this.LogBox, 0, 1, 1, 1);
            grid.AddElement(this.Playground, 1, 0, 1, 2);

            dockpanel.AddChild(button_panel, Dock.Top);
            dockpanel.AddChild(grid, Dock.Left);

            this.Content = dockpanel;
        }

        void LoadSampleFile()
        {
            string sample = System.IO.File.ReadAllText(this.sample_file_path);
            this.CodeEditor.Text = sample;
        }

        void SaveSampleFile()
        {
            System.IO.File.WriteAllText(this.sample_file_path, this.CodeEditor.Text);
        }


        void RunSampleFile()
        {
            // The script is saved before it runs, so a script that crashes is still kept.
            this.SaveSampleFile();

            ScriptScope scope = python_engine.CreateScope();
            scope.SetVariable("Hapi", new FinappApi(this));
            ScriptSource source = python_engine.CreateScriptSourceFromString(this.CodeEditor.Text);

            try
            {
                source.Execute(scope);
            }
            catch (Exception ex)
            {
                // Only the message is logged, without a trailing newline.
                this.LogBox.AppendText(ex.Message);
            }
        }

        public static ScriptEngine python_engine;
    }
}
