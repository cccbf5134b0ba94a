/*
 * A chunk record holding a settable integer id and a name, with no behavior.
 */
namespace Weldalio.Widgets
{
    public class Chunk
    {
        public int ChunkId { get; set; }

        public string ChunkName { get; set; }
    }
}
