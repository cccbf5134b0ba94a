/*
 * Holds one configuration string, read from the string table once when the class is first used.
 */
namespace Snapshots
{
    static class ApiSettings {
        public static string ConfigValue = App.Text.StringTable.Text145();
    }
}
