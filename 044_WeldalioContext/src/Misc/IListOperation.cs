/*
 * Four settable list operation items, one each for the rise, rise speed, volume ratio and change
 * hands lists.
 */
namespace Weldalio.Context.Misc
{
		public interface IListOperation : IWeldalioInterface
		{
				IListOperationItem RiseListOperationItem { get; set; }
				IListOperationItem RiseSpeedListOperationItem { get; set; }
				IListOperationItem VolumeRatioListOperationItem { get; set; }
				IListOperationItem ChangeHandsListOperationItem { get; set; }
		}
}
