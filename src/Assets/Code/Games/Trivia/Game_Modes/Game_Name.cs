namespace Assets.Code.Games.Trivia.Game_Modes
{
    /// <summary>
    /// The kind of New York game. Game_Logic_Trivia.SelectedTopic casts the chosen topic id to
    /// it, so the values are the topic ids. Regular is the default, kept by modes that never set
    /// a name (London, the tutorial).
    /// </summary>
    public enum Game_Name
    {
        Regular = 0,
        Pictures = 1,
        Two_Answers = 2,
        Four_Answers = 3,
        Jeprody = 4,
    }
}
