namespace Assets.Code.Managers
{
    /// <summary>
    /// The outcome of parsing one XML file: whether it held what was looked for, and if not, why
    /// (Globals.General.XML_NOT_FOUND when nothing was found).
    /// </summary>
    public class XML_Response
    {
        public bool Success { get; }
        public string Error { get; }

        public XML_Response(bool success, string error)
        {
            Success = success;
            Error = error;
        }
    }
}
