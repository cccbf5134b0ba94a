namespace Weldalio.Widgets
{
    /// <summary>
    /// The kinds of KYC label (ImageData.LabelTypeMapping gives the server's label id of each).
    /// </summary>
    public enum LabelType
    {
        OperateStyle = 0,
        OperateTarget = 1,
        InvestableAssets = 2,
        InvestableCycle = 3,
        LifeStage = 4,
        FinacialExperience = 5
    }
}
