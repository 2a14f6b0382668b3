namespace Assets.Code.Games.Trivia.Game_Modes
{
    /// <summary>
    /// One player's result in a round. The server sends 1 for Right, 0 for Idle (no answer in
    /// time) and -1 for Wrong.
    /// </summary>
    public enum Round_Status_Personal
    {
        Right,
        Wrong,
        Idle
    }
}
