/*
 * Button visibility settings for a tip; by default only OK is shown.
 */
using Weldalio.Sdk.Abstractions;

namespace Weldalio.Widgets.B2B;

public class NetworkSettingTipConfig : ITipConfigurarable
{
    public bool ShowCancel { get; set; } = false;
    public bool ShowOk { get; set; } = true;
}
