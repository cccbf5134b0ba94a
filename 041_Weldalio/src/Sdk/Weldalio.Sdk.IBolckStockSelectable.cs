/*
 * Single-method contract that selects a given Block as the current item.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public interface IBolckStockSelectable
    {
        void SelectItem(Block block);
    }
}
