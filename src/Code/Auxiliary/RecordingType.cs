namespace Code.Auxiliary
{
    /// <summary>
    /// What a recording button's speech is for: a game answer or a chat message.
    /// </summary>
    public enum RecordingType
    {
        Game = 0,
        Chat = 1,
    }
}
