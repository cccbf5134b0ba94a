/*
 * Event argument types for indicator actions. All except OpenIndicatorEventArgs derive from the
 * abstract base, so they carry an IndicatorKey.
 */
using System;
using Weldalio.Indicator;

namespace Weldalio.Sdk.Config;

public abstract class IndictorEventArgs : EventArgs
{
    public string IndicatorKey { get; set; }
}

public class OpenIndicatorEventArgs : EventArgs
{
    public string IndicatorName { get; set; }
    public string UniqueId { get; set; }
    public string Code { get; set; }
}

public class IndicatorVisibilityArgs : IndictorEventArgs
{
    public bool IsVisible { get; set; }
}

public class IndicatorTitleColorUpdateArgs : IndictorEventArgs
{
    public bool IsVisible { get; set; }
}

public class IndicatorCleanupArgs : IndictorEventArgs { }

public class IndicatorOpenSettingArgs : IndictorEventArgs { }

public class IndicatorCurdArgs : IndictorEventArgs
{
    /// <summary>
    /// States which IndicatorCurd operation the event reports.
    /// </summary>
    public IndicatorCurd CurdType { get; set; }
}
