using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A link group: when a widget casts a security, the widgets of the same group in its layout
    /// take it over. Groups are equal when their ids are.
    /// </summary>
    public sealed class WidgetGroup : IEquatable<WidgetGroup>
    {
        public WidgetGroup(int id)
        {
            GroupID = id;
        }

        public int GroupID { get; }

        public bool Equals(WidgetGroup other)
        {
            return !ReferenceEquals(other, null) && GroupID == other.GroupID;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WidgetGroup);
        }

        public override int GetHashCode()
        {
            return GroupID;
        }

        public static bool operator ==(WidgetGroup left, WidgetGroup right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(WidgetGroup left, WidgetGroup right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return GroupID.ToString();
        }
    }

    /// <summary>
    /// The shared link groups.
    /// </summary>
    public static class WidgetGroups
    {
        /// <summary>
        /// Not linked: the widget neither casts nor takes a cast security.
        /// </summary>
        public static WidgetGroup NoGroup { get; } = new WidgetGroup(-1);

        /// <summary>
        /// Linked with the widgets of its own layout only.
        /// </summary>
        public static WidgetGroup InLayout { get; } = new WidgetGroup(0);

        /// <summary>
        /// A widget that stands alone in its window and follows no other.
        /// </summary>
        public static WidgetGroup Standalone { get; } = new WidgetGroup(-2);

        public static WidgetGroup Number01 { get; } = new WidgetGroup(1);

        public static WidgetGroup Number04 { get; } = new WidgetGroup(4);
    }
}
