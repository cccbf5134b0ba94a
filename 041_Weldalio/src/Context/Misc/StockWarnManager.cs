/*
 * Bridges the SDK's WarnController to the context. It relays the controller's two alert events as
 * events carrying a Security and an ImageType, opens the stock warning window, and answers
 * membership questions against the controller's lists. The subscriptions are made in the
 * constructor, so WarnTriggered and AlertFlashingTriggered can be raised only after this singleton
 * has been created.
 */
using Weldalio.Core;
using Weldalio.Sdk.StockWarn;
using Weldalio.Util;
using System;
using System.Linq;

using StockWarnWindow = Weldalio.Sdk.StockWarn.StockWarnWindow;

namespace Weldalio.Context.Misc
{
    internal class StockWarnManager : Singleton<StockWarnManager>, IStockWarnManager
    {
        public StockWarnManager()
        {
            // Each handler unpacks AlertEventArgs into the Security and Type pair that this
            // class's events carry.
            WarnController.Instance.WarnTriggered += OnWarnTriggered;
            WarnController.Instance.AlertFlashingTriggered += OnAlertFlashingTriggered;
        }

        public event Action<Security, ImageType> WarnTriggered;
        public event Action<Security, ImageType> AlertFlashingTriggered;

        private void OnWarnTriggered(AlertEventArgs e)
        {
            WarnTriggered?.Invoke(e.Security, e.Type);
        }

        private void OnAlertFlashingTriggered(AlertEventArgs e)
        {
            AlertFlashingTriggered?.Invoke(e.Security, e.Type);
        }

        public void ShowStockWarnWindow(Security security)
        {
            // Each call opens a new window. The window's SelectedIndex and the controller's tab
            // are both set to 0 before Show, so the two agree on the first tab.
            var window = new StockWarnWindow();
            window.Security = security;
            window.SelectedIndex = 0;
            WarnController.Instance.ChangeTab(0);
            window.Show();
        }

        public bool IsWarningListContains(Security security)
        {
            return WarnController.Instance.SecurityList.Contains(security);
        }

        public bool IsNotReadWarningListContains(Security security)
        {
            return WarnController.Instance.CloudWarnResultIsNotReadSecurities.Contains(security);
        }

        public bool IsCloudWarnContains(Security security)
        {
            return WarnController.Instance.CloudWarnAddSecurities.Contains(security);
        }

        public bool IsHasAbleWarn(Security security)
        {
            return WarnController.Instance.IsHasAbleWarn(security);
        }

        public ImageType GetBellType(Security security)
        {
            return WarnController.Instance.GetBellType(security);
        }

        public bool IsFlashingWarnContains(Security security)
        {
            // This scans the warn results for an entry whose bell type is Flash and whose warn
            // data security equals the argument, and an empty list gives false.
            return WarnController.Instance.WarnResultDataList.Any(item => item.BellType == ImageType.Flash && item.WarnData.Security.Equals(security));
        }

        public bool IsReadCloudWarnResult(Security security)
        {
            // This is true only when at least one cloud warn result for the security has IsRead
            // set to false.
            return WarnController.Instance.CloudWarnResultDataList.Any(item => item.Security.Equals(security) && !item.IsRead);
        }
    }
}
