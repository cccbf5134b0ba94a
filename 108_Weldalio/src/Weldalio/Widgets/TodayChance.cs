/*
 * A record whose equality and hash code use only BlockName and Title, ignoring every other field,
 * including the obsolete ZDF.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class TodayChance
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public DateTime CreateTime { get; set; }

        public string BlockId { get; set; }

        public string BlockName { get; set; }

        public string Summary { get; set; }

        public string BackgroundUrl { get; set; }

        public DateTime TrackTime { get; set; }

        [Obsolete]
        public double ZDF { get; set; }

        public List<Security> Recommands { get; set; }

        public string Type { get; set; }


        public override bool Equals(object obj)
        {
            TodayChance other = obj as TodayChance;
            if (other == null)
                return false;
            // Both BlockName and Title must be non-null on this instance, or Equals and
            // GetHashCode throw.
            return BlockName.Equals(other.BlockName) && Title.Equals(other.Title);
        }

        public override int GetHashCode()
        {           
            // Xor is symmetric, so swapping the Title and BlockName values gives the same hash.
            return this.Title.GetHashCode() ^ BlockName.GetHashCode();
        }

    }
}
