/*
 * Keeps the grid's last column at a user-chosen pixel width. A drag stores the width and applies
 * it, and each container resize recomputes the column's MaxWidth and reapplies the stored width if
 * it fits. Every code write to the column width raises a restoring flag, so a splitter handler can
 * tell code writes from drags.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 管理盤口欄的固定寬度保護。
    ///
    /// 職責：
    /// 1. 持久保存用戶拖拽調整的盤口欄寬度（_userHandicapWidth）
    /// 2. 在 MaxWidth 變化後，自動恢復到用戶設定的寬度
    /// 3. 提供 IsRestoring 標誌，讓 GridSplitter 在代碼恢復期間忽略 DragCompleted 事件
    /// </summary>
    internal sealed class HandicapWidthGuard
    {
        /// <summary>
        /// Cast to Grid on every access, so it must be a Grid with at least one column, or the cast
        /// or Last() throws.
        /// </summary>
        private readonly FuturesLayout _layouter;
        /// <summary>
        /// A value of zero or less means nothing is stored, and both restore paths return early.
        /// </summary>
        private double _userHandicapWidth;
        private bool _isRestoring;

        public HandicapWidthGuard(FuturesLayout layouter)
        {
            _layouter = layouter ?? throw new ArgumentNullException(nameof(layouter));
        }

        /// <summary>
        /// 用戶手動拖拽設定的盤口欄寬度（像素）。0 表示尚未設定。
        /// </summary>
        public double UserHandicapWidth
        {
            get => _userHandicapWidth;
            set => _userHandicapWidth = value;
        }

        /// <summary>
        /// 用戶是否正在拖拽中。
        /// </summary>
        public bool IsUserResizing { get; set; }

        /// <summary>
        /// 是否處於代碼恢復模式。為 true 時 GridSplitter 的 DragCompleted 應忽略儲存操作。
        /// </summary>
        public bool IsRestoring => _isRestoring;

        /// <summary>
        /// 當 MaxWidth 發生變化時，嘗試恢復用戶設定的盤口欄寬度。
        /// </summary>
        public void TryRestoreOnMaxWidthChanged(double newMaxWidth, bool isWebLayerVisible)
        {
            if (isWebLayerVisible) return;
            if (_userHandicapWidth <= 0) return;
            // A container width of 1000 gives a max of 600, so a stored 650 is skipped while a
            // stored 500 is reapplied.
            if (_userHandicapWidth > newMaxWidth) return;

            double currentActual = ((Grid)_layouter).ColumnDefinitions.Last().Width.Value;
            // Width.Value is read without checking the unit, and a gap of half a pixel or less
            // counts as already applied, so no write happens.
            if (Math.Abs(currentActual - _userHandicapWidth) <= 0.5) return;

            ApplyUserWidth();
        }

        /// <summary>
        /// 將用戶保存的寬度應用回盤口欄。會同步維護 _isRestoring 標記。
        /// </summary>
        public void ApplyUserWidth()
        {
            if (_userHandicapWidth <= 0) return;

            // The flag is true only while the assignment runs, so only handlers fired during it
            // see true; finally clears it even if the setter throws.
            _isRestoring = true;
            try
            {
                ((Grid)_layouter).ColumnDefinitions.Last().Width =
                    new GridLength(_userHandicapWidth, GridUnitType.Pixel);
            }
            finally
            {
                _isRestoring = false;
            }
        }

        /// <summary>
        /// 設定動態 MaxWidth 並在適當時機觸發恢復。
        /// </summary>
        /// <param name="containerWidth">容器的實際寬度</param>
        /// <param name="isWebLayerVisible">網頁層是否可見</param>
        /// <param name="isHandicapOpen">盤口是否展開</param>
        public void SetMaxWidthAndTryRestore(double containerWidth, bool isWebLayerVisible, bool isHandicapOpen)
        {
            // Leaves 400 pixels for the other columns, and a container of 300 gives 0 instead of a
            // negative MaxWidth.
            double maxHandicapWidth = Math.Max(containerWidth - 400, 0);

            ((Grid)_layouter).ColumnDefinitions.Last().MaxWidth = maxHandicapWidth;

            if (isHandicapOpen)
            {
                TryRestoreOnMaxWidthChanged(maxHandicapWidth, isWebLayerVisible);
            }
        }

        /// <summary>
        /// 處理用戶拖拽調整盤口欄寬度的專用路徑。同步更新用戶記憶值與欄位寬度。
        /// </summary>
        public void HandleUserResize(double newWidth)
        {
            // The width is stored without clamping to MaxWidth, so a later, smaller maximum makes
            // TryRestoreOnMaxWidthChanged skip it.
            _userHandicapWidth = newWidth;

            _isRestoring = true;
            try
            {
                ((Grid)_layouter).ColumnDefinitions.Last().Width =
                    new GridLength(newWidth, GridUnitType.Pixel);
            }
            finally
            {
                _isRestoring = false;
            }
        }
    }
}
