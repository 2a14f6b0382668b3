namespace Code.solnonia.Code.Misc
{
    /// <summary>
    /// Rich-text tags for the texts shown in TextMeshPro fields.
    /// </summary>
    public static class RichText
    {
        /// <summary>
        /// The text wrapped in bold tags, e.g. "dan12" gives "&lt;b&gt;dan12&lt;/b&gt;".
        /// </summary>
        public static string BoldText(string text)
        {
            return "<b>" + text + "</b>";
        }
    }
}
