/*
 * Shows the program version, a CPU figure and a memory figure side by side, refreshed from a
 * background loop. The constructor builds the three text blocks and starts CreateMonitorTask on
 * the thread pool; that loop waits 10 seconds and then polls once per second. The IsMonitoring and
 * IsCleared flags are shared between the loop and the context menu. While monitoring is on, each
 * tick reads two performance counters and recolors the text; while it is off, the display is
 * cleared once. All UI changes go through the Dispatcher.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
namespace Weldalio.Common
{
    using Weldalio.Util;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Jalsavan.Sdk;
    using Weldalio.Sdk;

    public class PerformanceMonitor : UserControl
    {
        /// <summary>
        /// 是否启动进行数据监视
        /// </summary>
        bool IsMonitoring = false;
        /// <summary>
        /// Its text is set once in the constructor and never refreshed.
        /// </summary>
        private TextBlock VersionTextBlock { get; } = new TextBlock() { Width = 64, Foreground = Brushes.Cyan };
        /// <summary>
        /// These two text blocks are added to the content panel after VersionTextBlock and are
        /// updated by the monitor loop.
        /// </summary>
        private TextBlock CpuPercentageLabel { get; } = new TextBlock { Width = 64 };
        private TextBlock MemorySizeTextBlock { get; } = new TextBlock { Width = 80 };

        /// <summary>
        /// 是否清空了显示
        /// </summary>
        private bool IsCleared = false;

        /// <summary>
        /// 后台监测数据更新状态栏
        /// </summary>
        Task MonitorTask;

        public PerformanceMonitor()
        {
            VersionTextBlock.Text = "v" + ApplicationHelper.GetExeVersion() + " ";
            this.VerticalContentAlignment = VerticalAlignment.Center;
            this.Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { VersionTextBlock, CpuPercentageLabel, MemorySizeTextBlock } };

            // Task.Run puts the endless loop on a thread-pool thread. The task never completes,
            // and MonitorTask only keeps a reference to it.
            MonitorTask = Task.Run(new Action(this.CreateMonitorTask));

            this.ContextMenu = MakeContextMenu();
        }

        private ContextMenu MakeContextMenu()
        {
            ContextMenu result = new ContextMenu();

            //监视
            MenuItem MorItem = new MenuItem { Header = "启用/禁用" };
            MorItem.Click += (s, e) =>
            {
                if (IsMonitoring)
                {
                    IsMonitoring = false;
                }
                else
                {
                    IsMonitoring = true;
                }

                // Resetting IsCleared lets the loop clear the display once more the next time
                // monitoring is off. ClearUI sets it back to true, which stops it from clearing
                // every second.
                IsCleared = false;
            };

            //Trace
            MenuItem traceItem = new MenuItem { Header = "trace测试" };
            traceItem.Click += this.TraceTestItem_Click;

            //BugreportTest
            MenuItem BugreportItem = new MenuItem { Header = "闪退测试" };
            BugreportItem.Click += this.BugreportTestItem_Click;

            result.Items.Add(MorItem);
            result.Items.Add(traceItem);
            result.Items.Add(BugreportItem);

            return result;
        }

        private void TraceTestItem_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 测试闪退
        /// </summary>
        private void BugreportTestItem_Click(object sender, RoutedEventArgs e)
        {
            // The exception is thrown on a separate thread where nothing catches it. In .NET, an
            // unhandled exception on such a thread ends the process, which is what this menu item
            // exercises.
            Thread th = new Thread(delegate ()
            {
                throw new Exception("Exception测试");
            });
            th.Start();
        }
        /// <summary>
        /// Shows the not-monitoring text in light gray and blanks the memory figure.
        /// </summary>
        private void ClearUI()
        {
            CpuPercentageLabel.Foreground = Brushes.LightGray;
            CpuPercentageLabel.Text = "未监视";
            this.MemorySizeTextBlock.Text = "";

            IsCleared = true;
        }
        /// <summary>
        /// Colors follow fixed thresholds: CPU by cpu_total (below 25, 50 or 75, otherwise red) and
        /// memory by megabytes (below 300, 600 or 900, otherwise red). The CPU text shows the
        /// per-core figure while its color follows the total. For example, a total of 150 on 4
        /// cores shows 37.5% in red.
        /// </summary>
        private void UpdateUI(double cpu_total, double cpu_percentage_percore, double memory_megabytes)
        {
            #region 变更显示颜色
            if (cpu_total < 25)
                CpuPercentageLabel.Foreground = Brushes.Lime;
            else if (cpu_total < 50)
                CpuPercentageLabel.Foreground = Brushes.Yellow;
            else if (cpu_total < 75)
                CpuPercentageLabel.Foreground = Brushes.Orange;
            else
                CpuPercentageLabel.Foreground = Brushes.Red;

            CpuPercentageLabel.Text = string.Format(" {0}%", cpu_percentage_percore);     // CPU使用率显示

            if (memory_megabytes < 300)
                MemorySizeTextBlock.Foreground = Brushes.Lime;
            else if (memory_megabytes < 600)
                MemorySizeTextBlock.Foreground = Brushes.Yellow;
            else if (memory_megabytes < 900)
                MemorySizeTextBlock.Foreground = Brushes.Orange;
            else
                MemorySizeTextBlock.Foreground = Brushes.Red;

            MemorySizeTextBlock.Text = string.Format(" {0} MB", memory_megabytes);        // 内存显示
            #endregion
        }

        /// <summary>
        /// 创建监视监视线程任务
        /// </summary>
        private void CreateMonitorTask()
        {
            // The first reading happens at least 10 seconds after construction.
            Thread.Sleep(10000);

            #region 初始化计数器
            // Both counters read the instance with this fixed name in the Process category.
            const string ProcessName = "happ";

            // The loop is endless, so these using blocks dispose the counters only if an exception
            // leaves the loop.
            using (PerformanceCounter pc_cpu = new PerformanceCounter("Process", "% Processor Time", ProcessName))
            {
                using (PerformanceCounter pc_mem = new PerformanceCounter("Process", "Working Set - Private", ProcessName))
                {
                    while (true)
                    {
                        // Dispatcher.Invoke is synchronous, so the counters are read on the UI
                        // thread and the loop waits for that update before it sleeps.
                        if (IsMonitoring)
                        {
                            //通过观察每个名为"%Processor Time"的计数器可以判断机器的CPU负载，
                            //该计数器测量CPU处理线程的忙碌频率（译者注：原文是threads的忙碌频率）。
                            //如果测量为50%，则机器负载大约为一半.
                            //但是假如有两个CPU，它的值可以高达100%，表情它们都在满负荷当中。
                            //每个名为“Page/sec”的计数器监控虚拟内存分页交换率。如果该值大于5,则意味着对系统效率已经有害。

                            //pc_cpu.NextValue() 是该进程占用的所有核心的总负载, 最大负载为当前CPU核心数 * 100

                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                    new Action(() =>
                                   {
                                       // A rate counter such as % Processor Time returns 0 on its
                                       // first NextValue call, so the first CPU figure shown is 0.
                                       float cpu_total = pc_cpu.NextValue();                          // CPU使用总数
                                       // Divides by the logical processor count; for example, 150
                                       // on 4 processors gives 37.5.
                                       double cpu_percentage_percore = Math.Round(cpu_total / Environment.ProcessorCount, 2);         // CPU使用率
                                       // Converts bytes to megabytes; for example, 314572800 /
                                       // 1048576 = 300, which is rounded to two decimals and
                                       // colored yellow.
                                       double memory_megabytes = Math.Round(pc_mem.NextValue() / (1024 * 1024), 2);       // 内存

                                       UpdateUI(cpu_total, cpu_percentage_percore, memory_megabytes);
                                   }));
                        }
                        else
                        {
                            if (!IsCleared)
                            {
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                    new Action(() =>
                                    {
                                        ClearUI();
                                    }));
                            }
                        }

                        // The period is one second plus however long the UI call took.
                        Thread.Sleep(1000);
                    }
                }
            }
            #endregion
        }
    }
}
