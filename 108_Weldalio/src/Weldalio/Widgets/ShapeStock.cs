/*
 * A record whose equality and hash code depend on Id alone, so two instances with the same Id
 * match even if every other field differs; the hash is the Id itself.
 */
using System;

namespace Weldalio.Widgets
{
    public class ShapeStock
    {
        public int Id { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime ModifyTime { get; set; }
        public bool IsValid { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Summary { get; set; }
        public int StrategyId { get; set; }
        public int UserCount { get; set; }
        public string ImageUrl { get; set; }

        public override bool Equals(object obj)
        {
            ShapeStock other = obj as ShapeStock;
            if (other == null)
                return false;
            return Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Id;
        }

    }
}
