using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 板块云图: the block cloud's data, for its plug-in and BlockCloudItem. The blocks of the chosen
    /// kind (the Jalsavan, industry or concept indexes, the blocks the hot-block plug-in lists under the same
    /// names) that have stocks at their limit, the most first, each as an item "name(count)". A click on an item
    /// hands its block on through ClickHandler. Asked while the plug-in is shown, again every minute.
    /// </summary>
    public class AigcBlockCloudViewModel : RefreshingViewModel
    {
        public const int MaxItems = 30;

        private static readonly List<QuoteField> ItemFields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.rise_limit_count };

        private BlockCloudItemType _blockCloudItemType;

        public AigcBlockCloudViewModel() : base(TimeSpan.FromMinutes(1))
        {
        }

        public event Action<Security> ClickHandler;

        public ObservableCollection<BlockCloudItem> Items { get; } = new ObservableCollection<BlockCloudItem>();

        /// <summary>The kind shown; a change while running asks for the new kind at once.</summary>
        public BlockCloudItemType BlockCloudItemType
        {
            get => _blockCloudItemType;
            set
            {
                if (SetProperty(ref _blockCloudItemType, value))
                {
                    Items.Clear();
                    _ = RefreshAsync();
                }
            }
        }

        public static Block BlockOf(BlockCloudItemType type)
        {
            switch (type)
            {
                case BlockCloudItemType.IndustryIndex:
                    return Blocks.hy_index_bk;
                case BlockCloudItemType.ConceptIndex:
                    return Blocks.gn_index_bk;
                default:
                    return Blocks.jalsavan_hs_bk;
            }
        }

        public void OnVisibilityChanged(bool isVisible)
        {
            if (isVisible)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        /// <summary>The kind's blocks sorted by their count of stocks at the limit, then their names.</summary>
        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            var type = BlockCloudItemType;
            var blocks = await RequestTopAsync(BlockOf(type), QuoteFields.rise_limit_count, MaxItems);
            if (blocks.Count == 0)
            {
                return;
            }
            var quotes = await RequestQuotesAsync(blocks, ItemFields);
            if (quotes != null && IsRunning && type == BlockCloudItemType)
            {
                Show(blocks, quotes);
            }
        }

        /// <summary>The blocks of the reply with at least one stock at the limit, the most first.</summary>
        public void Show(IEnumerable<Security> blocks, IQuerySecurityData quotes)
        {
            var items = blocks.Where(quotes.IsExists)
                .Select(block => new BlockCloudItem(block.ToString(),
                    quotes.GetStringValue(block, QuoteFields.security_name) ?? block.Code.ToString(),
                    CountOf(quotes.GetDoubleValue(block, QuoteFields.rise_limit_count))))
                .Where(item => item.LimitUpCount > 0)
                .OrderByDescending(item => item.LimitUpCount)
                .Take(MaxItems)
                .ToList();
            Items.Clear();
            foreach (var item in items)
            {
                Items.Add(item);
            }
        }

        public void Click(BlockCloudItem item)
        {
            var security = Security.FromString(item.Id);
            if (!Security.IsNullOrBad(security))
            {
                ClickHandler?.Invoke(security);
            }
        }

        private static int CountOf(double value)
        {
            return double.IsNaN(value) || value < 0 ? 0 : (int)value;
        }
    }
}
