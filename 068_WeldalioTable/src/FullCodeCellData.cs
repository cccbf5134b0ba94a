/*
 * Displays a security's code in a left-aligned combo and appends small badge icons when the
 * security belongs to the lgt group or the rzrq group. The rzrq group is the fund or non-fund
 * variant depending on the market. Group membership comes from the block manager and is memoised
 * per security in two static caches shared by every instance; HandleSystemChanged clears them.
 * UpdateSecurity sets the display code and picks a colour by self-stock status. HitTest maps a
 * point onto the rendered badges and records the hit badge's rectangle in RzrqRect or LgtRect.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.Table;

public class FullCodeCellData : CellDataBase
{
    /// <summary>
    /// The caches are static, so results persist across all cells until HandleSystemChanged runs.
    /// Negative results are cached as well.
    /// </summary>
    private static Dictionary<Security, bool> _lgtCache = new Dictionary<Security, bool>();
    private static Dictionary<Security, bool> _rzrqCache = new Dictionary<Security, bool>();
    public Rect RzrqRect = new Rect(0, 0, 0, 0);
    public Rect LgtRect = new Rect(0, 0, 0, 0);

    public FullCodeCellData(Security security, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
    {
        CellDataHandler = cellDataHandler;
        FontSize = cellDataStyle.FontSize;
        Field = QuoteFields.full_code;
        UpdateSecurity(security);
    }

    public static void HandleSystemChanged()
    {
        _lgtCache.Clear();
        _rzrqCache.Clear();
    }

    private static bool IsInGroup(IWeldalioContext context, Block block, Security security,
        Dictionary<Security, bool> cache)
    {
        if (cache.TryGetValue(security, out var result))
        {
            return result;
        }

        // A null group counts as not in the group and is cached like any other result.
        result = context.AppBusiness.BlockManager.GetSecurityGroup(block)?.Contains(security) ?? false;
        cache[security] = result;
        return result;
    }

    internal override CellMetaData CreateCellMetaData()
    {
        var metaData = new IconTextComboMetaData(true);
        metaData.HorizontalAlignment = HorizontalAlignment.Left;
        // The lgt badge is added before the rzrq badge, so when both apply they appear in that
        // order.
        if (IsInGroup(WeldalioContext, Blocks.lgt, Security, _lgtCache))
        {
            CreateIConCellData(metaData, "陆", BrushKeys.Pink3, BrushKeys.Pink6);
        }

        if (IsInGroup(WeldalioContext, GetRzrqBlock(Security), Security, _rzrqCache))
        {
            CreateIConCellData(metaData, "融", BrushKeys.Blue3, BrushKeys.Blue6);
        }

        return metaData;
    }

    private Block GetRzrqBlock(Security security)
    {
        return security.Market.IsOneOfFund() ? Blocks.rzrq_fund : Blocks.rzrq;
    }

    private static void CreateIConCellData(IconTextComboMetaData metaData, string content, string borderBrushKey, string mouseOverBorderBrushKey)
    {
        var cellData =
            new IconCellMetaData
            {
                Value = content, IconWidth = 16, IconHeight = 17,
                HorizontalAlignment = HorizontalAlignment.Right, LeftSpacing = 1, BorderBrushKey = borderBrushKey,MouseOverBorderBrushKey = mouseOverBorderBrushKey
            };
        metaData.CellMetaDatas.Add(cellData);
    }

    public void UpdateSecurity(Security security)
    {
        Security = security;
        // ShowText becomes null when the context or the stock query interface is absent.
        ShowText = TableServiceProvider.Instance.WeldalioContext?.GetInterface<IStockQuery>()?.QueryDisplayCode(security);
        ForegroundKey = TableServiceProvider.Instance.SelfStockService.IsSelfStock(security)
            ? BrushKeys.SelfSecurityName
            : BrushKeys.SecurityName;
    }

    public override void ResetCellData(
        Field field,
        IDictionary<Field, object> fieldsData,
        IDDtos def)
    {
        ResetMetaData();
        // The field, fieldsData and def arguments are ignored; the cell is rebuilt from the
        // current security alone.
        UpdateSecurity(Security);
    }

    public override bool IsNeedUpdate(Security security,
        Field field,
        IDictionary<Field, object> fieldsData,
        IDDtos def)
    {
        // Any foreground other than Gray8 requests an update; the arguments are never consulted.
        return ForegroundKey != BrushKeys.Gray8;
    }

    public override HitTestResult HitTest(Point position)
    {
        // Without rendered sub-parts, nothing can be hit.
        var renders = _cellMetaData?.RenderResult?.GetSubRenders();
        if (renders == null)
        {
            return HitTestResult.None;
        }

        var result = renders.FirstOrDefault(it => it != null && it.DirtyRect.Contains(position));
        var hitTestResult = HitTestResult.None;
        if (result is CharIconRenderResult chaIconRender)
        {
            // Content is compared with the current-language form of each badge label. The rzrq
            // badge maps to InCellDetail1 and the lgt badge to InCellDetail2.
            if (chaIconRender.Content == Languages.GetCurrentLanguageText("融"))
            {
                hitTestResult = HitTestResult.InCellDetail1;
                RzrqRect = result.DirtyRect;
            }
            else if (chaIconRender.Content == Languages.GetCurrentLanguageText("陆"))
            {
                hitTestResult = HitTestResult.InCellDetail2;
                LgtRect = result.DirtyRect;
            }
        }
        else
        {
            // Any other sub-render under the point counts as a plain cell hit. A char-icon render
            // with different content returns None.
            hitTestResult = result != null ? HitTestResult.InCell : HitTestResult.None;
        }

        return hitTestResult;
    }
}
