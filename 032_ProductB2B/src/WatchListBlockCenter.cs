using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The user's self blocks (watch groups) of the B2B product: blocks with ids, names, strategy
    /// contents (xn) and securities, in the user's order. BlockStockB2B is its front, the
    /// IBlockStockFun service. The watch list itself is ISelfStockFun's and is not held here, so
    /// every block here is one "except the watch list". Once Load has read the user's file, each
    /// change is written back to it at once (BlockListSerialization's XML).
    /// </summary>
    public class WatchListBlockCenter
    {
        public static WatchListBlockCenter Instance { get; } = new WatchListBlockCenter();

        private readonly object sync = new object();
        private List<VersionBlock> blocks = new List<VersionBlock>();
        private long blocksVersion = BlockList.DEFAULT_VERSION;
        private string filePath;
        private bool localDidOperation;

        /// <summary>
        /// A block added, deleted or renamed, or the whole list replaced (Replace: id 0, Update).
        /// </summary>
        public event Action<BlockListChangedReplyData> BlockAddedOrDeletedOrRenamed;

        /// <summary>
        /// A block's securities replaced from the file or the cloud; local edits are announced by
        /// BlockStockB2B itself.
        /// </summary>
        public event Action<int> SelfBlockSecuiritiesChanged;

        /// <summary>
        /// The signed-in user's block file, beside the user's other local files (users\&lt;user&gt;).
        /// </summary>
        public static string UserFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.UserName ?? string.Empty, "SelfBlock.xml");

        /// <summary>
        /// Reads the blocks from the file (none when it is missing) unless that file is the one
        /// already loaded, and keeps later changes there.
        /// </summary>
        public void Load(string path)
        {
            if (path == filePath)
                return;
            filePath = null;
            Replace(BlockListSerialization.Deserialize(path) ?? new BlockList());
            filePath = path;
        }

        /// <summary>
        /// Takes a whole list (the file's or the cloud's) as the blocks; no local change is pending
        /// after it.
        /// </summary>
        public void Replace(BlockList blockList)
        {
            List<int> ids;
            lock (sync)
            {
                blocks = blockList.Blocks.ToList();
                blocksVersion = blockList.BlocksVersion;
                localDidOperation = false;
                ids = blocks.Select(b => b.BlockId).ToList();
            }
            Save();
            BlockAddedOrDeletedOrRenamed?.Invoke(new BlockListChangedReplyData());
            ids.ForEach(id => SelfBlockSecuiritiesChanged?.Invoke(id));
        }

        public BlockList GetBlockList()
        {
            lock (sync)
            {
                return new BlockList { BlocksVersion = blocksVersion, Blocks = blocks.ToList() };
            }
        }

        /// <summary>
        /// Writes the blocks to the loaded file; before Load there is none and nothing is written.
        /// </summary>
        public void Save()
        {
            var path = filePath;
            if (path != null)
                BlockListSerialization.Serialize(GetBlockList(), path);
        }

        public bool IsLocalDidOperation()
        {
            lock (sync)
            {
                return localDidOperation;
            }
        }

        public VersionBlock GetBlockExceptWatcList(int id)
        {
            lock (sync)
            {
                return blocks.FirstOrDefault(b => b.BlockId == id);
            }
        }

        public List<VersionBlock> GetAllBlocksExceptWatcList()
        {
            lock (sync)
            {
                return blocks.ToList();
            }
        }

        public void AddBlock(string name, int id)
        {
            Add(new VersionBlock { BlockName = name, BlockId = id });
        }

        /// <summary>
        /// A strategy block: its xn (strategy name|content) is kept as StrategyContent.
        /// </summary>
        public void AddStrangelyBlock(string name, int id, string xn)
        {
            Add(new VersionBlock { BlockName = name, BlockId = id, StrategyContent = xn });
        }

        /// <summary>
        /// A block goes at the end; an id already held keeps its block (ids address blocks).
        /// </summary>
        private void Add(VersionBlock block)
        {
            lock (sync)
            {
                if (blocks.Any(b => b.BlockId == block.BlockId))
                    return;
                blocks.Add(block);
            }
            ListChanged(block.BlockId, BlockListChangedAction.Add);
        }

        public void DeleteBlock(int id)
        {
            lock (sync)
            {
                if (blocks.RemoveAll(b => b.BlockId == id) == 0)
                    return;
            }
            ListChanged(id, BlockListChangedAction.Remove);
        }

        public void RenameBlock(int id, string name)
        {
            if (EditBlock(id, block => block.BlockName = name))
                BlockAddedOrDeletedOrRenamed?.Invoke(new BlockListChangedReplyData { id = id, Action = BlockListChangedAction.Modify });
        }

        public void UpdateStrategy(int id, string xn)
        {
            EditBlock(id, block => block.StrategyContent = xn);
        }

        /// <summary>
        /// Orders the blocks as the ids; blocks whose ids are not named keep their order before
        /// them (VersionBlockComparer's rule, in a stable sort).
        /// </summary>
        public void SetBlockOrder(List<int> ids)
        {
            lock (sync)
            {
                blocks = blocks.OrderBy(b => b, new VersionBlockComparer(ids)).ToList();
                localDidOperation = true;
            }
            Save();
        }

        /// <summary>
        /// Appends the securities the block does not hold yet.
        /// </summary>
        public void AddSecurities(int id, List<Security> securities)
        {
            EditSecurities(id, list =>
            {
                foreach (var security in securities)
                {
                    if (!list.Any(s => s.Equals(security)))
                        list.Add(AsUserSecurity(security));
                }
            });
        }

        public void DeleteSecurities(int id, List<Security> securities)
        {
            EditSecurities(id, list => list.RemoveAll(s => securities.Any(d => d.Equals(s))));
        }

        public Task OverwriteSecuritiesAsync(int id, List<Security> securities)
        {
            EditSecurities(id, list =>
            {
                list.Clear();
                list.AddRange(securities.Distinct().Select(AsUserSecurity));
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// The securities go to the top of the block, in the order given.
        /// </summary>
        public void SecuritiesTop(int id, List<Security> securities)
        {
            EditSecurities(id, list => list.InsertRange(0, TakeOut(list, securities)));
        }

        /// <summary>
        /// The securities go to the bottom of the block, in the order given.
        /// </summary>
        public void SecuritiesDown(int id, List<Security> securities)
        {
            EditSecurities(id, list => list.AddRange(TakeOut(list, securities)));
        }

        public void MoveSecuritiesAfter(int id, Security refer, params Security[] moveSecurities)
        {
            MoveBeside(id, refer, moveSecurities, 1);
        }

        public void MoveSecuritiesBefor(int id, Security refer, params Security[] moveSecurities)
        {
            MoveBeside(id, refer, moveSecurities, 0);
        }

        /// <summary>
        /// Puts the moved securities (in the order given) just before or after the reference one;
        /// nothing moves when the block lacks the reference or the reference is among them.
        /// </summary>
        private void MoveBeside(int id, Security refer, Security[] moveSecurities, int offset)
        {
            EditSecurities(id, list =>
            {
                if (!list.Any(s => s.Equals(refer)) || moveSecurities.Any(m => m.Equals(refer)))
                    return;
                var moved = TakeOut(list, moveSecurities);
                list.InsertRange(list.FindIndex(s => s.Equals(refer)) + offset, moved);
            });
        }

        /// <summary>
        /// Removes the held ones of the securities from the list and gives them in the order asked.
        /// </summary>
        private static List<UserSecurity> TakeOut(List<UserSecurity> list, IEnumerable<Security> securities)
        {
            var taken = securities.Select(m => list.FirstOrDefault(s => s.Equals(m))).Where(s => s != null).Distinct().ToList();
            list.RemoveAll(s => taken.Contains(s));
            return taken;
        }

        private static UserSecurity AsUserSecurity(Security security)
        {
            return security as UserSecurity ?? new UserSecurity(security);
        }

        private void EditSecurities(int id, Action<List<UserSecurity>> edit)
        {
            EditBlock(id, block => edit(block.Securities));
        }

        /// <summary>
        /// Edits the block of the id, if held, marks a local change and saves; false for an id not held.
        /// </summary>
        private bool EditBlock(int id, Action<VersionBlock> edit)
        {
            lock (sync)
            {
                var block = blocks.FirstOrDefault(b => b.BlockId == id);
                if (block == null)
                    return false;
                edit(block);
                localDidOperation = true;
            }
            Save();
            return true;
        }

        private void ListChanged(int id, BlockListChangedAction action)
        {
            lock (sync)
            {
                localDidOperation = true;
            }
            Save();
            BlockAddedOrDeletedOrRenamed?.Invoke(new BlockListChangedReplyData { id = id, Action = action });
        }
    }
}
