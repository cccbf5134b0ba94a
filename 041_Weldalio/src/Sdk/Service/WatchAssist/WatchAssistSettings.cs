/*
 * Loads and saves WatchAssist settings as XML and lists numeric signal IDs with their display text
 * keys. Load picks a default file under modules/WatchAssist and a per-user file under
 * users/<current user>, choosing between them by whether the current token passes
 * AuthTokenExtension.IsLevel2. It then fills this object's fields either from the default alone or
 * from the default merged with the user file. Filling works by reflection over the fields, and
 * Save writes the user file of the same level, so a later Load reads what Save wrote; both do
 * their work on a worker thread under _locker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Threading.Tasks;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk.Config;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Service.WatchAssist;

/// <summary>
/// 短线精灵配置项
/// </summary>
public class WatchAssistSettings : IConfig<XElement>
{
    /// <summary>
    /// Shared instance created when the type loads; only this class can replace it.
    /// </summary>
    public static WatchAssistSettings Instance { get; private set; } = new ();

    /// <summary>
    /// Guards _watchAssistConfig through the property and serializes the whole body of Load and
    /// Save, so a save never writes the user file while Load is reading it.
    /// </summary>
    private object _locker = new object();

    private WatchAssistsConfig? _watchAssistConfig;

    public WatchAssistsConfig? WatchAssistsConfig
    {
        get { lock (_locker) { return _watchAssistConfig; } }
        set { lock (_locker) { _watchAssistConfig = value; } }
    }


    /// <summary>
    /// 导出成一个XML配置文件（不支持）
    /// </summary>
    public XElement ExportConfig()
    {
        // Always throws NotSupportedException; settings are written through Save, using an
        // XElement built by the caller.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 导入XML配置文件
    /// </summary>
    /// <param name="xe"></param>
    public void ImportConfig(XElement xe)
    {
        // Every field declared on this type, including private and static ones, is tried in turn.
        // A new instance of the field's type is created, and only if it implements
        // IConfig<XElement> and xe has a child named after the type's short name is that child
        // imported and the instance stored in the field. For example, a field of type
        // WatchAssistsConfig reads the child <WatchAssistsConfig>. Fields of type object or bool
        // give instances that are not IConfig and are skipped, while a type without a
        // parameterless constructor throws, which ends in Load's outer catch.
        var fields = typeof(WatchAssistSettings).GetRuntimeFields().ToList();
        foreach (var item in fields)
        {
            Type t = item.FieldType;
            IConfig<XElement>? action = Activator.CreateInstance(t) as IConfig<XElement>;
            if (action != null)
            {
                string name = t.Name;
                var node = xe.Element(name);
                if (node != null && action != null)
                {
                    action.ImportConfig(node);
                    // A missing child element leaves the field's current value untouched, so
                    // absent sections keep whatever was loaded before.
                    item.SetValue(this, action);
                }
            }
        }
    }
    /// <summary>
    /// 保存配置至XML文件
    /// </summary>
    /// <param name="xe"></param>
    public async void Save(XElement xe)
    {
        //异步去执行保存操作
        await Task.Run(() =>
        {
            // Save is async void, so the caller cannot await it or see its outcome; every
            // exception is caught here and only logged.
            try
            {
                lock (_locker)
                {
                    // The file name follows the same level test as Load, so level-two and
                    // level-one user settings stay in separate files and each Load reads the file
                    // for its own level.
                    if (AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport))
                    {
                        // File.WriteAllText replaces the whole file but does not create the
                        // users/<name> folder; if that folder is missing, the write throws and is
                        // only logged below.
                        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserConfig.xml"), xe.ToString(), Encoding.UTF8);
                    }
                    else
                    {
                        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserLevelOneConfig.xml"), xe.ToString(), Encoding.UTF8);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error("用户设置保存失败" + ex.Message);
                Logger.Error(ex.StackTrace);
            }
        });
    }
    /// <summary>
    /// Walks the fields the same way as ImportConfig, but a field is filled only when the default
    /// XML has its element. The user element is looked up too and is null when the user file lacks
    /// that section; that null is passed as is to the field's ImportMergedConfig.
    /// </summary>
    public void ImportMergedConfig(XElement xe_default, XElement xe_user)
    {
        var fields = typeof(WatchAssistSettings).GetRuntimeFields().ToList();
        foreach (var item in fields)
        {
            Type t = item.FieldType;
            IConfig<XElement>? action = Activator.CreateInstance(t) as IConfig<XElement>;
            if (action != null)
            {
                string name = t.Name;
                var node = xe_default.Element(name);
                var node_user = xe_user.Element(name);
                if (node != null && action != null)
                {
                    action.ImportMergedConfig(node, node_user);
                    item.SetValue(this, action);
                }
            }
        }
    }
    /// <summary>
    /// Set at the start of Load, before reading finishes, so true means a load was started, not
    /// that it succeeded.
    /// </summary>
    public bool IsLoaded { get; set; }

    /// <summary>
    /// 加载配置
    /// </summary>
    /// <param name="falg">是否合并用户配置</param>
    public async Task Load(bool falg)
    {
        IsLoaded = true;
        await Task.Run(() =>
        {
            try
            {
                // Holding _locker across the whole import keeps the reflection writes, which
                // bypass the WatchAssistsConfig property, serialized with the property's reads and
                // with Save.
                lock (_locker)
                {
                    XElement xe_defalut; string path_user;
                    if (AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport))
                    {
                        xe_defalut = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "WatchAssist", "DefaultLevelTwoConfig.xml"));

                        path_user = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserConfig.xml");
                    }
                    else
                    {
                        xe_defalut = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "WatchAssist", "DefaultLevelOneConfig.xml"));
                        path_user = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "WatchAssistUserLevelOneConfig.xml");
                    }

                    // The non-short-circuit & evaluates both sides; the user file is merged only
                    // when it exists and falg is true. Example: falg = false with a user file
                    // present still imports the defaults only.
                    if (File.Exists(path_user) & falg)
                    {
                        try
                        { 
                        XElement xe_user = XElement.Load(path_user);
                        ImportMergedConfig(xe_defalut, xe_user);
                        }
                        catch
                        {
                            // A user file that fails to parse or merge falls back to the defaults
                            // alone instead of failing the load; defaults then overwrite any field
                            // the failed merge had already set.
                            ImportConfig(xe_defalut);
                        }

                    }
                    else
                    {
                        ImportConfig(xe_defalut);
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached when the default file is missing or invalid, or when a field import
                // throws; fields replaced before the failure stay replaced and the rest keep their
                // earlier values.
                Logger.Error("短线精灵读取数据失败" + ex.Message);
                Logger.Error(ex.StackTrace);
            }
        });
    }
}

/// <summary>
/// 异动ID
/// </summary>
public static class UnusualSubIDs
{
    /// <summary>
    /// Numeric signal IDs, compared by exact value; DictIdName maps all of them except RiseBreak
    /// and FallBreak to a text key.
    /// </summary>
    public const int LockTopRise = 1074269400;

    public const int UnlockTopRise = 1074269401;

    public const int LockTopFall = 1074269402;

    public const int UnlockTopFall = 1074269403;

    public const int BigBuy = 1074269398;

    public const int BigSell = 1074269399;

    public const int RiseQuickly = 1074269404;

    public const int RiseQuickly1 = 1074269423;

    public const int RiseQuickly2 = 1074269424;

    public const int RiseQuickly3 = 1074269425;

    public const int RiseQuickly4 = 1074269426;

    public const int RiseQuickly5 = 1074269427;

    public const int FallQuickly = 1074269405;

    public const int FallQuickly1 = 1074269428;

    public const int FallQuickly2 = 1074269429;

    public const int FallQuickly3 = 1074269430;

    public const int FallQuickly4 = 1074269431;

    public const int FallQuickly5 = 1074269432;

    public const int SuperBigBuyInitiative = 592572;

    public const int SuperBigBuyPassive = 592573;

    public const int SuperBigSellInitiative = 592574;

    public const int SuperBigSellPassive = 592575;

    public const int SuperBigBidPassive = 133990;

    public const int SuperBigAskInitiative = 133991;

    public const int TractorBid = 133794;

    public const int TractorAsk = 133795;

    public const int VeryLowBid = 133796;

    public const int VeryHighAsk = 133797;

    public const int SingleRushUp = 1074269396;

    public const int SingleRushDown = 1074269397;

    public const int IntervarAmountUp = 1074269393;

    public const int IntervarAmountDown = 1074269394;

    public const int IntervarAmountFlat = 1074269395;

    public const int UpMinus = 1074269410;

    public const int DownMinus = 1074269411;

    public const int CloseUp = 1074269408;

    public const int CloseDown = 1074269409;

    public const int UpPriceBuy = 133994;

    public const int UpPriceSell = 133995;

    public const int StrengthLockUp = 1074269412;

    public const int StrengthLockDown = 1074269422;

    public const int WithdrawSuperBigBuy = 133996;

    public const int WithdrawSuperBigSell = 133998;

    public const int WithdrawUpBuy = 133997;

    public const int WithdrawDownSell = 133999;

    public const int StocksUp = 1074137996;

    public const int StocksDown = 1074137997;

    public const int RapidUp = 1074269435;

    public const int RapidDown = 1074269436;

    public const int MainIn = 1074269433;

    public const int MainOut = 1074269434;

    public const int CageUpLimit = 4132267;

    public const int CageDownLimit = 4132268;

    public const int CageTopBuy = 4132269;

    public const int CageTopSell = 4132270;

    public const int CageBottomBuy = 4132271;

    public const int CageBottomSell = 4132272;

    public const int RiseBreak = 723865;

    public const int FallBreak = 723866;

    /// <summary>
    /// Maps an ID to a "WatchAssist."-prefixed text key; RiseQuickly1 to 5 share RiseQuickly's key
    /// and FallQuickly1 to 5 share FallQuickly's, so several IDs show the same name. The
    /// initializer adds entries one by one, so a repeated ID here would throw when the type loads.
    /// The public setter lets the whole map be replaced at runtime.
    /// </summary>
    public static Dictionary<int, string> DictIdName { get; set; } = new() {
        { LockTopRise , "WatchAssist.LockTopRise" },
        { UnlockTopRise, "WatchAssist.UnlockTopRise" },
        { LockTopFall, "WatchAssist.LockTopFall" },
        { UnlockTopFall, "WatchAssist.UnlockTopFall" },
        { BigBuy, "WatchAssist.BigBuy" },
        { BigSell, "WatchAssist.BigSell" },
        { RiseQuickly, "WatchAssist.RiseQuickly" },
        { RiseQuickly1, "WatchAssist.RiseQuickly" },
        { RiseQuickly2, "WatchAssist.RiseQuickly" },
        { RiseQuickly3, "WatchAssist.RiseQuickly" },
        { RiseQuickly4, "WatchAssist.RiseQuickly" },
        { RiseQuickly5, "WatchAssist.RiseQuickly" },
        { FallQuickly, "WatchAssist.FallQuickly" },
        { FallQuickly1, "WatchAssist.FallQuickly" },
        { FallQuickly2, "WatchAssist.FallQuickly" },
        { FallQuickly3, "WatchAssist.FallQuickly" },
        { FallQuickly4, "WatchAssist.FallQuickly" },
        { FallQuickly5, "WatchAssist.FallQuickly" },
        { SuperBigBuyInitiative, "WatchAssist.SuperBigBuyInitiative" },
        { SuperBigBuyPassive, "WatchAssist.SuperBigBuyPassive" },
        { SuperBigSellInitiative, "WatchAssist.SuperBigSellInitiative" },
        { SuperBigSellPassive, "WatchAssist.SuperBigSellPassive" },
        { SuperBigBidPassive, "WatchAssist.SuperBigBidPassive" },
        { SuperBigAskInitiative, "WatchAssist.SuperBigAskInitiative" },
        { TractorBid, "WatchAssist.TractorBid" },
        { TractorAsk, "WatchAssist.TractorAsk" },
        { VeryLowBid, "WatchAssist.VeryLowBid" },
        { VeryHighAsk, "WatchAssist.VeryHighAsk" },
        { SingleRushUp, "WatchAssist.SingleRushUp" },
        { SingleRushDown, "WatchAssist.SingleRushDown" },
        { IntervarAmountUp, "WatchAssist.IntervarAmountUp" },
        { IntervarAmountDown, "WatchAssist.IntervarAmountDown" },
        { IntervarAmountFlat, "WatchAssist.IntervarAmountFlat" },
        { UpMinus, "WatchAssist.UpMinus" },
        { DownMinus, "WatchAssist.DownMinus" },
        { CloseUp, "WatchAssist.CloseUp" },
        { CloseDown, "WatchAssist.CloseDown" },
        { UpPriceBuy, "WatchAssist.UpPriceBuy" },
        { UpPriceSell, "WatchAssist.UpPriceSell" },
        { StrengthLockUp, "WatchAssist.StrengthLockUp" },
        { StrengthLockDown, "WatchAssist.StrengthLockDown" },
        { WithdrawSuperBigBuy, "WatchAssist.WithdrawSuperBigBuy" },
        { WithdrawSuperBigSell, "WatchAssist.WithdrawSuperBigSell" },
        { WithdrawUpBuy, "WatchAssist.WithdrawUpBuy" },
        { WithdrawDownSell, "WatchAssist.WithdrawDownSell" },
        { StocksUp, "WatchAssist.StocksUp" },
        { StocksDown, "WatchAssist.StocksDown" },
        { RapidUp, "WatchAssist.RapidUp" },
        { RapidDown, "WatchAssist.RapidDown" },
        { MainIn, "WatchAssist.MainIn" },
        { MainOut, "WatchAssist.MainOut" },
        { CageUpLimit, "WatchAssist.CageUpLimit" },
        { CageDownLimit, "WatchAssist.CageDownLimit" },
        { CageTopBuy, "WatchAssist.CageTopBuy" },
        { CageTopSell, "WatchAssist.CageTopSell" },
        { CageBottomBuy, "WatchAssist.CageBottomBuy" },
        { CageBottomSell, "WatchAssist.CageBottomSell" }
    };

}
