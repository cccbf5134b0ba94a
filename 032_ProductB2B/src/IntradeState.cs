/*
 * Shared state, lazily created through Current, that turns trade mode messages, account changes
 * and tab changes into lock-status and account-change messages broadcast to a fixed list of trade
 * plugins. The two argument objects are single instances changed in place before each broadcast,
 * so receivers see the latest values. Creating an instance subscribes it to
 * IntradeProtocol.ModeChanged.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B;

internal class IntradeState
{
    private static readonly object _sync = new object();
    private static volatile IntradeState _Current;
    public static IntradeState Current
    {
        get
        {
            // Double-checked locking; the volatile field keeps other threads from seeing a
            // half-built instance.
            if (_Current == null)
            {
                lock (_sync)
                {
                    if (_Current == null)
                    {
                        _Current = new IntradeState();
                    }
                }
            }
            return _Current;
        }
    }

    /// <summary>
    /// Plugin ids that receive every broadcast from CastMessage.
    /// </summary>
    private static List<string> TradePluginIds { get; } = new List<string> {
        "VeldaFenBoardMT",
        "VeldaFenProfitMT",
        "IntradePositionGridMT",
        "IntradeFavoriteGridMT",
        "IntradeDealGridMT",
        "IntradeCanRepealGridMT"
    };

    /// <summary>
    /// 是否加锁的消息
    /// </summary>
    public VeldaFenLockStatusArgs LockStatusArgs { get; } = new VeldaFenLockStatusArgs();

    /// <summary>
    /// 账户切换的消息
    /// </summary>
    public VeldaFenAccountChangedArgs AccountChangedArgs { get; } = new VeldaFenAccountChangedArgs();

    #region Init
    public IntradeState()
    {
        BindTradeEvent();
    }

    private void BindTradeEvent()
    {
        IntradeProtocol.ModeChanged += (s, e) =>
        {
            TradeModeItem modeItem = new TradeModeItem(e);
            // Replies that fail to parse are ignored, and unknown modes fall through the switch
            // with nothing changed.
            if (modeItem.Data == null)
            {
                return;
            }
            string mode = modeItem.Data.Mode;
            switch (mode)
            {
                case "unlock":
                    LockStatusArgs.IsLock = false;
                    CastMessage(LockStatusArgs);
                    break;
                case "lock":
                    LockStatusArgs.IsLock = true;
                    CastMessage(LockStatusArgs);
                    break;
                case "start":
                    // start and close flip the VeldaFen switcher rather than broadcasting a
                    // message.
                    VeldaFenManager.Switcher.IsSwitchOn = true;
                    break;
                case "close":
                    VeldaFenManager.Switcher.IsSwitchOn = false;
                    break;
            }
        };
    }
    #endregion

    public void SetAccount(string account)
    {
        // Repeating the same account does nothing, so no duplicate broadcast is sent.
        if (AccountChangedArgs.Account == account)
        {
            return;
        }
        AccountChangedArgs.Account = account;
        // Null or empty means logged out; otherwise login state comes from the account manager, so
        // an account set while nobody is logged in still gives IsLogin false.
        if (string.IsNullOrEmpty(AccountChangedArgs.Account))
        {
            // 设置为空，表示退出登录
            AccountChangedArgs.IsLogin = false;
        }
        else
        {
            // 不为空，有账户登录
            AccountChangedArgs.IsLogin = IntradeAccountManager.Instanse.HasAnyLoggedIn();
        }

        CastMessage(AccountChangedArgs);

        // When logged out, lock status is reset to unlocked and normal-account in a second
        // broadcast.
        if (!AccountChangedArgs.IsLogin)
        {
            LockStatusArgs.IsNormalTradeAccount = true;
            LockStatusArgs.IsLock = false;
            CastMessage(LockStatusArgs);
        }
    }

    public void SetCurTab(string curtab)
    {
        // Only the trade tab's numeric id, as a string, marks the account as normal; every call
        // broadcasts.
        var tab = ((int)VeldaFenTabName.tradeTab).ToString();
        if (curtab == tab)
        {
            LockStatusArgs.IsNormalTradeAccount = true;
        }
        else
        {
            LockStatusArgs.IsNormalTradeAccount = false;
        }
        CastMessage(LockStatusArgs);
    }

    public void CastMessage(PluginMessageArgs args)
    {
        PluginsManagerCenter.CastToMultipleBusinesses(TradePluginIds, args);
    }
}
