namespace Assets.Code.Games._Common
{
    /// <summary>
    /// The city a trivia game drives through.
    /// </summary>
    public enum Game_Type
    {
        NewYork = 0,
        London = 1,
    }
}
