/*
 * Queries the latest constituent stocks, then uses the highlighted entry's type string to choose
 * which security, if any, to Add to the grid. The choice depends on whether the grid already holds
 * entries, whether any returned item shares the highlighted type, and whether the highlighted
 * entry is missing from results. Once results holds entries and drawingContext is still empty, a
 * field schema is built and the field and data-change subscriptions start.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Battlefield.Engine;
using Battlefield.Standard.QuoteControls;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable,
        IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable,
        IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable,
        IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup,
        IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable,
        IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable,
        IMarketChanged, System.Windows.IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// This is async void, so callers cannot await it. A failed query is caught and logged, and
        /// the selection logic still runs.
        /// </summary>
        internal async void DoRequestLatestConstituentStocksAsyncVoid()
        {
            // The task is kept outside the try so its Status can still be read after the await,
            // even when it faulted.
            var stocks = ConstituentStocksQueryHelper.GetConstituentStocks(CastWhenConstituentStockChanged);

            try
            {
                await stocks;
            }
            catch (Exception e)
            {
                Logger.LogText("SecurityGridNewWidget::result:" + e.ToString());
            }

            // The loading flag is cleared on both success and failure.
            _isLatestConstituentStocksLoading = false;
            {
                // A faulted or canceled query gives null, which skips every branch that needs
                // returned items.
                var result = stocks.Status == TaskStatus.RanToCompletion ? stocks.Result : null;
                // When _Highlighted has no type string, AG_zh_hs is assumed. For example, a null
                // type makes kind AG_zh_hs.
                var kind = this.GetTypestr(_Highlighted) ?? BoardType.AG_zh_hs;
                // Codes.SY() switches the preferred main code from SSE50 to SSEMAIN.
                var mainCode = Codes.SY() ? Security.SSEMAIN : Security.SSE50;
                if (result != null && result.Count > 0)
                {
                    // For an empty grid, only mainCode is added, and only when an item of the same
                    // kind with the same text is returned. Otherwise nothing is added.
                    if (results.Count == 0)
                    {
                        foreach (var item in result)
                        {
                            if (this.GetTypestr(item).Equals(kind) &&
                                item.ToString().Equals(mainCode.ToString()))
                            {
                                Add(mainCode);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // For a non-empty grid, this acts only when no returned item has the
                        // highlighted kind.
                        if (result.All(x => !this.GetTypestr(x).Equals(kind)))
                        {
                            if (BoardType.BOTH_zh_hs.EqualsIgnoreCase(this.GetTypestr(_Highlighted)))
                            {
                                // For a BOTH_zh_hs highlight, the alphabetically first item is
                                // added when no item is BOTH_zh_hs.
                                if (result.All(x => !BoardType.BOTH_zh_hs.EqualsIgnoreCase(GetTypestr(x))))
                                {
                                    // Sort reorders result in place, so later picks such as
                                    // FirstOrDefault see the sorted order.
                                    result.Sort((a, b) => a.ToString().CompareTo(b.ToString()));
                                    Add(result[0]);
                                }
                            }
                            else
                            {
                                // The main code is preferred when it is returned. Otherwise the
                                // first item is added.
                                if (result.Any(x => x.ToString().Equals(mainCode.ToString())))
                                {
                                    Add(mainCode);
                                }
                                else
                                {
                                    Add(result[0]);
                                }
                            }
                        }
                    }
                }

                if (this.HasHighlighted)
                {
                    // A highlighted entry missing from results is replaced with a matching
                    // returned item or a fallback index.
                    if (!results.ContainsKey(_Highlighted))
                    {
                        if (result != null && result.Count > 0)
                        {
                            // The default here is HSA, not the AG_zh_hs used above.
                            var tmpkind = this.GetTypestr(_Highlighted) ?? BoardType.HSA;
                            if (result.Any(x => this.GetTypestr(x).Equals(tmpkind)))
                            {
                                Add(result.FirstOrDefault(x => this.GetTypestr(x).Equals(tmpkind)));
                            }
                            else
                            {
                                // No returned item has this kind, so a fixed index is chosen: SW
                                // maps to CNINDEXSW, CS to CNINDEXCSI, ZZ_zh_hs to CNINDEXZZ and
                                // CI to CNINDEXCI.
                                if (tmpkind == BoardType.SW)
                                {
                                    Add(Security.CNINDEXSW);
                                }
                                else if (tmpkind == BoardType.CS)
                                {
                                    Add(Security.CNINDEXCSI);
                                }
                                else if (tmpkind == BoardType.ZZ_zh_hs)
                                {
                                    Add(Security.CNINDEXZZ);
                                }
                                else if (tmpkind == BoardType.CI)
                                {
                                    Add(Security.CNINDEXCI);
                                }
                                else
                                {
                                    // An HS_A kind under Codes.IsStar() uses CNINDEX_STAR. Every
                                    // other kind falls back to CNINDEX.
                                    if (Codes.IsStar() && BoardType.HS_A.EqualsIgnoreCase(tmpkind))
                                    {
                                        Add(Security.CNINDEX_STAR);
                                    }
                                    else
                                    {
                                        Add(Security.CNINDEX);
                                    }
                                }
                            }
                            // Re-applies the highlight after the Add. This runs only when the
                            // query returned items.
                            SetHighlight(_Highlighted);
                        }
                    }
                }
                else
                {
                    // With nothing highlighted, a leftover _Highlighted value is cleared when no
                    // returned item's type string equals it.
                    if (result != null && result.All(x => this.GetTypestr(x) != _Highlighted))
                    {
                        _Highlighted = null;
                    }
                }
            }

            // Subscriptions start only while drawingContext is empty, so a later call with drawing
            // already present skips them.
            if (results.Count > 0 && drawingContext.Count == 0)
            {
                // The schema is assigned before the subscribe calls that follow.
                _runningSchema = new BaseFieldsSchema { BAG = ParseFields() };

                DoSubscribeFields(null, null);
                SubscribeDataChange();
                IsConstituentStockUpdated = true;
                Trace.WriteLine("constituentlist:loaded:" + results.Count);
            }
        }
    }
}
