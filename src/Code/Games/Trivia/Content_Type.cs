namespace Code.Games.Trivia
{
    /// <summary>
    /// The kind of unlockable media a DLC list shows.
    /// </summary>
    public enum Content_Type
    {
        emojies = 0,
        Animation = 1,
    }
}
