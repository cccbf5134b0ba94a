/*
 * Lets an object expose a read-write drag data model named model.
 */
namespace Weldalio.UI.Controls
{
    public interface IDataModelGettable
    {
        IDragDataModel model { get; set; }
    }
}
