using Weldalio.Context.Misc;
using Weldalio.Util;
using System;
using System.IO;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 系统配置
    /// </summary>
    public class SystemConfig
    {
        private static SystemConfig _systemConfig;
        private static readonly object _lockHelper = new object();

        /// <summary>
        /// Path comes from the signed-in account; with no token or no Info it is empty and Save
        /// writes nothing.
        /// </summary>
        private static string _filePath => NewProtocol.CurrentToken == null || NewProtocol.CurrentToken.Info == null ? string.Empty :
           Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "personal_center", "SystemConfig.json");

        /// <summary>
        /// 获取或设置 <see cref="SystemConfig"/> 基础设置
        /// </summary>
        public BaseSet BaseSet { get; set; } = new BaseSet();

        /// <summary>
        /// 获取或设置 <see cref="ListOperation"/> 列表明细设置
        /// </summary>
        public ListOperation ListOperation { get; set; } = new ListOperation();

        public static SystemConfig Instance
        {
            get
            {
                if (_systemConfig == null)
                {
                    lock (_lockHelper)
                    {
                        // Unlike LocalSystemConfig there is no null fallback here, so Instance is
                        // whatever ReadJsonFileData returns.
                        _systemConfig = JsonHelper.ReadJsonFileData<SystemConfig>(_filePath, out bool isDirectoryNotExist, true);
                    }
                }
                return _systemConfig;
            }
        }

        public void Save()
        {
            if (!string.IsNullOrEmpty(_filePath))
            {
                FileInfo file = new FileInfo(_filePath);
                if (!Directory.Exists(file.Directory.FullName))
                {
                    Directory.CreateDirectory(file.Directory.FullName);
                }
                JsonHelper.SaveJsonFile(Instance, _filePath);
            }
        }
    }

    public class BaseSet
    {
        /// <summary>
        /// 获取或设置 <see cref="MinHide"/> 最小化到托盘
        /// </summary>
        public bool MinHide { get; set; }

        /// <summary>
        /// 获取或设置 <see cref="ListScrollType"/> 行情列表滚动方式
        /// </summary>
        public ListScrollType ListScrollType { get; set; } = ListScrollType.OneScreen;

        /// <summary>
        /// 获取或设置 <see cref="BossKeyConfig"/> 快速隐藏配置类
        /// </summary>
        public BossKeyConfig BossKeyConfig { get; set; } = new BossKeyConfig();

        /// <summary>
        /// 获取或设置 <see cref="AddStockDirectionType"/> 添加自选股位置
        /// </summary>
        public AddStockDirectionType AddStockDirectionType { get; set; }

        /// <summary>
        /// 获取或设置 <see cref="LoopPage"/> 保持运行
        /// </summary>
        public bool LoopPage { get; set; }

        /// <summary>
        /// 获取或设置 <see cref="NotMemoryOpen"/> 下次打开时，自动关闭上次打开的窗口
        /// </summary>
        public bool NotMemoryOpen { get; set; } = false;

        /// <summary>
        /// 获取或设置 <see cref="IsShowTrendWindow"/> 是否在悬浮窗口显示分时图
        /// </summary>
        public bool IsShowTrendWindow { get; set; } = true;


        /// <summary>
        /// Kept as a string and not an enum.
        /// </summary>
        public string RaiseFallMode { get; set; } = "ColorRedRiseGreenFallMode";
    }

    public class LocalBaseSet
    {
        /// <summary>
        /// 获取或设置 <see cref="UseHSL2PermissionOnThisDevice"/> 本机使用Level-2行情
        /// </summary>
        public bool UseHSL2PermissionOnThisDevice { get; set; } = true;

    }

    /// <summary>
    /// 快速隐藏配置类
    /// </summary>
    public class BossKeyConfig : IBossKeyConfig
    {
        /// <summary>
        /// 快速隐藏时不再弹出提示
        /// </summary>
        public bool BossKeyHideDialog { get; set; }

        /// <summary>
        /// 获取或设置 <see cref="BossKeyEnable "/>快速隐藏热键是否启用
        /// </summary>
        public bool BossKeyEnable { get; set; } = true;

        /// <summary>
        /// 快速隐藏按键值
        /// </summary>
        public string BossKeyValue { get; set; } = "ALT + Z";
    }

    /// <summary>
    /// 系统设置-列表明细设置类
    /// </summary>
    public class ListOperation
    {
        /// <summary>
        /// Rise and turnover items start with CompareValue 5; the others keep the default of 1.
        /// </summary>
        public ListOperationItem RiseListOperationItem { get; set; } = new ListOperationItem { CompareValue = 5 };
        public ListOperationItem RiseSpeedListOperationItem { get; set; } = new ListOperationItem();
        public ListOperationItem VolumeRatioListOperationItem { get; set; } = new ListOperationItem();
        public ListOperationItem ChangeHandsListOperationItem { get; set; } = new ListOperationItem { CompareValue = 5 };

        /// <summary>
        /// The quote grids' horizontal and vertical lines (set by the web gateway's configuration business).
        /// </summary>
        public DataGridLineSetting DataGridLineSetting { get; set; } = new DataGridLineSetting();
    }

    /// <summary>
    /// 列表明细配置视图
    /// </summary>
    public class ListOperationItem: IListOperationItem
    {
        /// <summary>
        /// 获取或设置 <see cref="IsEnabled"/> 标识是否启用
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 快捷方式颜色资源key <see cref="string"/> 
        /// </summary>
        public string BrushKey { get; set; } = UI.BrushKeys.Pink8;

        /// <summary>
        /// 对比值
        /// </summary>
        public double CompareValue { get; set; } = 1;

        public ListOperationItem()
        {
        }

        /// <summary>
        /// Copy constructor that takes the three values from any IListOperationItem.
        /// </summary>
        public ListOperationItem(IListOperationItem item)
        {
            IsEnabled = item.IsEnabled;
            BrushKey = item.BrushKey;
            CompareValue = item.CompareValue;
        }
    }
}
