using System;

namespace Product.Voyager
{
    /// <summary>
    /// Names the command set that an enum of bar commands (BlockBarCommand, FavoriteCommand) belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class AttCommandAttribute : Attribute
    {
        public AttCommandAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// The integer code of one command: the code, not the member's place, identifies the command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AttIntArgAttribute : Attribute
    {
        public AttIntArgAttribute(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
