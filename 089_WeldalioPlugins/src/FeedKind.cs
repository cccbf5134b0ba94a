namespace Weldalio.Plugins
{
    /// <summary>
    /// Where the launcher fetches the TClaw manifest and installer from (LauncherConfig.BuildFileUrl):
    /// a plain feed URL, or a Nextcloud public share reached through WebDAV.
    /// </summary>
    public enum FeedKind
    {
        Direct,
        NextcloudShare
    }
}
