/*
 * Builds the default checkbox tree for watching options, in the same shape as
 * FuturesCheckBoxItemModel but smaller. The instance is the root with six children: three single
 * options followed by three groups. Every group starts checked with all its leaves checked, while
 * the single options and the root start unchecked.
 */
namespace Weldalio.CompositeControl.WatchAssist;

public class OptionCheckBoxItemModel : CheckBoxItemModel
{
    public OptionCheckBoxItemModel()
    {
        // Leaves with Children = null. The first two reuse the futures tree's SelfBlock and
        // FutureSelfSetConfig keys and labels, so a Name lookup finds the same key in both trees.
        CheckBoxItemModel adminConfigItemModel = new()
        {
            Name = WatchAssistKey.SelfBlock.ToString(),
            IsChecked = false,
            Content = "自定义板块",
            Children = null
        };
        CheckBoxItemModel sConfigItemModel = new()
        {
            Name = WatchAssistKey.FutureSelfSetConfig.ToString(),
            IsChecked = false,
            Content = "期货通自选",
            Children = null
        };

        CheckBoxItemModel selectSecurityItemModel = new()
        {
            Name = WatchAssistKey.OptionSelectSecurity.ToString(),
            IsChecked = false,
            Content = "指定标的合约",
            Children = null
        };

        CheckBoxItemModel forChBxItemModel = new()
        {
            Name = WatchAssistKey.HomeOption.ToString(),
            IsChecked = true,
            Content = "国内期权合约",
            Children = new()
        };
        // Six exchange leaves reuse the keys of the futures tree's domestic group but start
        // checked here.
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.CFFE.ToString(), IsChecked = true, Content = "中金所" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.SHFE.ToString(), IsChecked = true, Content = "上期所" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.DCEX.ToString(), IsChecked = true, Content = "大商所" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.ZCEX.ToString(), IsChecked = true, Content = "郑商所" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.UCFS.ToString(), IsChecked = true, Content = "上能源" });
        forChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.GZFE.ToString(), IsChecked = true, Content = "广期所" });

        CheckBoxItemModel trChBxItemModel = new()
        {
            Name = WatchAssistKey.TransactionChange.ToString(),
            IsChecked = true,
            Content = "成交异动",
            Children = new()
        };
        // Only the big-order pair of trade-activity leaves appears, with the buy leaf preselected
        // as in the futures tree.
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.BigBuy.ToString(), IsChecked = true, Content = "大单买入", IsSelected = true });
        trChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.BigSell.ToString(), IsChecked = true, Content = "大单卖出" });

        CheckBoxItemModel tnChBxItemModel = new()
        {
            Name = WatchAssistKey.TrendChange.ToString(),
            IsChecked = true,
            Content = "走势异动",
            Children = new()
        };
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.RiseQuickly.ToString(), IsChecked = true, Content = "急速拉升" });
        tnChBxItemModel.Children.Add(new CheckBoxItemModel { Name = WatchAssistKey.FallQuickly.ToString(), IsChecked = true, Content = "猛烈打压" });





        // The instance itself becomes the root, and the list order sets the order of its children.
        Name = WatchAssistKey.Root.ToString();
        IsChecked = false;
        Content = "根节点";
        Children = new()
        {
            adminConfigItemModel,
            sConfigItemModel,
            selectSecurityItemModel,
            forChBxItemModel,
            trChBxItemModel,
            tnChBxItemModel,
        };
    }
}
