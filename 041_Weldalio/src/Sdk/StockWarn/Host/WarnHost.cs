/*
 * Wires the warn module together: condition registry, local store, trigger policy, monitor, warn
 * service and bell service are created once in the constructor. The monitor and the service refer
 * to each other, which the constructor breaks with a captured variable assigned after the monitor
 * exists. WarnHostOptions supplies every dependency, with live implementations as defaults.
 * Callers get the service and bell through interfaces. StartAsync and FlushAsync pass through to
 * the service, and StopMonitor stops the monitor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk.StockWarn.App;
using Weldalio.Sdk.StockWarn.App.Monitor;
using Weldalio.Sdk.StockWarn.Core.Conditions;
using Weldalio.Sdk.StockWarn.Core.Engine;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.Storage;

namespace Weldalio.Sdk.StockWarn.Host;

/// <summary>预警模块的装配入口:存储、监控、预警服务与铃铛服务在这里一次建好。</summary>
public sealed class WarnHost
{
    private readonly WarnService _service;

    public IWarnService Warn => _service;
    public IBellService Bell { get; }
    public WarnMonitor Monitor { get; }
    public IWarnSettings Settings { get; }

    public WarnHost(WarnHostOptions o)
    {
        // Without a custom registry, the built-in conditions are used.
        ConditionRegistry registry = o.Registry ?? ConditionRegistry.WithBuiltins();
        var store = new LocalWarnStore(o.Files, o.SecurityLookup, o.WarnText, o.Clock);
        var policy = new TriggerPolicy(o.Clock)
        {
            AuctionSilenceEnabled = o.Settings?.Get("is_jihejingjia_warn") == "true",
        };

        // The monitor needs a callback into the service, and the service needs the monitor. The
        // lambda reads the variable when it runs, so it reaches the instance assigned on the next
        // statement.
        WarnService? service = null;
        var monitor = new WarnMonitor(o.QuoteFeed, registry, policy, o.Clock,
            e => service!.OnTriggered(e));                     // 回调指向服务：结果走唯一的生产入口
        service = new WarnService(store, o.Sync, monitor, o.UiDispatcher, o.Clock,
            o.Alerts ?? System.Array.Empty<Core.Abstractions.IAlertChannel>(), o.WarnText);

        _service = service;
        Monitor = monitor;
        Bell = new BellService(service, o.UiDispatcher);
        // If options carry a null Settings, this property stays null.
        Settings = o.Settings!;
    }

    public Task StartAsync() => _service.StartAsync();
    public Task FlushAsync() => _service.FlushAsync();

    public void StopMonitor() => Monitor.Stop();
}

/// <summary>装配所需的依赖束。默认值全是 Live/WPF 真身，测试只换需要换的项。</summary>
public sealed class WarnHostOptions
{
    public IReadOnlyList<Core.Abstractions.IAlertChannel>? Alerts { get; set; }
    public ConditionRegistry? Registry { get; set; }
    public Core.Abstractions.IWarnSync? Sync { get; set; }

    /// <summary>
    /// These initializers run whenever WarnHostOptions is constructed, so every live
    /// implementation, including the WPF dispatcher lookup, is created even if the caller later
    /// replaces it.
    /// </summary>
    public Core.Abstractions.IClock Clock { get; set; } = new Integration.SystemClock();
    public Core.Abstractions.IUiDispatcher UiDispatcher { get; set; } = new Integration.WpfUiDispatcher(System.Windows.Application.Current.Dispatcher);
    public Core.Abstractions.IQuoteFeed QuoteFeed { get; set; } = new Integration.LiveQuoteFeed();
    public IWarnFiles Files { get; set; } = new Integration.DiskWarnFiles();
    public IWarnSettings? Settings { get; set; } = new Integration.XmlWarnSettings();
    public ISecurityLookup SecurityLookup { get; set; } = new Integration.WeldalioSecurityLookup();
    public Core.Abstractions.IWarnText WarnText { get; set; } = new Integration.WeldalioWarnText();
}
