using System.Collections.Generic;
using System.Linq;


namespace Weldalio.New.CommandLineUtils
{
    /// <summary>
    /// Values is never null: the constructor sets it and the setter is private.
    /// </summary>
    class CommandArgument
    {
        public CommandArgument()
        {
            Values = new List<string>();
        }
        public bool ShowInHelpText { get; set; } = true;
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a description for the argument.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        public List<string> Values { get; private set; }

        public bool MultipleValues { get; set; }


        /// <summary>
        /// Null when no value has been added.
        /// </summary>
        public string Value { get { return Values.FirstOrDefault(); } }
    }
}
