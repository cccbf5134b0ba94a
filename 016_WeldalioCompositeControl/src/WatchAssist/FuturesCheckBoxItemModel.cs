/*
 * Builds the default checkbox tree for watching futures, and the instance itself becomes the root.
 * The constructor hangs nine nodes beneath it, six of them groups with their own leaves. Each Name
 * is the text of a WatchAssistKey member, so lookups by Name map to that enum, while Content holds
 * the label. The initial IsChecked values are the default choice. The domestic group starts
 * indeterminate with only the main-contract leaf on. The foreign and other-range groups start off,
 * and the three signal groups start fully on.
 */
namespace Weldalio.CompositeControl.WatchAssist;

/// <summary>
/// Adds only a constructor; all structure lives in the inherited Name, IsChecked, Content and
/// Children.
/// </summary>
public class FuturesCheckBoxItemModel : CheckBoxItemModel
{
    /// <summary>
    /// IsChecked is set in object initializers while nothing can yet be subscribed to
    /// ItemCheckedEvent, so these defaults notify no handler.
    /// </summary>
    public FuturesCheckBoxItemModel()
    {
        // IsChecked = null marks the group as partly checked, which matches its 21 leaves below,
        // where only the first is true.
        CheckBoxItemModel checkBoxItemModel = new()
        {
            Name = WatchAssistKey.HomeFutureAndIndex.ToString(),
            IsChecked = null,
            Content = "国内期货合约与指数",
            Children = new()
        };
        // Children received a fresh list in the initializer above, so Add works; the leaves get no
        // Children and keep null.
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.FutureMain.ToString(), IsChecked = true, Content = "期货主力" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.FutureNight.ToString(), IsChecked = false, Content = "期货夜盘" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.CFFE.ToString(), IsChecked = false, Content = "中金所" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.SHFE.ToString(), IsChecked = false, Content = "上期所" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.DCEX.ToString(), IsChecked = false, Content = "大商所" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.ZCEX.ToString(), IsChecked = false, Content = "郑商所" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.UCFS.ToString(), IsChecked = false, Content = "上能源" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.GZFE.ToString(), IsChecked = false, Content = "广期所" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.UIFI.ToString(), IsChecked = false, Content = "期货指数" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.YY.ToString(), IsChecked = false, Content = "能源" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.HG.ToString(), IsChecked = false, Content = "化工" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.JC.ToString(), IsChecked = false, Content = "建材" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.GT.ToString(), IsChecked = false, Content = "钢铁" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.HSCY.ToString(), IsChecked = false, Content = "黑色产业" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.YSJS.ToString(), IsChecked = false, Content = "有色金属" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.MT.ToString(), IsChecked = false, Content = "煤炭" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.GJS.ToString(), IsChecked = false, Content = "贵金属" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.YZYL.ToString(), IsChecked = false, Content = "油脂油料" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.GWSL.ToString(), IsChecked = false, Content = "谷物饲料" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.NFRS.ToString(), IsChecked = false, Content = "农副" });
        checkBoxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.JRBK.ToString(), IsChecked = false, Content = "金融板块" });


        // The foreign group and all ten of its exchange leaves start unchecked, agreeing with the
        // group's false state.
        CheckBoxItemModel forChBxItemModel = new()
        {
            Name = WatchAssistKey.ForeignFutureAndIndex.ToString(),
            IsChecked = false,
            Content = "外盘期货合约与指数",
            Children = new ()
        };
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.ZJGCME.ToString(), IsChecked = false, Content = "芝加哥CME"});
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.NYMEX.ToString(), IsChecked = false, Content = "纽约NYMEX" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.NYCOMEX.ToString(), IsChecked = false, Content = "纽约COMEX" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.ZJGCBOT.ToString(), IsChecked = false, Content = "芝加哥CBOT" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.NYICE.ToString(), IsChecked = false, Content = "纽约ICE" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.LDICE.ToString(), IsChecked = false, Content = "伦敦ICE" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.LDYS.ToString(), IsChecked = false, Content = "伦敦有色" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.XGHKEX.ToString(), IsChecked = false, Content = "香港HKEX" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.XJPSGX.ToString(), IsChecked = false, Content = "新加坡SGX" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.MLXYBMD.ToString(), IsChecked = false, Content = "马来西亚BMD" });


        // Three further market leaves, all off by default.
        CheckBoxItemModel otherItemModel = new()
        {
            Name = WatchAssistKey.OtherSpyRange.ToString(),
            IsChecked = false,
            Content = "其他监控范围",
            Children = new ()
        };
        otherItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.WH.ToString(), IsChecked = false, Content = "外汇" });
        otherItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.SHHJ.ToString(), IsChecked = false, Content = "上海黄金" });
        otherItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.LDJ.ToString(), IsChecked = false, Content = "伦敦金" });




        // Seven trade-activity leaves, all true, so the group's true state agrees with every
        // child.
        CheckBoxItemModel trChBxItemModel = new()
        {
            Name = WatchAssistKey.TransactionChange.ToString(),
            IsChecked = true,
            Content = "成交异动",
            Children = new ()
        };
        // This is the one leaf in the tree with IsSelected set, which makes it the preselected
        // item; OptionCheckBoxItemModel preselects the same leaf.
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.BigBuy.ToString(), IsChecked = true, Content = "大单买入", IsSelected = true });
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.BigSell.ToString(), IsChecked = true, Content = "大单卖出" });
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.SingleSurge.ToString(), IsChecked = true, Content = "单笔冲涨" });
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.SingleSlump.ToString(), IsChecked = true, Content = "单笔冲跌" });
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.RangeVolumeRise.ToString(), IsChecked = true, Content = "区间放量涨" });
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.RangeVolumeFall.ToString(), IsChecked = true, Content = "区间放量跌" });
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.RangeVolumeBalance.ToString(), IsChecked = true, Content = "区间放量平" });


        // Eight price-trend leaves, all checked like their group.
        CheckBoxItemModel tnChBxItemModel = new()
        {
            Name = WatchAssistKey.TrendChange.ToString(),
            IsChecked = true,
            Content = "走势异动",
            Children = new()
        };
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.LockTopRise.ToString(), IsChecked = true, Content = "涨停封板" });
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.UnlockTopRise.ToString(), IsChecked = true, Content = "打开涨停" });
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.LockTopFall.ToString(), IsChecked = true, Content = "跌停封板" });
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.UnlockTopFall.ToString(), IsChecked = true, Content = "打开跌停" });
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.TopRiseVolumeSlump.ToString(), IsChecked = true, Content = "涨停大减" });
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.TopFallVolumeSlump.ToString(), IsChecked = true, Content = "跌停大减"});
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.RiseQuickly.ToString(), IsChecked = true, Content = "急速拉升"});
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.FallQuickly.ToString(), IsChecked = true, Content = "猛烈打压"});

        // Four threshold leaves, all checked like their group.
        CheckBoxItemModel otherVChBxItemModel = new()
        {
            Name = WatchAssistKey.OtherSpyParameter.ToString(),
            IsChecked = true,
            Content = "其他监控参数",
            Children = new ()
        };
        otherVChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.RiseThan.ToString(), IsChecked = true, Content = "涨幅超过" });
        otherVChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.FallThan.ToString(), IsChecked = true, Content = "跌幅超过" });
        otherVChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.FastRise.ToString(), IsChecked = true, Content = "急速上涨" });
        otherVChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.FastFall.ToString(), IsChecked = true, Content = "急速下跌" });

        // A stand-alone option with Children = null rather than an empty list, so any walk of the
        // tree has to test for null before iterating.
        CheckBoxItemModel selfBlockItemModel = new()
        {
            Name = WatchAssistKey.SelfBlock.ToString(),
            IsChecked = false,
            Content = "自定义板块",
            Children = null
        };

        CheckBoxItemModel selfConfigItemModel = new()
        {
            Name = WatchAssistKey.FutureSelfSetConfig.ToString(),
            IsChecked = false,
            Content = "期货通自选",
            Children = null
        };

        // Children is never set, so it stays null like the other leaves; the node starts
        // unchecked.
        CheckBoxItemModel watchLinkModel = new CheckBoxItemModel { Name = WatchAssistKey.WatchRangeLink.ToString(), IsChecked = false, Content = "与合约类型联动" };

        // These assignments target the instance under construction, turning it into the root node.
        Name = WatchAssistKey.Root.ToString();
        IsChecked = false;
        Content = "根节点";
        // This list fixes the order of the root's children, which differs from the build order
        // above. The two stand-alone options come before the other-range and parameter groups, and
        // the link option comes last.
        Children = new()
        {
            checkBoxItemModel,
            forChBxItemModel,
            trChBxItemModel,
            tnChBxItemModel,
            selfBlockItemModel,
            selfConfigItemModel,
            otherItemModel,
            otherVChBxItemModel,
            watchLinkModel,
        };

    }
}
