namespace PrefabComponent.ViewModel
{
    /// <summary>
    /// One entry of the option window's lists: the text shown and the object it stands for.
    /// </summary>
    public class OptionItemViewModel
    {
        public object Tag { get; set; }

        public string Content { get; set; }

        public override string ToString() => Content;
    }
}
