namespace Product.Voyager
{
    /// <summary>
    /// The module-operation keys that the main widget records through BratenorData.add_cur_to_module_op.
    /// </summary>
    public static class B_Actions
    {
        /// <summary>A page opened (the key the other page-opening callers record, e.g. belongs_control).</summary>
        public const string G_To_Page = "goto_page";
    }
}
