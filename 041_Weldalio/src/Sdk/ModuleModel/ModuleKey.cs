namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The object used to hold all of the common models modules' names
    /// </summary>
    public class ModuleKey
    {
        string name;
        public ModuleKey(string name)
        {
            this.name = name;
        }
        /// <summary>
        /// A null string converts to a key holding null, never to a null reference.
        /// </summary>
        public static implicit operator ModuleKey(string key_string)
        {
            return new ModuleKey(key_string);
        }
        public override string ToString()
        {
            return name;
        }
    }

}
