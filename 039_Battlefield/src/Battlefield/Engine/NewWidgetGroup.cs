namespace Battlefield.Engine
{
    /// <summary>
    /// The link group of an engine widget: widgets of one group follow the same security (the
    /// security grid's ChangeSecurityHandler hands the group with the security). A widget saves
    /// it as its group's name (the "Group" attribute of its configuration) and rebuilds it from
    /// that name.
    /// </summary>
    public sealed class NewWidgetGroup
    {
        public NewWidgetGroup(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
