using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Core;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The subdivision of an industry or concept index (ThirdIndustryControlWidget): the sub-blocks
    /// that the block tree lists under the index, with the count of the index's own securities.
    /// Picking a sub-block raises BlockFocusChanged, picking the index itself SecurityFocusChanged.
    /// The owner hands in the lookups (GetSubdivideConcept, GetParentConceptStockCount) and whether
    /// it is shown (IsPluginVisible); nothing is loaded while stopped or hidden.
    /// </summary>
    public class SubdivideIndexViewModel : BaseViewModel
    {
        private Security _security;
        private Block _block;
        private string _indexTitle;
        private int _parentStockCount;

        public Func<bool> IsPluginVisible { get; set; }

        public Func<Security, Task<int>> GetParentConceptStockCount { get; set; }

        /// <summary>The sub-blocks of the block whose id (as the block tree writes it) is given.</summary>
        public Func<string, List<Block>> GetSubdivideConcept { get; set; }

        public Action<IReadOnlyCollection<Block>> BlockFocusChanged { get; set; }

        public Action<IReadOnlyCollection<Security>> SecurityFocusChanged { get; set; }

        public ObservableCollection<Block> SubdivideBlocks { get; } = new ObservableCollection<Block>();

        /// <summary>The index whose subdivision is shown; a new one is loaded while running.</summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (SetProperty(ref _security, value))
                {
                    _ = Refresh();
                }
            }
        }

        public Block Block
        {
            get => _block;
            set => SetProperty(ref _block, value);
        }

        /// <summary>The resource key of the title (industry or concept subdivision).</summary>
        public string IndexTitle
        {
            get => _indexTitle;
            set => SetProperty(ref _indexTitle, value);
        }

        public int ParentStockCount
        {
            get => _parentStockCount;
            private set => SetProperty(ref _parentStockCount, value);
        }

        public override void Start()
        {
            base.Start();
            _ = Refresh();
        }

        /// <summary>Loads the sub-blocks and the index's security count of the current index.</summary>
        public async Task Refresh()
        {
            var security = Security;
            if (!IsRunning || Security.IsNullOrBad(security) || IsPluginVisible?.Invoke() == false)
            {
                return;
            }
            var blocks = GetSubdivideConcept?.Invoke(security.Code.ToString()) ?? new List<Block>();
            SubdivideBlocks.Clear();
            foreach (var block in blocks)
            {
                SubdivideBlocks.Add(block);
            }
            if (GetParentConceptStockCount != null)
            {
                int count = await GetParentConceptStockCount(security);
                if (security == Security)
                {
                    ParentStockCount = count;
                }
            }
        }

        public void SelectBlock(Block block)
        {
            if (!Block.IsNullOrBad(block))
            {
                BlockFocusChanged?.Invoke(new[] { block });
            }
        }

        public void SelectIndex()
        {
            if (!Security.IsNullOrBad(Security))
            {
                SecurityFocusChanged?.Invoke(new[] { Security });
            }
        }
    }
}
