using System;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// Marks a page-callable method of a dispatcher: the name pages call it by, its title, whether
    /// notes are kept for it, and what it does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SecuredMethodAttribute : Attribute
    {
        public SecuredMethodAttribute(string name, string title)
        {
            Name = name;
            Title = title;
        }

        public string Name { get; }

        public string Title { get; }

        public bool EnableNotes { get; set; }

        public string Description { get; set; }
    }
}
