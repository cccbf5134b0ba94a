/*
 * A strategy record whose equality and hash code rest on Query alone, so instances with different
 * LabelId, Name or Chunks match whenever their Query strings match.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class GeneralStrategy
    {
        public int LabelId { get; set; }
        public string Name { get; set; }
        public string Query { get; set; }
        public Dictionary<int, string> Chunks { get; set; }


        public override bool Equals(object obj)
        {
            var other = obj as GeneralStrategy;
            if(other==null)
                return false;
            // Throws if this instance's Query is null; a null Query on the other instance just
            // gives false.
            return Query.Equals(other.Query);
        }

        public override int GetHashCode() =>
            Query.GetHashCode();
    }
}
