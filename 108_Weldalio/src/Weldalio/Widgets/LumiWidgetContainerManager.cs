/*
 * Keeps one LumiWidgetContainer per artifactId in a singleton concurrent dictionary. GetContainer
 * also sends a pipe "Create" notify carrying a fresh ruid, CreateContainer only registers, and
 * RemoveContainer sends "Close" with the embedded handle before detaching. TryEmbedded hands an
 * incoming window handle to the registered container.
 */
using System.Collections.Concurrent;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

namespace Weldalio.Widgets;
public class LumiWidgetContainerManager : Singleton<LumiWidgetContainerManager>
{
    private ConcurrentDictionary<string, LumiWidgetContainer> _containers = new();

    /// <summary>
    /// 获取或创建对应 artifactId 的容器
    /// </summary>
    public LumiWidgetContainer GetContainer(string artifactId)
    {
        // An existing container is returned without sending another Create notification.
        if (_containers.TryGetValue(artifactId, out var container))
            return container;

        container = new LumiWidgetContainer();
        _containers[artifactId] = container;
        PipeServiceHost.Instance.SendCommandAsync("notify", "Create",
            new
            {
                action = "widget",
                artifactId = artifactId,
                ruid = System.Guid.NewGuid().ToString()
            });
        return container;
    }
    public LumiWidgetContainer CreateContainer(string artifactId)
    {
        if (_containers.TryGetValue(artifactId, out var container))
            return container;

        container = new LumiWidgetContainer();
        _containers[artifactId] = container;
        return container;
    }
    /// <summary>
    /// 移除某个 artifactId 的容器
    /// </summary>
    public void RemoveContainer(string artifactId)
    {
        if (_containers.TryRemove(artifactId, out var container))
        {
            // The Close message carries the child handle as a long, which is 0 when nothing was
            // embedded.
            PipeServiceHost.Instance.SendCommandAsync("notify", "Close", new
            {
                action = "widget",
                artifactId = artifactId,
                hwnd = (long)container.ChildHwnd
            });
            container.Detach();
        }
    }
    /// <summary>
    /// 尝试嵌入指定 artifactId 的容器
    /// </summary>
    public bool TryEmbedded(string artifactId, nint intPtr)
    {
        // An unknown artifactId returns false without creating anything, so GetContainer or
        // CreateContainer must run first.
        if (_containers.TryGetValue(artifactId, out var container))
        {
            container.Embed(intPtr);
            return true;
        }
        return false;
    }
}
