/// <summary>
/// Exposes one version string as a constant for other code to read.
/// </summary>
public static class quotaConstants
{
	public const string version = "1.0.0.0";
};
