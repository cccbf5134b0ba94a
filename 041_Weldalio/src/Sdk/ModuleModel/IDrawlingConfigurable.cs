/*
 * Two write-only integers, one read-only flag and one read-write flag.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IDrawlingConfigurable
	{
		int notify_reload { set; }

		int add_drawline { set; }

		bool has_closed_expand { get; }

		bool has_zizhu_btn_checked { get; set; }
	}
}
