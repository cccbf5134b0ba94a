using System.Threading.Tasks;

namespace CynoLix
{
    /// <summary>
    /// 单步安装进度回调
    /// 安装附属文件时，通过此回调上报进度
    /// </summary>
    /// <param name="currentIndex">当前附属文件序号</param>
    /// <param name="totalCount">需要安装的附属总数量</param>
    /// <param name="resourceName">附属显示名称</param>
    /// <param name="phase">当前阶段（下载/安装）</param>
    /// <param name="subProgress">子进度</param>
    public delegate void AddonProgressCallback(int currentIndex, int totalCount, string resourceName, AddonInstallPhase phase, double subProgress);

    /// <summary>
    /// 附属单项安装结果上报回调
    /// </summary>
    /// <param name="addonKey">附属键名</param>
    /// <param name="phase">所在的阶段（下载/安装）</param>
    /// <param name="isSuccess">单项是否成功</param>
    public delegate Task AddonInstallResultCallback(string addonKey, AddonInstallPhase phase, bool isSuccess);
}
