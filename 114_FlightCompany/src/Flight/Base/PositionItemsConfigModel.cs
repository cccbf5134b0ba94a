namespace Flight.Base
{
    /// <summary>
    /// The futures order book's shown fields (盘口数据设置), as PositionSettingControl keeps them:
    /// the field ids in shown order, comma-joined; empty until the user saves a choice.
    /// </summary>
    public class PositionItemsConfigModel
    {
        public PositionItems PositionItems { get; set; } = new PositionItems();
    }

    /// <summary>
    /// The option order book's shown fields, kept apart from the futures ones.
    /// </summary>
    public class OptionPositionItemsConfigModel
    {
        public PositionItems PositionItems { get; set; } = new PositionItems();
    }

    public class PositionItems
    {
        public string PositionItemsID { get; set; } = string.Empty;
    }
}
