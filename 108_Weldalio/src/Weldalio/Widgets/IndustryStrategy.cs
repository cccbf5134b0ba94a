/*
 * Plain record pairing an integer Id with a Name.
 */
namespace Weldalio.Widgets
{
    public class IndustryStrategy
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
