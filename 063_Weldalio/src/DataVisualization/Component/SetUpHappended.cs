namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// A card's indicator was installed or uninstalled (setStruct names it and which); isrecovery is
    /// true for an install made after the user renamed an indicator of the same name.
    /// </summary>
    public delegate void SetUpHappended(SetStruct setStruct, Card card, bool isrecovery = false);
}
