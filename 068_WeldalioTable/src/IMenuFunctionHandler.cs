using System.Threading.Tasks;

namespace Weldalio.Table
{
    /// <summary>
    /// The table a menu command was chosen on; the commands cast it to the table type they act on,
    /// or reset its selection and have it request its rows and data again after a change.
    /// </summary>
    public interface IMenuFunctionHandler
    {
        void SetDefaultSelectedItem();

        /// <summary>The business the table runs.</summary>
        TableBusinessBase QuoteService { get; }

        /// <summary>Whether rows can be dragged to reorder them (the favourites in their own order).</summary>
        bool EnableDragRow { set; }

        Task StartRequestAsync(bool requestSecurities = true, bool requestData = true, bool clearDataPool = true, bool reLayout = true, bool drawFrozenColumn = true);

        /// <summary>
        /// The same request with its flags given as one set (the newer commands' form).
        /// </summary>
        Task StartRequestAsync(TableRequestInfos requestInfos, bool reLayout = true, bool drawFrozenColumn = true);
    }
}
