/*
 * Implements ITableHeaderManager with an empty body, declaring no members of its own.
 */
namespace Weldalio.Context
{
    public class TableHeaderManager : ITableHeaderManager
    {

    }
}
