namespace Code.Auxiliary
{
    /// <summary>
    /// The kind of device a build runs on.
    /// </summary>
    public enum Platform
    {
        Mobile = 0,
        PC = 1,
    }
}
