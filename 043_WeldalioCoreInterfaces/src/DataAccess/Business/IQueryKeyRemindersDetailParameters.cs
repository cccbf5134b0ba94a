/*
 * Carries only the security that a key-reminders detail query is made for.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryKeyRemindersDetailParameters
    {
        Security Security { get; set; }
    }



}
