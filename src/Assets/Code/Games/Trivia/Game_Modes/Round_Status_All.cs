namespace Assets.Code.Games.Trivia.Game_Modes
{
    /// <summary>
    /// The whole cab's result in a round: everyone right, nobody right, or some of them.
    /// </summary>
    public enum Round_Status_All
    {
        Right,
        Wrong,
        Partial
    }
}
