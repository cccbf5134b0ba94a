/*
 * Represents a block by an integer id with an optional name and show key; equality, hashing and
 * the >= and <= operators use the id alone. Ids 0 and -100 mark a bad block. The shared BadBlock
 * instance has id 0, and IsNullOrBad and IsGood treat null the same as a bad block.
 */
using System;

namespace Weldalio.Core
{
    public class Block
    {
        private readonly int blockId;
        private readonly string blockName;
        private readonly string showKey;
        /// <summary>
        /// BadBlock is built through this constructor with id 0 and an empty name, so the shared
        /// bad instance also has an empty show key.
        /// </summary>
        public Block(int id, string name = "")
        {
            this.blockId = id;
            this.blockName = name;
            this.showKey = string.Empty;
        }
        public Block(int id, string show_key, string name)
        {
            this.blockId = id;
            this.blockName = name;
            this.showKey = show_key;
        }
        private static readonly Block s_BadBlock = new Block(0, string.Empty);
        public static bool IsNullOrBad(Block value)
        {
            return (value == null || value.IsBad);
        }
        public static bool IsGood(Block value)
        {
            return !IsNullOrBad(value);
        }
        /// <summary>
        /// Example: new Block(0) and new Block(-100) are bad, while new Block(1) is good; no other
        /// id counts as bad.
        /// </summary>
        public bool IsBad => id == -100 || id == 0;

        /// <summary>
        /// True for the block-stock ids, 35..42 and 232..324 inclusive (every entry of the system
        /// block list, 35..42 and 232..264, plus spare room up to 324), as the SDK's older Block gives it.
        /// </summary>
        public bool isBlockStockId => (id >= 35 && id <= 42) || (id >= 232 && id <= 324);
        public static Block BadBlock => s_BadBlock;
        /// <summary>
        /// Unlike ==, which compares ids only, this also requires equal names, so Block(5, "a") ==
        /// Block(5, "b") is true but TotalilyEquals returns false.
        /// </summary>
        public bool TotalilyEquals(Block other)
        {
            return (this.id.Equals(other.id) && this.name.Equals(other.name));
        }
        public override bool Equals(object obj)
        {
            if ((object)this == obj)
            {
                return true;
            }
            return Equals(this, obj as Block);
        }
        public bool Equals(Block value)
        {
            if ((object)this == (object)value)
            {
                return true;
            }

            return Equals(this, value);
        }
        /// <summary>
        /// Every equality path ends here: the same reference or both null is equal, exactly one
        /// null is not, and otherwise only the ids are compared.
        /// </summary>
        public static bool Equals(Block blockA, Block blockB)
        {
            if ((object)blockA == (object)blockB)
            {
                return true;
            }

            if ((object)blockA == null || (object)blockB == null)
            {
                return false;
            }
            return (blockA.id == blockB.id);
        }
        public static bool operator ==(Block left, Block right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(Block left, Block right)
        {
            return !Equals(left, right);
        }
        /// <summary>
        /// Hashes the id only, matching the id-only equality, so blocks with the same id but
        /// different names share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }
        public static bool operator >=(Block lhs, Block rhs)
        {
            return (lhs.id >= rhs.id);
        }
        public static bool operator <=(Block lhs, Block rhs)
        {
            return (lhs.id <= rhs.id);
        }
        public int id => this.blockId;

        public string name => this.blockName;

        public string ShowKey => this.showKey;
    }
}
