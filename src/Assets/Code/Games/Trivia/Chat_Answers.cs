namespace Assets.Code.Games.trivia
{
    /// <summary>
    /// Chat ids of the preset "I chose 1" to "I chose 4" messages, which also carry the answer
    /// number in the number-button game.
    /// </summary>
    public enum Chat_Answers
    {
        PRE1 = 80,
        PRE2 = 81,
        PRE3 = 82,
        PRE4 = 83
    }
}
