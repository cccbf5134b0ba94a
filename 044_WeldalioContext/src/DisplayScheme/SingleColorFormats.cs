/*
 * Names the single-colour format keys as string constants; each constant's value is its own name.
 */
namespace Weldalio.Context.DisplayScheme
{
		public static class SingleColorFormats
		{
				public const string Plain = nameof(Plain);
		
				public const string Macro = nameof(Macro);

				public const string Raise = nameof(Raise);

				public const string Fall = nameof(Fall);
				public const string Notify = nameof(Notify);
		}
}
