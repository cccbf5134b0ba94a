using System.Collections.Generic;

namespace Weldalio.DrawLineLib.Interfaces
{
	/// <summary>
	/// A drawing tool's per-level line settings, as DrawLineConfig.UpdateLineConfigs merges them.
	/// </summary>
	public interface ILinePropertyConfig
	{
		List<LinePropertyConfig> LineConfigs { get; }
	}
}
