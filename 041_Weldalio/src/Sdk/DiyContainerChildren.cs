using Flight.Base;

namespace Weldalio.Sdk
{
    // What 016's DIY container hands the widgets of its tabs.

    /// <summary>A widget of a DIY container's tab that follows the container's link group.</summary>
    public interface IMainChartGroupPageInteractive
    {
        string DiyGroup { set; }
    }

    /// <summary>A widget of a DIY container's tab that follows the product class (futures, options) of its container.</summary>
    public interface IProductClass
    {
        void SetProductClass(ProductClass productClass);
    }
}
