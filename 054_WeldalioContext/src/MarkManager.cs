/*
 * Turns number and color marks on securities into integer entries in FavoriteXml, keyed by the
 * security's ToString text, and raises events so listeners can refresh. Number marks are stored as
 * the mark's Value and color marks as their position in the color list. Reads treat the stored
 * integer as a list position and yield null when it falls outside the list. The setters change
 * memory only; nothing reaches disk or the cloud until Save runs. Cloud merges in FavoriteXml come
 * back here as AllMarkChanged.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context
{
    internal class MarkManager : Singleton<MarkManager>, IMarkManager
    {
        public MarkManager()
        {
            FavoriteXml.UpdateFromCloudHandler += () => AllMarkChanged?.Invoke();
        }

        public event Action AllMarkChanged;
        public event Action<IReadOnlyList<Security>> MarkChanged;

        /// <summary>
        /// Nine number marks, so GetNumberMarkInfo accepts a stored value only from 0 to Count - 1
        /// = 8.
        /// </summary>
        public IReadOnlyList<NumberMark> ValidateNumberMarks { get; } = new List<NumberMark>
        {
            new NumberMark(0),
            new NumberMark(1),
            new NumberMark(2),
            new NumberMark(3),
            new NumberMark(4),
            new NumberMark(5),
            new NumberMark(6),
            new NumberMark(7),
            new NumberMark(8)
        };
        #region number
        public void ClearAllNumberMark()
        {
            FavoriteXml.Instance().ClearNumberCheck();
            AllMarkChanged?.Invoke();
        }

        /// <summary>
        /// Example: a stored 3 returns ValidateNumberMarks[3]. No entry gives -1 from
        /// GetNumberCheck and so null, as does a stored 9, since 9 is not below Count 9.
        /// </summary>
        public NumberMark GetNumberMarkInfo(Security security)
        {
            int index = FavoriteXml.Instance().GetNumberCheck(security.ToString());
            if (index >= 0 && index < ValidateNumberMarks.Count)
            {
                return ValidateNumberMarks[index];
            }
            return null;
        }

        /// <summary>
        /// Rebuilds Security keys from the stored text with Security.FromString and skips entries
        /// out of range. If two stored keys parse to equal securities, the one enumerated later
        /// wins.
        /// </summary>
        public IReadOnlyDictionary<Security, NumberMark> GetStockWithNumberMark()
        {
            Dictionary<Security, NumberMark> list = new Dictionary<Security, NumberMark>();
            var kvpairs = FavoriteXml.Instance().GetStocksWithNumberCheck();
            foreach (KeyValuePair<string, int> check in kvpairs)
            {
                if (!string.IsNullOrEmpty(check.Key) && check.Value >= 0 && check.Value < ValidateNumberMarks.Count)
                {
                    list[Security.FromString(check.Key)] = ValidateNumberMarks[(int)check.Value];
                }
            }
            return list;
        }

        /// <summary>
        /// Writes the file and uploads dirty sets; until then, Set and Clear changes live only in
        /// memory.
        /// </summary>
        public void Save() => FavoriteXml.Instance().Save();

        /// <summary>
        /// A null mark, or one that List.Contains does not find in ValidateNumberMarks, deletes the
        /// entry instead of storing it. MarkChanged fires once after all entries, with every key;
        /// an empty dictionary changes nothing and raises no event.
        /// </summary>
        public void SetNumberMark(IReadOnlyDictionary<Security, NumberMark> stockMarks)
        {
            if (stockMarks.Any())
            {
                foreach (var kvp in stockMarks)
                {
                    Security security = kvp.Key;
                    NumberMark mark = kvp.Value;
                    if (mark is NumberMark == false || ValidateNumberMarks.Contains(mark) == false)
                    {
                        FavoriteXml.Instance().DeleteNumberCheck(security.ToString());
                    }
                    else
                    {
                        FavoriteXml.Instance().SetNumberCheck(security.ToString(), mark.Value);
                    }
                }
                MarkChanged?.Invoke(stockMarks.Keys.ToList());
            }
        }

        /// <summary>
        /// Same rule for one security. MarkChanged fires even when nothing was stored or deleted.
        /// </summary>
        public void SetNumberMark(Security security, NumberMark mark)
        {
            if (mark is NumberMark == false || ValidateNumberMarks.Contains(mark) == false)
            {
                FavoriteXml.Instance().DeleteNumberCheck(security.ToString());
            }
            else
            {
                FavoriteXml.Instance().SetNumberCheck(security.ToString(), mark.Value);
            }
            MarkChanged?.Invoke(new List<Security> { security });
        }
        #endregion

        #region color
        /// <summary>
        /// Order matters: a security's color is stored as its index in this list, so reordering or
        /// inserting entries changes the color read back for every saved mark.
        /// </summary>
        private List<ColorMark> _validateColorMarks = new List<ColorMark>
        {
            new ColorMark(BrushKeys.Red7),
            new ColorMark(BrushKeys.Orange7),
            new ColorMark(BrushKeys.Pink7),
            new ColorMark(BrushKeys.Blue7),
            new ColorMark(BrushKeys.Green7),
            new ColorMark(BrushKeys.Purple7),
        };

        public IReadOnlyList<ColorMark> ValidateColorMarks => _validateColorMarks;

        public void ClearAllColorMark()
        {
            FavoriteXml.Instance().ClearColorCheck();
            AllMarkChanged?.Invoke();
        }

        public ColorMark GetColorMarkInfo(Security security)
        {
            int index = FavoriteXml.Instance().GetColorCheck(security.ToString());
            if (index >= 0 && index < ValidateColorMarks.Count)
            {
                return ValidateColorMarks[index];
            }
            return null;
        }

        public IReadOnlyDictionary<Security, ColorMark> GetStockWithColorMark()
        {
            Dictionary<Security, ColorMark> list = new Dictionary<Security, ColorMark>();
            var kvpairs = FavoriteXml.Instance().GetStocksWithColorCheck();
            foreach (KeyValuePair<string, int> check in kvpairs)
            {
                if (!string.IsNullOrEmpty(check.Key) && check.Value >= 0 && check.Value < ValidateColorMarks.Count)
                {
                    list[Security.FromString(check.Key)] = ValidateColorMarks[(int)check.Value];
                }
            }
            return list;
        }

        public void SetColorMark(IReadOnlyDictionary<Security, ColorMark> stockMarks)
        {
            if (stockMarks.Any())
            {
                foreach (var kvp in stockMarks)
                {
                    Security security = kvp.Key;
                    ColorMark mark = kvp.Value;
                    if (mark is ColorMark == false || _validateColorMarks.Contains(mark) == false)
                    {
                        FavoriteXml.Instance().DeleteColorCheck(security.ToString());
                    }
                    else
                    {
                        // Stored as the list position, e.g. the Blue7 mark saves 3.
                        FavoriteXml.Instance().SetColorCheck(security.ToString(), _validateColorMarks.IndexOf(mark));
                    }
                }
                MarkChanged?.Invoke(stockMarks.Keys.ToList());
            }
        }

        /// <summary>
        /// IndexOf returns -1 for null or an unknown mark, which deletes the entry; otherwise the
        /// position is stored.
        /// </summary>
        public void SetColorMark(Security security, ColorMark mark)
        {
            int index = _validateColorMarks.IndexOf(mark);
            if (index == -1)
            {
                FavoriteXml.Instance().DeleteColorCheck(security.ToString());
            }
            else
            {
                FavoriteXml.Instance().SetColorCheck(security.ToString(), index);
            }
            MarkChanged?.Invoke(new List<Security> { security });
        }
        #endregion

        /// <summary>
        /// Clears both sets and marks them changed, so the next Save writes and uploads the
        /// cleared state.
        /// </summary>
        public void ClearAllMark()
        {
            FavoriteXml.Instance().ClearNumberCheck();
            FavoriteXml.Instance().ClearColorCheck();
            // A single AllMarkChanged covers both clears.
            AllMarkChanged?.Invoke();
        }

        /// <summary>
        /// Read from special config with true as the default. FavoriteXml checks it only when it
        /// sets up its timer, so a later change neither starts nor stops polling.
        /// </summary>
        public bool SyncEnabled => Sdk.Helpers.GetSpecialConfig(Functions.Mark_Cloud_Storage, true);
    }
}
