/*
 * Lazily creates one shared MemCache on first read; the second null check inside the lock stops
 * threads that waited from creating another.
 */
namespace Weldalio.Api.Quotes.Cache;

public class CacheFactory
{
	private static ICache cache = null;
	private static readonly object lockHelper = new object();

	public static ICache Cache
	{
		get
		{
			if (cache == null)
			{
				lock (lockHelper)
				{
					if (cache == null)
					{
						cache = new MemCache();
					}
				}
			}
			return cache;
		}
	}
}
