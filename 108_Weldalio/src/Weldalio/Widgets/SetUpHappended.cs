/*
 * Callback taking a SetStruct, a Card and an isrecovery flag, false by default.
 */
namespace Weldalio.Widgets
{
    public delegate void SetUpHappended(SetStruct setStruct, Charting.IndexManager.Card card, bool isrecovery = false);
}
